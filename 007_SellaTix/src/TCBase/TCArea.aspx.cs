/*
 * Serves an area tree picker. Initialize stores a fixed 510 by 500 dialog size and the MulSelect,
 * ShowLvl and SelectSon parameters in the context, then BindTreeData loads the initial tree from
 * TCAreaBLL. Deeper levels are fetched afterwards through GetChildData. GetAreaName resolves a
 * single area ID to its display name.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL.TCBase;
using SellaTix.Model.TCBase;
using SellaTix.PageBase;
using System.Collections;
using System.Collections.Generic;

namespace SellaTix.TCBase
{
    public class TCArea : PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["DefaultWidth"] = 510;
            Context["DefaultHeight"] = 500;
            Context["MulSelect"] = pageParams.GetValue<bool>("MulSelect", false);
            Context["ShowLvl"] = pageParams.GetValue<int>("ShowLvl", 0);
            Context["SelectSon"] = pageParams.GetValue<bool>("SelectSon", false);
            BindTreeData();
        }

        /// <summary>
        /// 取得树节点数据
        /// </summary>
        /// <returns></returns>
        private void BindTreeData()
        {
            // The initial tree query is always built with ShowLvl 0 and MulSelect false, whatever
            // ShowLvl and MulSelect values were copied into the context above.
            TreeNodeQueryModel model = new TreeNodeQueryModel
            {
                ShowLvl = 0,
                MulSelect = false
            };
            // A preselected list is passed on only when multiple selection is requested and
            // SelectList is present; in single-select mode any SelectList parameter is ignored.
            if (pageParams.GetValue<bool>("MulSelect", false) && pageParams.GetValue<IList>("SelectList", null) != null)
            {
                model.SelectList = pageParams.GetValue<IList>("SelectList", null);
            }
            Context["DataTableTree"] = new TCAreaBLL().GetTreeData(model);
        }

        /// <summary>
        /// 分级取得树节点数据
        /// </summary>
        /// <param name="qmodel"></param>
        /// <returns></returns>
        [WebMethod]
        public IList<CustomNode> GetChildData(TreeNodeQueryModel qmodel)
        {
            // Each call creates its own TCAreaBLL and returns the child nodes described by the
            // client's query model.
            return new TCAreaBLL().QueryTypeChildData(qmodel);
        }

        /// <summary>
        /// 根据地区ID查找地区名称
        /// </summary>
        /// <param name="areaID"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetAreaName(int areaID)
        {
            return new TCAreaBLL().GetAreaName(areaID);
        }
    }
}
