/*
 * Registers the FenXiao edition of SysSetDAL with StructureMap and also serves the account list
 * for ISysSetGetAccount.
 */
using SellaTix.Interface.SysSet;
using Carpa.Web.Script;
using StructureMap;
using System.Data;

namespace SellaTix.DAL.SysSet
{
    [Pluggable("FenXiao")]
    public class FenXiaoSysSetDAL : SysSetDAL, ISysSetGetAccount
    {
        /// <summary>
        /// 获取查询参数和单据生成配置信息
        /// </summary>
        protected override string GetQuerySql()
        {
            // Returns three result sets in one batch: bill-creation configs with names looked up
            // by left join (NULL when no match) and an empty PRDisName column, then all system
            // config rows, then the PluInUrl info row.
            return @"SELECT A.*,B.FullName AS BTypeName,C.FullName AS GoodsName,D.FullName AS FinanceName,'' AS PRDisName FROM Plu_SS_BillCreateCfg A
            LEFT JOIN btype B ON A.BTypeID = B.typeId
            LEFT JOIN ptype C ON A.GoodsID = C.typeId
            LEFT JOIN Ac_Items D ON A.FinanceID = D.nid
            SELECT * FROM Plu_SS_SysCfg
            SELECT * FROM dbo.Plu_SS_SysInfo WHERE InfoName='PluInUrl' ;";
        }

        /// <summary>
        /// 获取账户列表
        /// </summary>
        public DataTable GetAccountList()
        {
            // Reads Ac_Items rows with TypeName 'B' and SonNum 0, ordered by UserCode.
            string sql = @"SELECT * FROM dbo.Ac_Items WHERE TypeName = 'B' AND SonNum = 0 ORDER BY UserCode";
            return Db.ExecuteSQL(sql);
        }
    }
}
