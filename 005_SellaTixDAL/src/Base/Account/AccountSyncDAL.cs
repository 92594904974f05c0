/*
 * Reads and flags accounts in the atype table. GetAccountList adds CreateWhereSql's filters to a
 * fixed query for leaf, non-deleted accounts under two id prefixes that have a non-empty user
 * code. GetAccountData reloads the same columns for a set of ids, and UpdateAccountData writes an
 * upload flag to those rows. Each method registers its parameters on the shared Db helper before
 * it runs the statement that names them.
 */
using SellaTix.Model.Base.Account;
using SellaTix.Model.Entity.Account;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace SellaTix.DAL.Base.Account
{
    /// <summary>
    /// Registered with StructureMap under the key "LorveVia".
    /// </summary>
    [Pluggable("LorveVia")]
    public class AccountSyncDAL : AccountDAL
    {
        /// <summary>
        /// 执行查询会计科目语句
        /// </summary>
        /// <param name="model">查询会计科目类</param>
        /// <returns></returns>
        public override DataTable GetAccountList(AccountSyncModel model)
        {
            // Only leaf rows (aSonNum = 0) are returned, and Mult is the constant 0 on every row.
            // The text ends without a trailing space, so every clause CreateWhereSql appends must
            // begin with a space, as each one does.
            string sql = @"select 0 Mult, " +
                "ausercode AccountCode," +
                "afullname AccountName, " +
                "UpFlag, " +
                "atypeid ErpID," +
                "acomment Remark " +
                "from atype " +
                " WHERE aSonNum = 0 " +
                "AND Deleted = 0 " +
                "and(atypeid like '0000100003%' " +
                "or atypeid like '0000100004%') " +
                "and aUserCode <> ''";

            sql += CreateWhereSql(model);

            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// Builds the extra AND clauses. IsSync 1 keeps rows with upflag 1, IsSync 2 keeps rows
        /// with upflag 0, and any other value adds no flag filter. A non-blank Value is wrapped in
        /// % for a contains-match, so "01" becomes "%01%". ColumnName 0, 1 or 2 picks the code,
        /// full name or comment column; any other number adds the parameter but no clause.
        /// </summary>
        public string CreateWhereSql(AccountSyncModel model)
        {
            StringBuilder strSql = new StringBuilder();

            if (model.IsSync == 1)
            {
                strSql.Append(" AND upflag=1");
            }
            else if (model.IsSync == 2)
            {
                strSql.Append(" AND upflag=0");
            }
            if (!string.IsNullOrWhiteSpace(model.Value))
            {
                Db.AddParameter("@SearchValue", "%" + model.Value + "%");
                if (model.ColumnName == 0)
                {
                    strSql.Append("  AND ausercode like @SearchValue");
                }
                else if (model.ColumnName == 1)
                {
                    strSql.Append("  AND afullname like @SearchValue");
                }
                else if (model.ColumnName == 2)
                {
                    strSql.Append("  AND acomment like @SearchValue");
                }
            }
            return strSql.ToString();
        }

        /// <summary>
        /// 同步前判断会计科目有没有变化
        /// </summary>
        /// <param name="objList">数据标识集合（同步前旧的值）</param>
        /// <param name="isErpMsg">同步方式</param>
        /// <returns></returns>
        public override DataTable GetAccountData<T>(List<T> objList, bool isErpMsg)
        {
            DataTable dt = new DataTable();
            string sql = @"select ausercode AccountCode," +
                "afullname AccountName, " +
                "UpFlag, " +
                "atypeid ErpID," +
                "acomment Remark from atype " +
                " WHERE aSonNum = 0 AND Deleted = 0 and(atypeid like '0000100003%' or atypeid like '0000100004%') and aUserCode <> ''" +
                "{0}";
            string strSql = string.Empty;
            StringBuilder builder = new StringBuilder();

            int i = 0;
            // Each id gets its own numbered parameter. For three ids this yields @AccountCode1 to
            // @AccountCode3, and after TrimEnd drops the last comma the filter reads " AND atypeid
            // IN (@AccountCode1,@AccountCode2,@AccountCode3) ".
            foreach (T code in objList)
            {
                i++;
                Db.AddParameter(string.Format("@AccountCode{0}", i), code);
                builder.AppendFormat("@AccountCode{0},", i);
            }
            strSql += string.Format("  AND atypeid IN (" + builder.ToString().TrimEnd(',') + ") ");

            return Db.ExecuteSQL(string.Format(sql, strSql));
        }



        /// <summary>
        /// 更新上传或未上传的标记
        /// </summary>
        /// <param name="listAccountModel">从新Tips中取出的会计科目新的值</param>
        /// <param name="tag">上传或未上传标记</param>
        public override void UpdateAccountData(List<AccountInfo> listAccountModel, int tag)
        {
            // {0} takes the IN filter and {1} takes the tag as written, so tag 1 gives SET UpFlag
            // = 1. The repeated leaf and prefix conditions keep the update within the same rows
            // that GetAccountList can show.
            string sql = @" UPDATE dbo.atype SET UpFlag = {1} WHERE aSonNum = 0 AND Deleted = 0 and(atypeid like '0000100003%' or atypeid like '0000100004%') and aUserCode <> ''{0} ";
            string strSql = string.Empty;

            StringBuilder builder = new StringBuilder();
            int i = 0;
            foreach (AccountInfo code in listAccountModel)
            {
                i++;
                Db.AddParameter(string.Format("@AccountCode{0}", i), code.ErpID);
                builder.AppendFormat("@AccountCode{0},", i);
            }
            strSql += string.Format(" AND atypeid IN ({0}) ", builder.ToString().TrimEnd(','));


            Db.ExecuteNonQuerySQL(string.Format(sql, strSql, tag));
        }
    }
}
