/*
 * Builds the CaiMao account list with a T-SQL batch. For the parent id passed in, the batch
 * returns leaf, non-deleted accounts from atypecw that the operator holds rights on, plus an
 * Assist column naming which checks each account carries. The C# side only picks an optional
 * keyword clause, binds the parameters on Db and runs the batch. @ParId is always '00000', so the
 * 'CLASS' branch is not taken and the comma split sees a single list entry.
 */
using SellaTix.Interface;
using SellaTix.Interface.TCBase;
using SellaTix.Model;
using SellaTix.Model.TCBase;
using StructureMap;
using System;
using System.Data;
namespace SellaTix.DAL.TCBase
{
    [Pluggable("CaiMao")]
    public class CaimaoTCAccountDAL : TCAccountDAL
        , ITCAccountDAL
    {
        public override DataTable GetAccountList(TCAccountModel model)
        {
            // The {0} placeholder appears in both branches, and string.Format fills both with the
            // same clause, so the batch must contain no other braces. With @ParId '00000' there is
            // no comma, so the loop is skipped and '00000' alone goes into #TempAtypeIdList; the
            // join condition then holds for that one row, so each account appears once.
            // RightsCount counts rights rows whose ATypeID begins with the account's typeId, and
            // accounts with a count of zero are dropped.
            string sql = @"	IF @ParId = 'CLASS'    
	                        BEGIN    
		                        SELECT typeId AS FinanceID, fullname AS FinanceName FROM atypecw a WHERE leveal = 1 AND deleted = 0 {0} ORDER BY usercode
	                        END    
	                        ELSE    
	                        BEGIN    
		                        DECLARE @Index INT,    
					                        @TempId nVarchar(50),    
					                        @TempParId nVarchar(256)    

		                        SELECT @TempParId = @ParId    
		                        SELECT @Index = CHARINDEX(',', @TempParId)    

		                        CREATE TABLE #TempAtypeIdList(AtypeId nVarchar(50))    
		                        WHILE (@Index > 0)    
		                        BEGIN    
			                        SELECT @TempId = SUBSTRING(@TempParId, 1, @Index-1)    
			                        SELECT @TempParId = SUBSTRING(@TempParId, @Index+1, LEN(@TempParId)-@Index)    
			                        INSERT INTO #TempAtypeIdList(AtypeId) VALUES(LTRIM(RTRIM(@TempId)))    
			                        SELECT @Index = CHARINDEX(',', @TempParId)    
		                        END

		                        IF (@Index <= 0)    
			                        INSERT INTO #TempAtypeIdList(AtypeId) VALUES(LTRIM(RTRIM(@TempParId))) 
   
		                        SELECT a.typeId AS FinanceID,      
			                        a.FullName AS FinanceName,  
			                        a.UserCode AS FinanceCode,
                                    (CASE WHEN a.CheckMtype = 1 THEN '项目' ELSE '' END) AS MName,    
                                    (CASE WHEN a.CheckDep = 1 THEN '部门' ELSE '' END) AS CheckDep,    
			                        (CASE WHEN a.CheckEtype = 1 THEN '职员' ELSE '' END) AS CheckEtype,    
			                        (CASE WHEN a.CheckBtype = 1 THEN '供应商' ELSE '' END) AS CheckBtype,               
			                        (CASE WHEN a.CheckClient = 1 THEN '客户' ELSE '' END) AS CheckClient,               
			                        (CASE WHEN a.CheckJType = 1 THEN '结算方式' ELSE '' END) AS CheckJType,
			                        (CASE WHEN a.CheckWaiBi = 1 THEN '外币' ELSE '' END) AS CheckForeign,
                                    (SELECT COUNT(*) FROM dbo.GetUserARights(@OperatorId) WHERE LEFT(ATypeID, LEN(a.typeId)) = a.typeId) AS RightsCount
		                        INTO #Temp  
		                        FROM atypecw a 
			                        LEFT JOIN T_CW_Waibi w ON a.CheckWaiBiID = w.ForeignId     
			                        LEFT JOIN Mtype m ON a.CheckMtypeID = m.Typeid
			                        Inner Join #TempAtypeIdList b On @ParId = '00000' or a.TypeId like b.AtypeId + '%'
		                        WHERE a.[Leveal] > 1 AND a.Deleted = 0 AND a.sonnum=0 {0}
		                        ORDER BY a.UserCode

		                        SELECT t.*, rtrim(ltrim(t.CheckDep+' '+t.CheckEtype+' '+t.CheckBtype+' '+t.CheckClient+' '+t.CheckJType+' '+t.MName+' '+t.CheckForeign)) as Assist 
		                        FROM #Temp t
		                        WHERE RightsCount > 0

		                        DROP TABLE #Temp
		                        DROP TABLE #TempAtypeIdList
	                        END  ";
            #region 过滤条件
            string whereIn = string.Empty;
            string keyword = string.Empty;
            // SearchStr 'ab' yields a '%ab%' match on FullName or UserCode. Whitespace-only input
            // leaves both strings empty, and the list is unfiltered.
            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                whereIn = " AND ( a.FullName like '%'+@Keyword+'%' OR a.UserCode like '%'+@Keyword+'%' ) ";
                keyword = model.SearchStr;

            }
            // This check runs second, so when both fields are set, ExactSearchStr's text replaces
            // SearchStr's under the same substring clause.
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                whereIn = " AND ( a.FullName like '%'+@Keyword+'%' OR a.UserCode like '%'+@Keyword+'%' ) ";
                keyword = model.ExactSearchStr;

            }
            #endregion
            // @Keyword is bound only when the clause that references it was inserted.
            if (whereIn.Length > 0)
                Db.AddParameter("@Keyword", keyword);
            // All parameters must be on Db before ExecuteSQL runs the formatted batch.
            Db.AddParameter("@OperatorId", model.UserID);
            Db.AddParameter("@ParId", "00000");
            return Db.ExecuteSQL(string.Format(sql, whereIn))
                ;
        }
    }
}
