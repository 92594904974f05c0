/*
 * Supplies the schema-specific settings query for SysSetDAL, registered with StructureMap under
 * the name "QianFang".
 */
using StructureMap;

namespace SellaTix.DAL.SysSet
{
    /// <summary>
    /// 谦方电脑单系统设置数据操作
    /// </summary>
    [Pluggable("QianFang")]
    public class QianFangSysSetDAL : SysSetDAL
    {
        /// <summary>
        /// Returns three result sets in order: bill-creation configs with their joined names, all
        /// Plu_SS_SysCfg rows, and the PluInUrl entry. PRTypeID matches DatabaseName without its
        /// first character, so 'XAbc' pairs with 'Abc'.
        /// </summary>
        protected override string GetQuerySql()
        {
            return @"SELECT A.*,B.FullName AS BTypeName,C.FullName AS GoodsName,D.FullName AS FinanceName,CASE WHEN A.PRTypeID='EShopPrice' THEN '网店商品单价' ELSE  E.DisplayCaption END AS PRDisName FROM Plu_SS_BillCreateCfg A
            LEFT JOIN BType B ON A.BTypeID = B.typeId
            LEFT JOIN ptype C ON A.GoodsID = C.typeId
            LEFT JOIN atype D ON A.FinanceID = D.TypeID
            LEFT JOIN conQfToXwCustom E ON A.PRTypeID=SUBSTRING(DatabaseName,2,Len(DatabaseName)-1) ;
            SELECT * FROM Plu_SS_SysCfg
            SELECT * FROM dbo.Plu_SS_SysInfo WHERE InfoName='PluInUrl' ;";
        }
    }
}
