/*
 * Grid page for syncing BType records. GetBusinessType tells the GridPageParent base which
 * business data to page. Two web methods pass the client's selected id strings straight to one
 * shared BTypeSyncBLL, for add-or-update or for delete sync, and return its ResultData unchanged.
 */
using System.Collections.Generic;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.Base.BType;
using SellaTix.Interface;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.PageBase;
using SellaTix.Model.Base.BType;
using SellaTix.BLL.SysSet;
using SellaTix.Utils;
namespace SellaTix.Base.BType
{
    public partial class BTypeSync : GridPageParent<BTypeSyncModel>
    {
        /// <summary>
        /// Created once per page object and shared by both web methods.
        /// </summary>
        private BTypeSyncBLL btypeBll = new BTypeSyncBLL();

        public override BusinessType GetBusinessType()
        {
            return BusinessType.BTypeSync;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        [WebMethod]
        public ResultData BtypeAddOrUpdateSync(List<string> objList)
        {
            return btypeBll.BTypeAddOrUpdateSync(objList);
        }

        [WebMethod]
        public ResultData BTypeDeleteSync(List<string> objList)
        {
            return btypeBll.BTypeDeleteSync(objList);
        }
    }
}
