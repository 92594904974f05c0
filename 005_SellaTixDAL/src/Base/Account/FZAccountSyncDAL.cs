/*
 * Reads leaf accounting-subject rows from the atype table and writes their upflag sync marker. It
 * is the AccountDAL implementation that StructureMap registers under "ValviLixS". Every statement
 * shares one base filter: sonnum = 0, not deleted, a TypeID under one of two prefixes, and one
 * fixed branchid. SQL parameters are added to the inherited Db object before each statement runs,
 * so CreateWhereSql has to be called before ExecuteSQL within the same query, as GetAccountList
 * does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SellaTix.Model.Base.Account;
using System.Data;
using SellaTix.DAL.Base.Account;
using StructureMap;
using SellaTix.Model.Entity.Account;
using System.Data.SqlClient;

namespace SellaTix.DAL.Base.Account
{
    /// <summary>
    /// 会计科目同步DAL
    /// </summary>
    [Pluggable("ValviLixS")]
    public class FZAccountSyncDAL : AccountDAL
    {

        #region 查询会计科目
        /// <summary>
        /// 查询会计科目
        /// </summary>
        /// <param name="model">查询类</param>
        /// <returns></returns>
        public override System.Data.DataTable GetAccountList(AccountSyncModel model)
        {
            string strSql = "select 0 Mult, UserCode as AccountCode,FullName as AccountName ,Comment as Remark,upflag as UpFlag, rec as ErpID FROM atype p WHERE   sonnum = 0 AND (TypeID LIKE '0000100003%' OR TypeID LIKE '0000100004%') AND deleted = 0 AND branchid = '0000100001' ";
            // CreateWhereSql returns the extra AND clauses and also registers @SearchValue on Db,
            // so it must run before ExecuteSQL.
            strSql += CreateWhereSql(model);
            return Db.ExecuteSQL(strSql);
        }


        public string CreateWhereSql(AccountSyncModel model)
        {
            StringBuilder strSql = new StringBuilder();
            // IsSync 1 keeps rows already marked synced and 2 keeps unsynced rows; any other value
            // adds no upflag filter.
            if (model.IsSync == 1)
                strSql.Append(" AND upflag=1");
            else if (model.IsSync == 2)
                strSql.Append(" AND upflag=0");
            // A null or blank search value skips the text filter entirely, and so does a
            // ColumnName outside 0 to 2.
            if (!string.IsNullOrWhiteSpace(model.Value))
            {
                if (model.ColumnName == 0)
                {
                    // The value is wrapped for a contains match, so "10" becomes "%10%" and
                    // matches codes such as "1001" or "2100".
                    Db.AddParameter("@SearchValue", "%" + model.Value + "%");
                    strSql.Append("  AND UserCode like @SearchValue");
                }
                else if (model.ColumnName == 1)
                {
                    Db.AddParameter("@SearchValue", "%" + model.Value + "%");
                    strSql.Append("  AND FullName like @SearchValue");
                }
                else if (model.ColumnName == 2)
                {
                    Db.AddParameter("@SearchValue", "%" + model.Value + "%");
                    strSql.Append("  AND Comment like @SearchValue");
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
            DataTable dtOut = new DataTable();
            string strSql = "select 0 Mult, UserCode as AccountCode,FullName as AccountName ,Comment as Remark,upflag as UpFlag,rec as ErpID " +
                " FROM atype p WHERE   sonnum = 0 AND(TypeID LIKE '0000100003%' OR TypeID LIKE '0000100004%')" +
            " AND deleted = 0 AND branchid = '0000100001' {0}";
            string whereStr = string.Empty;
            StringBuilder strParm = new StringBuilder();
            int count = 0;
            // Each item gets its own numbered parameter, so three items give
            // "@AccountCode1,@AccountCode2,@AccountCode3," and the trailing comma is trimmed
            // below.
            foreach (var item in objList)
            {
                count++;
                Db.AddParameter(string.Format("@AccountCode{0}", count), item);
                strParm.AppendFormat("@AccountCode{0},", count);
            }
            // When isErpMsg is true the items are matched against TypeID; otherwise they are
            // matched against rec, the column returned as ErpID.
            var tmpKey = isErpMsg ? "TypeID" : "rec";
            whereStr += string.Format("  AND "+ tmpKey +" IN (" + strParm.ToString().TrimEnd(',') + ") ");
            // whereStr fills the {0} slot at the end of the shared base filter.
            dtOut = Db.ExecuteSQL(string.Format(strSql, whereStr));
            return dtOut;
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
            // {1} takes tag as an integer literal (1 marks synced, 0 unsynced) and {0} takes the
            // rec list; unlike the queries, this statement has no branchid condition.
            string strSql = " UPDATE dbo.Atype SET upflag = {1} WHERE " +
    "  sonnum = 0\t\r\nAND     (TypeID LIKE '0000100003%' OR TypeID LIKE '0000100004%') AND deleted = 0 {0}";
            string whereStr = string.Empty;
            StringBuilder strParm = new StringBuilder();

            int count = 0;
            foreach (var item in listAccountModel)
            {
                count++;
                // Rows are matched on ErpID, which the select statements read from rec.
                Db.AddParameter(string.Format("@AccountCode{0}", count), item.ErpID);
                strParm.AppendFormat("@AccountCode{0},", count);
            }
            whereStr += string.Format(" AND rec IN ({0}) ", strParm.ToString().TrimEnd(','));
            Db.ExecuteNonQuerySQL(string.Format(strSql, whereStr, tag));
        } 
        #endregion
    }
}
