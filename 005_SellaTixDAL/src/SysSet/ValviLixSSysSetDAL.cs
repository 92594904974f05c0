/*
 * Registers the ValviLixS edition of SysSetDAL with StructureMap, replacing only the configuration
 * query.
 */
using StructureMap;

namespace SellaTix.DAL.SysSet
{
    /// <summary>
    /// Registered as the "ValviLixS" edition for StructureMap.
    /// </summary>
    [Pluggable("ValviLixS")]
    public class ValviLixSSysSetDAL : SysSetDAL
    {
        /// <summary>
        /// 获取查询参数和单据生成配置信息
        /// </summary>
        protected override string GetQuerySql()
        {
            // Returns three result sets: distinct bill-creation configs with names from left
            // joins, where FinanceID matches atype.TypeID and PRTypeID 'EShopPrice' takes a fixed
            // label instead of PriceType.DisplayName; then all system config rows; then the
            // PluInUrl info row.
            return @"SELECT DISTINCT S.BCCID,S.EShopID,S.EShopName,S.EShopType,S.BTypeID,S.GoodsID,S.FinanceID,S.PRTypeID,B.fullname AS BTypeName,P.FullName AS GoodsName,A.fullname AS FinanceName,
                        CASE WHEN S.PRTypeID='EShopPrice' THEN '网店商品单价' ELSE  R.DisplayName END AS PRDisName
                        FROM Plu_SS_BillCreateCfg S
                        LEFT JOIN BType B ON S.BTypeID=B.TypeID
                        LEFT JOIN ptype P ON S.GoodsID=P.typeid
                        LEFT JOIN atype A ON S.FinanceID=A.TypeID
                        LEFT JOIN PriceType R ON S.PRTypeID=R.PriceTypeID
                        SELECT * FROM Plu_SS_SysCfg b ;
                        SELECT * FROM dbo.Plu_SS_SysInfo WHERE InfoName = 'PluInUrl'; ";
        }
    }
}
