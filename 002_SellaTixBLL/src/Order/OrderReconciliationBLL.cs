/*
 * Serves the order reconciliation list. QueryListData sets the IsOrder flag from the configured
 * sale bill type, then picks one of three DAL list queries by product. GetEShopList returns the
 * shop list from the DAL.
 */
using System.Data;
using SellaTix.DAL;
using SellaTix.Model.Entity;
using SellaTix.Model.Entity.Order;
using Carpa.Web.Script;
using SellaTix.BLL.Report;
using SellaTix.DAL.Order;
using StructureMap;
using SellaTix.Utils;
using SellaTix.Model.Model;
using SellaTix.BLL.SysSet;
using SellaTix.Model.Enumeration;
using SellaTix.Model.SysSet;


namespace SellaTix.BLL.Order
{
    /// <summary>
    /// 类名：订单中心
    /// 描述：依据 0-订单统计 1-销售单统计，0-工号，1-客户号，条件查询 返回数据 根据条件：业务类型:0、销售单  1、零售单
    /// </summary>
    [PluggableAttribute("OrderReconciliation")]
    [AutoCreateDAL]
    public class OrderReconciliationBLL : SpReportBLLParent<OrderReconciliationDAL,
        OrderReconciliationModel>
    {
        /// <summary>
        /// 根据查询条件查询相关数据
        /// </summary>
        /// <param name="param">查询参数数据，子类根据需要进行继承实现</param>
        /// <param name="result">设置result.Data返回Json的数据</param>
        public override void QueryListData(OrderReconciliationModel param, ResultData result)
        {
            // IsOrder is true only when the configured SaleBillType equals SaleBillType.SellOrder;
            // it is set before dispatch so whichever DAL query runs sees it.
            param.IsOrder = SysConfig.ConfigData.SaleBillType == (int)SaleBillType.SellOrder;
            if (DefaultSetting.Product == ERPProduct.HHOnline || DefaultSetting.Product == ERPProduct.EShopII)
            {
                result.Data = DAL.GetEShopOrderManageList(param);
            }
            else if (DefaultSetting.Product == ERPProduct.Gnl || DefaultSetting.Product == ERPProduct.Carina || DefaultSetting.Product == ERPProduct.RetailNew
                || DefaultSetting.Product == ERPProduct.JsgGnl)
            {
                result.Data = DAL.GetFZSEShopOrderManageList(param);
            }
            else
            {
                // Every product not named above, EShop included, falls through to the FX query.
                result.Data = DAL.GetFXEShopOrderManageList(param);
            }
        }

        /// <summary>
        /// 获取门店列表
        /// </summary>
        /// <returns>门店列表</returns>
        public DataTable GetEShopList()
        {
            var dt = new DataTable();
            // The query runs inside CreateDbHelper, and the lambda assigns the outer dt that is
            // returned.
            CreateDbHelper(db =>
            {
                dt = DAL.GetEShopList();
            });
            return dt;
        }
    }
}
