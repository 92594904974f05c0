/*
 * Reads leaf accounting-subject rows from atype joined to Branch and writes their UpFlag sync
 * marker. It is the AccountDAL implementation that StructureMap registers under "ValviLixNet". The
 * queries cover every branch instead of one fixed branchid, and they exclude one specific typeid
 * on top of the two TypeID prefixes. Search parameters are added to the inherited Db before the
 * statement executes, so CreateWhereSql runs before ExecuteSQL in GetAccountList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SellaTix.Model.Base.Account;
using System.Data;
using SellaTix.Model.Entity.Account;
using StructureMap;
using System.Data.SqlClient;

namespace SellaTix.DAL.Base.Account
{
    /// <summary>
    /// 会计科目同步DAL
    /// </summary>
    [Pluggable("ValviLixNet")]
    public class FZNetAccountSyncDAL : AccountDAL
    {

        #region 查询会计科目
        /// <summary>
        /// 查询会计科目
        /// </summary>
        /// <param name="model">查询类</param>
        /// <returns></returns>
        public override System.Data.DataTable GetAccountList(AccountSyncModel model)
        {
            // AccountCode and AccountName are prefixed with the branch's own code and name, so
            // branch code "01" with account code "1001" yields "01-1001".
            string strSql = "select 0 Mult, b.usercode+'-'+ a.usercode AccountCode,b.fullname+'-'+ a.fullname AccountName, a.UpFlag,\r\n"+
"a.Rec ErpID, a.comment Remark\r\n"+
"from atype as a\r\n"+
"INNER JOIN Branch b\r\n"+
"on a.branchid = b.branchid\r\n"+
"where a.sonnum = 0 and a.deleted = 0 and a.typeid <> '000010000499999'\r\n"+
"and(typeid LIKE '0000100003%'OR Typeid LIKE '0000100004%')";
            // The returned clauses are appended after the last condition, and CreateWhereSql's
            // registration of @SearchValue must happen before the query runs.
            strSql += CreateWhereSql(model);
            return Db.ExecuteSQL(strSql);
        }


        public string CreateWhereSql(AccountSyncModel model)
        {
            StringBuilder strSql = new StringBuilder();
            // IsSync 1 keeps synced rows and 2 keeps unsynced rows; any other value leaves UpFlag
            // unfiltered.
            if (model.IsSync == 1)
                strSql.Append(" AND a.UpFlag = 1 ");
            else if (model.IsSync == 2)
                strSql.Append(" AND a.UpFlag = 0 ");
            if (!string.IsNullOrWhiteSpace(model.Value))
            {
                // The search runs on the account's own columns, not on the branch-prefixed values
                // in the result, so searching "01-1001" does not match an account whose usercode
                // is "1001".
                if (model.ColumnName == 0)
                {
                    // A value such as "10" is bound as "%10%"; a blank Value or a ColumnName other
                    // than 0, 1 or 2 adds no search condition.
                    Db.AddParameter("@SearchValue", "%" + model.Value + "%");
                    strSql.Append("  AND a.usercode like @SearchValue");
                }
                else if (model.ColumnName == 1)
                {
                    Db.AddParameter("@SearchValue", "%" + model.Value + "%");
                    strSql.Append("  AND a.FullName like @SearchValue");
                }
                else if (model.ColumnName == 2)
                {
                    Db.AddParameter("@SearchValue", "%" + model.Value + "%");
                    strSql.Append("  AND a.Comment like @SearchValue");
                }
            }
            return strSql.ToString();
        }
        #endregion

        #region （拷贝）查询会计科目数据
        /// <summary>
        /// （拷贝）查询会计科目数据
        /// </summary>
        /// <param name="objList">参数对象集合</param>
        /// <returns></returns>
        public override System.Data.DataTable GetAccountData<T>(List<T> objList, bool isErpMsg)
        {
            string strSql = "select 0 Mult, b.usercode+'-'+ a.usercode AccountCode,b.fullname+'-'+ a.fullname AccountName, a.UpFlag,\r\n"+
"a.Rec ErpID, a.comment Remark\r\n"+
"from atype as a\r\n"+
"INNER JOIN Branch b\r\n"+
"on a.branchid = b.branchid\r\n"+
"where a.sonnum = 0 and a.deleted = 0 and a.typeid <> '000010000499999'\r\n"+
"and(typeid LIKE '0000100003%'OR Typeid LIKE '0000100004%') {0}";
            string whereStr = string.Empty;
            StringBuilder strParm = new StringBuilder();
            int count = 0;
            // Items become @AccountCode1, @AccountCode2 and so on, and the trailing comma is
            // trimmed before the list goes into IN.
            foreach (var item in objList)
            {
                count++;
                Db.AddParameter(string.Format("@AccountCode{0}", count), item);
                strParm.AppendFormat("@AccountCode{0},", count);
            }
            // Items are matched against a.Rec, the same value the select returns as ErpID.
            whereStr += string.Format("  AND a.Rec IN (" + strParm.ToString().TrimEnd(',') + ") ");

            return Db.ExecuteSQL(string.Format(strSql, whereStr));
        }
        #endregion

        #region 更新ERP会计科目数据
        /// <summary>
        /// 更新ERP会计科目数据
        /// </summary>
        /// <param name="listAccountModel">会计科目对象</param>
        /// <param name="tag">1标记已同步、0标记没同步</param>
        public override void UpdateAccountData(List<AccountInfo> listAccountModel, int tag)
        {
            // {0} holds the whole WHERE condition and {1} holds tag as an integer literal; only
            // rec is checked, with none of the leaf, deleted or TypeID conditions the queries use.
            string strSql = " UPDATE dbo.atype SET UpFlag = {1} WHERE  {0} ";
            string whereStr = string.Empty;

            int count = 0;
            StringBuilder strParm = new StringBuilder();

            foreach (var item in listAccountModel)
            {
                count++;
                // There is one parameter per account, named @ErpID1, @ErpID2 and so on, each bound
                // to that account's ErpID.
                Db.AddParameter(string.Format("@ErpID{0}", count), item.ErpID);
                strParm.AppendFormat("@ErpID{0},", count);
            }
            whereStr += string.Format("  rec IN ({0}) ", strParm.ToString().TrimEnd(','));
            Db.ExecuteNonQuerySQL(string.Format(strSql, whereStr, tag));
        }
        #endregion
    }
}
