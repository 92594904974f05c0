/*
 * Returns the leaf customer list for the CaiMao back end as a DataTable, built by one SQL batch
 * and then widened in C#. The batch turns the search text into a LIKE pattern and fills
 * #PtypePrices with fixed pairs that link a customer's PrePrice code to a ColumnOrder in
 * T_JXC_PtypePriceColumn. It then writes the joined and labelled rows into #tempC, hands #tempC to
 * P_XIWA_ToPage, and drops both temp tables. After execution the C# side copies three columns
 * under the BType* names that a shared customer lookup expects.
 */
using System.Data;

using SellaTix.Utils;
using SellaTix.Model.TCBase;
using SellaTix.Model.Model;

namespace SellaTix.DAL.TCBase
{
    using StructureMap;

    /// <summary>
    /// StructureMap registers this type under the instance name CaiMao, so it is the TCBTypeDAL
    /// picked when that name is requested.
    /// </summary>
    [Pluggable("CaiMao")]
    public class CaimaoTCBTypeDAL : TCBTypeDAL
    {
        public override DataTable GetBTypeList(TCBTypeModel model)
        {
            // PrePrice codes 0, 1, 8 and 19 get fixed labels. Any other code takes the ShowName of
            // the price column it maps to, or FieldName when ShowName is empty; for example, code
            // 7 maps to ColumnOrder 1. A code with no mapping gets ''. Only rows with sonnum = 0
            // whose FullName or UserCode matches the pattern are kept, and an empty filter becomes
            // '%' so every such row matches. The version value in T_GBL_SysDataCW decides which of
            // two P_XIWA_ToPage argument lists is used.
            string sql = @" DECLARE @PageTotal INT
                            DECLARE @filter NVARCHAR(1000)=@SearchFilter 
                            IF (@filter = '')
                              SELECT @filter = '%'
                            ELSE
                              SELECT @filter = '%' + dbo.fn_DealWithSpecialCharacters(@filter) + '%'
                            SELECT PrePrice, ColumnOrder INTO #PtypePrices FROM 
                            (	SELECT 7 AS PrePrice, 1 AS ColumnOrder UNION ALL 
		                        SELECT 2 AS PrePrice, 3 AS ColumnOrder UNION ALL
		                        SELECT 3 AS PrePrice, 4 AS ColumnOrder UNION ALL
		                        SELECT 4 AS PrePrice, 5 AS ColumnOrder UNION ALL
		                        SELECT 5 AS PrePrice, 6 AS ColumnOrder UNION ALL
		                        SELECT 6 AS PrePrice, 7 AS ColumnOrder UNION ALL
		                        SELECT 9 AS PrePrice, 8 AS ColumnOrder UNION ALL
		                        SELECT 10 AS PrePrice, 9 AS ColumnOrder UNION ALL
		                        SELECT 11 AS PrePrice, 10 AS ColumnOrder UNION ALL
		                        SELECT 12 AS PrePrice, 11 AS ColumnOrder UNION ALL
		                        SELECT 13 AS PrePrice, 12 AS ColumnOrder UNION ALL
		                        SELECT 14 AS PrePrice, 13 AS ColumnOrder UNION ALL
		                        SELECT 15 AS PrePrice, 14 AS ColumnOrder UNION ALL
		                        SELECT 16 AS PrePrice, 15 AS ColumnOrder UNION ALL 
		                        SELECT 17 AS PrePrice, 16 AS ColumnOrder UNION ALL
		                        SELECT 18 AS PrePrice, 17 AS ColumnOrder )c    
                            SELECT b.*,b.typeid as bctypeid,a.fullName as areaName,  e.fullname AS bcperson, 
                                   CASE WHEN b1.FullName IS NULL THEN b.FullName ELSE b1.FullName END AS SettleBTypeName, 
                                   case b.PrePrice  when 0  then '最新售价'
                                        when 1  then '本客户最新售价'
                                        when 8  then  '不使用预设售价'
                                        when 19  then  '客户协议价'
                                        else ISNULL(pc.showname, '')
                                    end as PriceName,
                                   CASE b.deleted WHEN 1 THEN '√' ELSE '' END AS bdeleted
                            INTO #tempC 
                          FROM dbo.GetUserHasRightsB(@szOperator) as b
                               left JOIN areatype as a on b.areatypeid=a.typeID
                               LEFT JOIN employee e ON b.person = e.typeid
                               LEFT JOIN btype AS b1 ON b.SettleBtypeId = b1.typeId
                               LEFT JOIN #PtypePrices pp ON b.preprice = pp.PrePrice
	                           LEFT JOIN (SELECT ColumnOrder, CASE WHEN ShowName = '' THEN FieldName ELSE ShowName END AS ShowName FROM T_JXC_PtypePriceColumn) pc ON pp.ColumnOrder = pc.ColumnOrder
                             WHERE b.sonnum=0 AND
                                   (b.FullName LIKE @filter or b.UserCode LIKE @filter)
                            IF EXISTS (SELECT 1 FROM dbo.T_GBL_SysDataCW WHERE SubName = 'versionnoDetail' AND CAST(SubValue AS INT)>=20190926)
                                EXEC [P_XIWA_ToPage] '#tempC', @PageSize, @PageIndex,'' , @PageTotal output ,'usercode'
                            ELSE
                                EXEC [P_XIWA_ToPage] '#tempC', @PageSize, @PageIndex, @PageTotal output ,'usercode'
                            DROP TABLE #PtypePrices
                            DROP TABLE #tempC ";
            // ExactSearchStr overrides SearchStr when both are non-blank. Blank or whitespace-only
            // input leaves the string empty, so the SQL matches all rows.
            string searchStr = string.Empty;
            if (!string.IsNullOrWhiteSpace(model.SearchStr))
            {
                searchStr = model.SearchStr;
            }
            if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
            {
                searchStr = model.ExactSearchStr;
            }
            // Paging is fixed at page size 99999 and page index 0; no paging values from the model
            // reach the procedure.
            this.Db.AddParameter("@PageSize", 99999);
            this.Db.AddParameter("@PageIndex", 0);
            this.Db.AddParameter("@szTypeid", "00000");
            this.Db.AddParameter("@szOperator", model.UserID);
            this.Db.AddParameter("@SearchFilter", searchStr);
            StringHelper.GetNoParameterSql(sql, this.Db);

            DataTable btable = this.Db.ExecuteSQL(sql);
            // 客户档案范围下拉查询 需要客户名称为 BTypeName 客户id为 BTypeId，在同一个 aa.js 中无法使用 正式的字段名称
            // 这里加上 BTyepName 字段以使用通用的客户查询
            btable.Columns.Add("BTypeID");
            btable.Columns.Add("BTypeName");
            btable.Columns.Add("BTypeCode");
            // Columns added by name alone have type string, so the copied typeId is stored as
            // text.
            foreach (DataRow dRow in btable.Rows)
            {
                dRow["BTypeCode"] = dRow["UserCode"];
                dRow["BTypeName"] = dRow["FullName"];
                dRow["BTypeID"] = dRow["typeId"];
            }
            return btable;
        }
    }
}
