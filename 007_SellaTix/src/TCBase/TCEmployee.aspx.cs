/*
 * Prepares the employee selection page. The title is built from a Title parameter, while SearchStr
 * and ShowMut go into the context. The grid is loaded from the BusinessType.TCEmployee business
 * object, filtered by the same search text.
 */
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.TCBase;
using SellaTix.Model.TCBase;
using SellaTix.PageBase;
using SellaTix.Model.Enumeration;

namespace SellaTix.TCBase
{
    public class TCEmployee : PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The caption is the Title parameter followed by 选择, so with no Title the page shows
            // 职员选择.
            Context["Title"] = pageParams.GetValue<string>("Title", "职员") + "选择";
            Context["SearchStr"] = pageParams.GetValue<string>("SearchStr", string.Empty);
            Context["ShowMut"] = pageParams.GetValue<bool>("ShowMut", false);
            Context["GridData"] = BusinessManager.CreateInstall<TCEmployeeModel>(BusinessType.TCEmployee).PageDataSource(GetQueryModel());
        }

        /// <summary>
        /// 取得查询Model
        /// </summary>
        /// <returns></returns>
        private TCEmployeeModel GetQueryModel()
        {
            return new TCEmployeeModel
            {
                SearchStr = pageParams.GetValue<string>("SearchStr", string.Empty)
            };
        }
    }
}
