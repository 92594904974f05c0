/*
 * Returns the FenXiao account list from a T-SQL batch. The batch copies the operator's expense
 * tree from dbo.F_AllTreeExpenseC into #FType and picks its leaf rows under the '0000400003'
 * prefix. The C# side passes the search text and operator id as parameters. The batch then chooses
 * a filtered or unfiltered SELECT depending on whether that text is empty.
 */
using SellaTix.Interface;
using SellaTix.Interface.TCBase;
using SellaTix.Model;
using SellaTix.Model.TCBase;
using SellaTix.Utils;
using StructureMap;
using System.Data;

namespace SellaTix.DAL.TCBase
{
    [Pluggable("FenXiao")]
    public class FenxiaoTCAccountDAL : TCAccountDAL
        , ITCAccountDAL
    {
        public override DataTable GetAccountList(TCAccountModel model)
        {
            // With an empty @Filter, rows are matched on nParId beginning '0000400003'. Otherwise
            // rows are matched on nTypeID beginning with that prefix, the text must appear within
            // UserCode, FullName or PyCode, and nTypeID '00000' is excluded. #FType is dropped at
            // the end of the batch.
            string sql = @"DECLARE  @TypeId VARCHAR(50)='0000',
                @Filter varchar(50) = @SearchStr,
                @OperatorId VARCHAR(50) = @Oper,
                @nType varchar(50) = '0'
                BEGIN

                        IF @TypeId = '' SET @TypeId = '0000'
                        DECLARE @fSonNum int, @fParid varchar(200)
                        CREATE TABLE #FType
		                (
                            TypeID      varchar(100),
                            ParId       varchar(100),
                            nTypeID     varchar(100),
                            nParId      varchar(100),
                            SonNum      int,
                            UserCode    varchar(400),
                            FullName    varchar(400),
                            PyCode      varchar(400),
                            Deleted     int
                        )
                        INSERT INTO #FType(TypeId,ParId,nTypeID,nParId,SonNum,UserCode,FullName,PyCode,Deleted) SELECT nId AS TypeId,ParId,nTypeId,nParId,SonNum,UserCode,FullName,PyCode,Deleted FROM dbo.F_AllTreeExpenseC(@OperatorId)
                        SELECT @fSonNum = SonNum, @fParid = nParId FROM #FType WHERE nTypeID = @TypeId
                        IF @Filter = ''
                            BEGIN
                                SELECT TypeId  AS FinanceID , ParId, nTypeID, nParId, SonNum, UserCode AS FinanceCode, FullName AS FinanceName FROM #FType WHERE nParId Like '0000400003%' and SonNum = 0 ORDER BY UserCode
                            END
                        ELSE
                            BEGIN
                                 SELECT  TypeId AS FinanceID, ParId, nTypeID , nParId, SonNum, UserCode AS FinanceCode, FullName AS FinanceName FROM #FType WHERE SonNum = 0 AND nTypeID LIKE '0000400003%' AND (UserCode LIKE '%'+@Filter+'%' OR FullName LIKE '%'+@Filter+'%' OR PyCode LIKE '%'+@Filter+'%')
   					                        AND nTypeID <> '00000'
                                ORDER BY UserCode
                            END
                        DROP TABLE #FType
	                END    ";
            #region 过滤条件
            // Here whereIn holds the raw search text, not an SQL clause. When both fields are
            // blank or whitespace it stays empty, which selects the unfiltered branch.
            string whereIn = string.Empty;
            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                whereIn = model.SearchStr;

            }
            // ExactSearchStr is checked second, so it replaces SearchStr when both are set.
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                whereIn = model.ExactSearchStr;
            }
            #endregion
            Db.AddParameter("@Oper", model.UserID);
            Db.AddParameter("@SearchStr", whereIn);
            return Db.ExecuteSQL(sql)
                ;
        }
    }
}
