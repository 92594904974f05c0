/*
 * Backs the manual shipping-record entry page; Save passes the submitted model to FreePrintBLL
 * with a fixed description of the operation and returns its result unchanged.
 */
using Carpa.Web.Ajax;
using SellaTix.BLL.ExpressPrint;
using SellaTix.Model.ExpressPrint;
using SellaTix.PageBase;
using System.Web;

namespace SellaTix.ExpressPrint
{
    /// <summary>
    /// 手工创建快递信息
    /// </summary>
    public class FreePrintAdd : PageBase<Carpa.Web.Script.HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
        }
        [WebMethod]
        public Model.Model.ResultData Save(FreePrintModel model)
        {
            return new FreePrintBLL().Save(model, "手工创建打印信息");
        }
    }
}
