/*
 * Selection dialog for logistics entries. Initialize sets a fixed 500 by 350 size, loads grid data
 * through the TCLogistSelect business object filtered by the SearchStr page parameter, and reads
 * whether a cancel button shows. UpdateLogist runs LogistSelectBLL.UpdateLogistInfo on demand.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.Base.BType;
using SellaTix.Interface;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.PageBase;
using SellaTix.Model.Base.BType;

namespace SellaTix.Base.BType
{
    public partial class LogistSelect : PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["DefaultWidth"] = 500;
            Context["DefaultHeight"] = 350;
            Context["GridData"] = BusinessManager.CreateInstall<Model.Base.BType.LogistSelectModel>(BusinessType.TCLogistSelect).PageDataSource(GetQueryModel());
            // ShowCancel is false when the caller leaves it out.
            Context["ShowCancel"] = pageParams.GetValue<bool>("ShowCancel", false);
        }

        /// <summary>
        /// 获取查询条件
        /// </summary>
        /// <returns></returns>
        private LogistSelectModel GetQueryModel()
        {
            LogistSelectModel model = new LogistSelectModel();
            // A missing SearchStr becomes an empty string.
            model.SearchStr = pageParams.GetValue<string>("SearchStr", string.Empty);
            return model;
        }

        [WebMethod]
        public ResultData UpdateLogist()
        {
            return new LogistSelectBLL().UpdateLogistInfo();
        }
    }
}
