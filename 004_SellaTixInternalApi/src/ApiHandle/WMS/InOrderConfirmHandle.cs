using StructureMap;
using SellaTix.Model.Api.WMS;
using System.Web;
using SellaTix.BLL.SysSet;
using SellaTix.Utils;
using SellaTix.Model;

namespace SellaTix.InternalApi.ApiHandle.WMS
{
    /// <summary>
    /// 入库单确认
    /// </summary>
    [Pluggable("WMS_InOrder_Confirm")]
    public class InOrderConfirmHandle : AbstractApiHandle<InOrderConfirmModel>
    {
      

    }
}
