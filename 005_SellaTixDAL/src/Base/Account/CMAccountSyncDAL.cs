/*
 * Runs the same three account operations against the atypecw table. GetAccountList and
 * GetAccountData run one batch that copies leaf, non-deleted rows above level one into #Temp under
 * the output column names, selects from #Temp with the caller's filter, and then drops both temp
 * tables. Because of this, filters use the alias names (AccountCode, erpid) rather than the raw
 * atypecw columns. UpdateAccountData sets UpFlag directly on atypecw by Rec. Parameters are added
 * to the shared Db helper before the batch runs.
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
    [Pluggable("CaiMao")]
    public class CMAccountSyncDAL : AccountDAL
    {
        /// <summary>
        /// 执行查询会计科目语句
        /// </summary>
        /// <param name="model">查询会计科目类</param>
        /// <returns></returns>
        public override DataTable GetAccountList(AccountSyncModel model)
        {
            // #TempAtypeIdList receives a single row holding '00000'. Because the join condition
            // starts with 1 = 1, each qualifying atypecw row matches that one row once, so #Temp
            // holds every leaf, non-deleted row above level one whatever its TypeId prefix.
            // isvalid carries SealUpKeep.
            string sql = @"DECLARE
            @Index INT,      
			@TempParId nVarchar(256)

		    SELECT @TempParId = '00000'    
		    SELECT @Index = CHARINDEX(',', @TempParId)    

		    CREATE TABLE #TempAtypeIdList(AtypeId nVarchar(50)) 

			INSERT INTO #TempAtypeIdList(AtypeId) VALUES(LTRIM(RTRIM(@TempParId))) 
   
		    SELECT
			    a.FullName AS AccountName,    
			    a.UserCode AS AccountCode,
			    a.UpFlag,
			    a.Rec AS ErpID,
			    a.Comment AS Remark, 
                a.SealUpKeep AS isvalid
		    INTO #Temp  
		    FROM atypecw a   
			    Inner Join #TempAtypeIdList b On 1 = 1 or a.TypeId like b.AtypeId + '%'
		     WHERE a.[Leveal] > 1 AND a.Deleted = 0 AND a.sonnum = 0
			    --AND ((@ParId = '00000') OR EXISTS (SELECT 1 FROM #TempAtypeIdList AS b WHERE b.AtypeId = SUBSTRING(a.TypeID, 1, LEN(b.AtypeId))))
		    ORDER BY a.UserCode

            SELECT 0 Mult, t.* FROM #Temp t WHERE 1 = 1 {0}
            DROP TABLE #Temp
            DROP TABLE #TempAtypeIdList";

            // The filter is substituted into {0} of the final SELECT, which runs after #Temp
            // exists, so every clause must use the t.-qualified output names.
            var where = CreateWhereSql(model);
            sql = string.Format(sql, where);
            return Db.ExecuteSQL(sql);
        }

        public string CreateWhereSql(AccountSyncModel model)
        {
            StringBuilder strSql = new StringBuilder();

            if (model.IsSync == 1)
            {
                strSql.Append(" AND t.UpFlag = 1 ");
            }
            else if (model.IsSync == 2)
            {
                strSql.Append(" AND t.UpFlag = 0 ");
            }
            if (!string.IsNullOrWhiteSpace(model.Value))
            {
                Db.AddParameter("@SearchValue", "%" + model.Value + "%");
                if (model.ColumnName == 0)
                {
                    strSql.Append("  AND t.AccountCode like @SearchValue");
                }
                else if (model.ColumnName == 1)
                {
                    strSql.Append("  AND t.AccountName like @SearchValue");
                }
                else if (model.ColumnName == 2)
                {
                    strSql.Append("  AND t.Remark like @SearchValue");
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
            // This is the same batch as GetAccountList without the Mult column. {0} again lands in
            // the final SELECT, so the id filter names erpid, the alias that carries atypecw.Rec.
            string sql = @"DECLARE
            @Index INT,      
			@TempParId nVarchar(256)

		    SELECT @TempParId = '00000'    
		    SELECT @Index = CHARINDEX(',', @TempParId)    

		    CREATE TABLE #TempAtypeIdList(AtypeId nVarchar(50)) 

			INSERT INTO #TempAtypeIdList(AtypeId) VALUES(LTRIM(RTRIM(@TempParId))) 
   
		    SELECT
			    a.FullName AS AccountName,    
			    a.UserCode AS AccountCode,
			    a.UpFlag,
			    a.Rec AS ErpID,
			    a.Comment AS Remark,
                a.SealUpKeep AS isvalid
		    INTO #Temp  
		    FROM atypecw a   
			    Inner Join #TempAtypeIdList b On 1 = 1 or a.TypeId like b.AtypeId + '%'
		    WHERE a.[Leveal] > 1 AND a.Deleted = 0  AND a.sonnum = 0
			    --AND ((@ParId = '00000') OR EXISTS (SELECT 1 FROM #TempAtypeIdList AS b WHERE b.AtypeId = SUBSTRING(a.TypeID, 1, LEN(b.AtypeId))))
		    ORDER BY a.UserCode

            SELECT t.* FROM #Temp t WHERE 1 = 1 {0}
            DROP TABLE #Temp
            DROP TABLE #TempAtypeIdList";
            string strSql = string.Empty;
            StringBuilder builder = new StringBuilder();

            int i = 0;
            // For ids 5 and 9 this produces @AccountCode1 = 5, @AccountCode2 = 9 and the filter "
            // AND erpid IN (@AccountCode1,@AccountCode2) ".
            foreach (T code in objList)
            {
                i++;
                Db.AddParameter(string.Format("@AccountCode{0}", i), code);
                builder.AppendFormat("@AccountCode{0},", i);
            }
            strSql += string.Format("  AND erpid IN (" + builder.ToString().TrimEnd(',') + ") ");

            return Db.ExecuteSQL(string.Format(sql, strSql));
        }

        /// <summary>
        /// 更新上传或未上传的标记
        /// </summary>
        /// <param name="listAccountModel">从新Tips中取出的会计科目新的值</param>
        /// <param name="tag">上传或未上传标记</param>
        public override void UpdateAccountData(List<AccountInfo> listAccountModel, int tag)
        {
            // Rows are matched by Rec, the same value GetAccountData returns as ErpID, so entries
            // read earlier can be flagged. The tag fills {1}; for example, 0 writes UpFlag = 0.
            string sql = @" UPDATE dbo.atypecw SET UpFlag = {1} WHERE Deleted = 0 and Rec <> ''{0} ";
            string strSql = string.Empty;
            StringBuilder builder = new StringBuilder();

            int i = 0;
            foreach (AccountInfo code in listAccountModel)
            {
                i++;
                Db.AddParameter(string.Format("@AccountCode{0}", i), code.ErpID);
                builder.AppendFormat("@AccountCode{0},", i);
            }
            strSql += string.Format(" AND Rec IN ({0}) ", builder.ToString().TrimEnd(','));

            Db.ExecuteNonQuerySQL(string.Format(sql, strSql, tag));
        }
    }
}
