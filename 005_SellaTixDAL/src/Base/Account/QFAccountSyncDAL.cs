/*
 * Reads leaf accounting-subject rows from atype and writes their upflag sync marker. It is the
 * AccountDAL implementation that StructureMap registers under "QianFang". The shared filter keeps
 * non-deleted leaf rows with sysflag 1 whose typeid starts with one of two prefixes, then excludes
 * one further prefix and one exact typeid. Search parameters are registered on the inherited Db
 * inside CreateWhereSql, which has to run before ExecuteSQL.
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
    [Pluggable("QianFang")]
    public class QFAccountSyncDAL : AccountDAL
    {

        #region 查询会计科目
        /// <summary>
        /// 查询会计科目
        /// </summary>
        /// <param name="model">查询类</param>
        /// <returns></returns>
        public override System.Data.DataTable GetAccountList(AccountSyncModel model)
        {
            // The {0} slot sits before ORDER BY leveal, so the extra conditions are inserted by
            // String.Format rather than appended to the end.
            string strSql = "select 0 Mult, UserCode as AccountCode,FullName as AccountName ,Comment as Remark,upflag as UpFlag, rec as ErpID FROM atype p WHERE deleted=0 and sonnum=0 and ( sysflag =1 and left(typeid,5)<>'00005'\r\n              and typeid<>'0000200005' and(typeid LIKE '00001%'OR Typeid LIKE '00002%')) {0}\r\n              order by leveal";
            // Because this template passes through String.Format, any literal brace added to it
            // would have to be doubled.
            strSql = String.Format(strSql, CreateWhereSql(model));
            return Db.ExecuteSQL(strSql);
        }


        public string CreateWhereSql(AccountSyncModel model)
        {
            StringBuilder strSql = new StringBuilder();
            // IsSync 1 keeps synced rows and 2 keeps unsynced rows; any other value adds no upflag
            // filter.
            if (model.IsSync == 1)
                strSql.Append(" AND upflag=1");
            else if (model.IsSync == 2)
                strSql.Append(" AND upflag=0");
            // A blank Value or a ColumnName outside 0 to 2 adds no search; otherwise a value such
            // as "10" is bound as "%10%" for a contains match.
            if (!string.IsNullOrWhiteSpace(model.Value))
            {
                if (model.ColumnName == 0)
                {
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
            // This uses the same base filter as GetAccountList but has no ORDER BY, so the row
            // order is whatever the database returns.
            string strSql = "select 0 Mult, UserCode as AccountCode,FullName as AccountName ,Comment as Remark,upflag as UpFlag,rec as ErpID " +
                " FROM atype p WHERE deleted=0 and sonnum=0 and ( sysflag =1 and left(typeid,5)<>'00005'\r\n              and typeid<>'0000200005' and (typeid LIKE '00001%'OR Typeid LIKE '00002%')) {0}";
            string whereStr = string.Empty;
            StringBuilder strParm = new StringBuilder();
            int count = 0;
            // Each item gets a numbered parameter, so two items give "@AccountCode1,@AccountCode2"
            // once the trailing comma is trimmed.
            foreach (var item in objList)
            {
                count++;
                Db.AddParameter(string.Format("@AccountCode{0}", count), item);
                strParm.AppendFormat("@AccountCode{0},", count);
            }
            // Items are matched on rec, the column returned as ErpID.
            whereStr += string.Format("  AND rec IN (" + strParm.ToString().TrimEnd(',') + ") ");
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
// {1} takes tag as an integer literal and {0} takes the rec list; only deleted = 0 and rec
// restrict the rows, not the leaf or typeid conditions of the queries.
string strSql = " UPDATE dbo.Atype SET upflag = {1} WHERE deleted=0 {0}";
            string whereStr = string.Empty;
            StringBuilder strParm = new StringBuilder();

            int count = 0;
            foreach (var item in listAccountModel)
            {
                count++;
                // ErpID carries the rec value read by the queries, so it identifies which row gets
                // flagged.
                Db.AddParameter(string.Format("@AccountCode{0}", count), item.ErpID);
                strParm.AppendFormat("@AccountCode{0},", count);
            }
            whereStr += string.Format(" AND rec IN ({0}) ", strParm.ToString().TrimEnd(','));
            Db.ExecuteNonQuerySQL(string.Format(strSql, whereStr, tag));
        } 
        #endregion
    }
}
