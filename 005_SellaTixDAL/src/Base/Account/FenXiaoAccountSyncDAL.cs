/*
 * Syncs accounts in the Ac_Items table, where the upload state lives in WdSyncFlag and the id in
 * nId. Every statement restricts rows to leaf items of TypeName 'B' whose nId appears in the
 * output of F_GetAllManagerBaseTypeId('', 5, '00001'), so listing, fetching and flagging cover the
 * same set. The columns are aliased to UpFlag and ErpID, the names the other account classes
 * return.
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
    [Pluggable("FenXiao")]
    public class FenXiaoAccountSyncDAL : AccountDAL
    {
        /// <summary>
        /// 执行查询会计科目语句
        /// </summary>
        /// <param name="model">查询会计科目类</param>
        /// <returns></returns>
        public override DataTable GetAccountList(AccountSyncModel model)
        {
            // The verbatim string is joined with regular ones. The last piece ends at 'B' with no
            // space, and each clause from CreateWhereSql starts with a space.
            string sql = @"select 0 Mult, 
                            UserCode AccountCode,
                            FullName AccountName," +
                             "WdSyncFlag UpFlag," +
                             "nId ErpID," +
                             "Comment Remark " +
                             "from Ac_Items A INNER JOIN F_GetAllManagerBaseTypeId('', 5, '00001') ON F_GetAllManagerBaseTypeId.TypeId = nid WHERE SonNum = 0 and TypeName = 'B'";


            sql += CreateWhereSql(model);

            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// Filters use raw Ac_Items column names because they are appended straight to the WHERE.
        /// IsSync 1 or 2 gives WdSyncFlag=1 or 0. A non-blank Value such as "cash" becomes "%cash%"
        /// and is matched on UserCode, FullName or Comment for ColumnName 0, 1 or 2.
        /// </summary>
        public string CreateWhereSql(AccountSyncModel model)
        {
            StringBuilder strSql = new StringBuilder();

            if (model.IsSync == 1)
            {
                strSql.Append(" AND WdSyncFlag=1");
            }
            else if (model.IsSync == 2)
            {
                strSql.Append(" AND WdSyncFlag=0");
            }
            if (!string.IsNullOrWhiteSpace(model.Value))
            {
                Db.AddParameter("@SearchValue", "%" + model.Value + "%");
                if (model.ColumnName == 0)
                {
                    strSql.Append("  AND UserCode like @SearchValue");
                }
                else if (model.ColumnName == 1)
                {
                    strSql.Append("  AND FullName like @SearchValue");
                }
                else if (model.ColumnName == 2)
                {
                    strSql.Append("  AND Comment like @SearchValue");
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
            string sql = @"select UserCode AccountCode,
                             FullName AccountName,
                             WdSyncFlag UpFlag,
                             nId ErpID,
                             Comment Remark " +
                "from Ac_Items A INNER JOIN F_GetAllManagerBaseTypeId('', 5, '00001') ON F_GetAllManagerBaseTypeId.TypeId = nid WHERE SonNum = 0 and TypeName = 'B'" +
                "{0}";
            string strSql = string.Empty;
            StringBuilder builder = new StringBuilder();

            int i = 0;
            // Each id gets its own @AccountCodeN parameter. Two ids yield "  AND nId IN
            // (@AccountCode1,@AccountCode2) " in place of {0}.
            foreach (T code in objList)
            {
                i++;
                Db.AddParameter(string.Format("@AccountCode{0}", i), code);
                builder.AppendFormat("@AccountCode{0},", i);
            }
            strSql += string.Format("  AND nId IN (" + builder.ToString().TrimEnd(',') + ") ");

            return Db.ExecuteSQL(string.Format(sql, strSql));
        }



        /// <summary>
        /// 更新上传或未上传的标记
        /// </summary>
        /// <param name="listAccountModel">从新Tips中取出的会计科目新的值</param>
        /// <param name="tag">上传或未上传标记</param>
        public override void UpdateAccountData(List<AccountInfo> listAccountModel, int tag)
        {
            // This UPDATE ... FROM uses the same join and leaf conditions as the reads, so the
            // rows changed are limited to those the reads can return. {1} is the tag, and {0} is
            // the nId filter built from each entry's ErpID.
            string sql = @" UPDATE dbo.Ac_Items SET WdSyncFlag = {1} from Ac_Items A INNER JOIN F_GetAllManagerBaseTypeId('',5,'00001') 
ON F_GetAllManagerBaseTypeId.TypeId = nid WHERE SonNum = 0 and TypeName='B' {0}";
            string strSql = string.Empty;
            StringBuilder builder = new StringBuilder();

            int i = 0;
            foreach (AccountInfo code in listAccountModel)
            {
                i++;
                Db.AddParameter(string.Format("@AccountCode{0}", i), code.ErpID);
                builder.AppendFormat("@AccountCode{0},", i);
            }
            strSql += string.Format(" AND nId IN ({0}) ", builder.ToString().TrimEnd(','));

            Db.ExecuteNonQuerySQL(string.Format(sql, strSql, tag));
        }
    }
}
