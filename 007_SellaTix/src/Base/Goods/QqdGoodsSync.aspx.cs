/*
 * Extends GoodsSync with two visibility flags and its own Download method. Initialize first runs
 * the full GoodsSync setup and then computes ShowGoodsSync and ShowGoodsDown from CombineQqd, the
 * user's rights and the product.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.SysSet;
using SellaTix.Interface;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.PageBase;
using SellaTix.Model;
using SellaTix.Utils;
using System.Web;
using System.Web.UI;
using SellaTix.Model.Base.Goods;
namespace SellaTix.Base.Goods
{
    public partial class QqdGoodsSync : GoodsSync
    {
        private Interface.IGoodsDownloadBLL downGoodsBll = (Interface.IGoodsDownloadBLL)BusinessManager.CreateInstall<GoodsDownloadModel>(BusinessType.GoodsDownload);

        public override void Initialize()
        {
            base.Initialize();
            // True only when CombineQqd is 1 and LimitBLL grants the Sync_Goods right.
            Context["ShowGoodsSync"] = SysConfig.ConfigData.CombineQqd == 1 && LimitBLL.GetLimit(JurID.Sync_Goods);
            // Download also needs the Sync_Download right and is hidden for the five ERPProduct
            // values listed, for example QianFang.
            Context["ShowGoodsDown"] = SysConfig.ConfigData.CombineQqd == 1
                                    && LimitBLL.GetLimit(JurID.Sync_Download) 
                                    && (DefaultSetting.Product != ERPProduct.ValviLixS && DefaultSetting.Product != ERPProduct.ValviLixNet 
                                            && DefaultSetting.Product != ERPProduct.CaiMao && DefaultSetting.Product != ERPProduct.CaiMaoNet)
                                    && DefaultSetting.Product != ERPProduct.QianFang;
        }

        [WebMethod]
        public ResultData Download(int isOk)
        {
            // Uses this class's own IGoodsDownloadBLL field.
            return downGoodsBll.Download(isOk);
        }
    }
}
