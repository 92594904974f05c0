/*
 * Registered with StructureMap under the plugin name CaiMao, and replaces SysSetDAL's query text
 * with one built on this schema's type tables.
 */
using StructureMap;

namespace SellaTix.DAL.SysSet
{
    /// <summary>
    /// CS后台数据访问层
    /// </summary>
    [PluggableAttribute("CaiMao")]
    public class CaimaoSysSetDAL : SysSetDAL
    {
        /// <summary>
        /// Returns three result sets in order: Plu_SS_BillCreateCfg rows with names joined in, then
        /// all Plu_SS_SysCfg rows, then the PluInUrl row. LEFT JOINs keep rows whose linked type is
        /// missing or filtered out, with null names. PRDisName is a fixed label for PRTypeID
        /// '0000', otherwise ShowName, or FieldName when ShowName is empty.
        /// </summary>
        protected override string GetQuerySql()
        {
            return @"SELECT A.EShopID,A.EShopName,A.EShopType,B.typeId AS BTypeID, C.typeid AS GoodsID, D.typeId AS FinanceID,A.PRTypeID,F.Typeid AS ItemID,B.fullname AS BTypeName,C.FullName AS GoodsName,D.fullname AS FinanceName,CASE WHEN A.PRTypeID='0000' THEN '网店商品单价' ELSE  (CASE E.[ShowName] WHEN '' THEN E.[FieldName] ELSE E.[ShowName] END) END PRDisName,F.FullName AS MTypeName  FROM Plu_SS_BillCreateCfg A
                           LEFT JOIN dbo.Btype B ON A.BTypeID=B.typeId AND B.sonnum=0
                           LEFT JOIN ptype C ON A.GoodsID=C.typeid AND C.sonnum =0 and C.typeid<>'00000' AND C.deleted=0
                           LEFT JOIN atypecw D ON A.FinanceID=D.typeId AND D.[Leveal] > 1 AND D.Deleted = 0 AND D.sonnum=0
                           LEFT JOIN T_JXC_PtypePriceColumn E ON A.PRTypeID=E.DataField AND E.Visible=1
                           LEFT JOIN Mtype F ON A.ItemID = F.Typeid AND F.sonnum = 0 and F.deleted = 0;
                           SELECT * FROM Plu_SS_SysCfg b ;
                           SELECT * FROM dbo.Plu_SS_SysInfo WHERE InfoName='PluInUrl' ;";
        }
    }
}
