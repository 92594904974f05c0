/*
 * Grid page for downloading goods. One IGoodsDownloadBLL from BusinessManager serves both web
 * methods. Initialize adds the product flag and the GoodsDownloadFindType dropdown, and when
 * CombineQqd is 1 it also sizes the grid from the client size.
 */
using System;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.Interface;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.PageBase;
using SellaTix.Model.Base.Goods;
using SellaTix.BLL.SysSet;
using System.Web.UI;
using SellaTix.Utils;
namespace SellaTix.Base.Goods
{
    public partial class GoodsDownload : GridPageParent<GoodsDownloadModel>
    {
        private Interface.IGoodsDownloadBLL bll = (Interface.IGoodsDownloadBLL)BusinessManager.CreateInstall<GoodsDownloadModel>(BusinessType.GoodsDownload);

        public override BusinessType GetBusinessType()
        {
            return BusinessType.GoodsDownload;
        }

        public override void Initialize()
        {
            base.Initialize();
            Context["IsFenXiao"] = DefaultSetting.Product == ERPProduct.FenXiao;
            Context["FindTypeItems"] = EnumDescription.GetDropdownList(typeof(GoodsDownloadFindType), false);

            if (SysConfig.ConfigData.CombineQqd == 1)
            {
                // Example: a client height of 900 gives 900 / 2 - 60 = 390 by integer division.
                Context["DefaultHeight"] = (Context.GetClientHeight(700) / 2) - 60;
                Context["DefaultWidth"] = Context.GetClientWidth(700) + 10;
            }
        }

        [WebMethod]
        public ResultData Download(int isOk)
        {
            return bll.Download(isOk);
        }

        [WebMethod]
        public ResultData ReplaceToGoods(string ptypeId,string parId)
        {
            // Both ids are required; a null or empty one throws before any BLL call.
            if (string.IsNullOrEmpty(ptypeId)||string.IsNullOrEmpty(parId))
            {
                throw new Exception("保存失败，原因：参数不合法！");
            }

            return bll.ReplaceToGoods(ptypeId, parId);
        }
    }
}
