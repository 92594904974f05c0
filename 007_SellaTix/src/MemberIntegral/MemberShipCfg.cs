/*
 * Page for member service configuration. Initialize loads into Context the shop list, grid data
 * from the MemberShipCfg business type, the card types, and two display values that depend on the
 * product. The web methods list card levels for a shop, delete a config by ID, and save configs,
 * each through a new MemberShipCfgBLL. Save rejects a list that picks the same shop twice before
 * anything reaches the BLL.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.MemberIntegral;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.MemberIntegral;
using SellaTix.Model.Response.Customer;
using System.Data;
using SellaTix.Model;
using System.Collections.Generic;
using System.Linq;
using SellaTix.Utils;
using System;

namespace SellaTix.MemberIntegral
{
    /// <summary>
    /// 会员服务配置
    /// </summary>
    public class MemberShipCfg : Page
    {

        public override void Initialize()
        {
            base.Initialize();

            Context["DefaultWidth"] = Context.GetClientWidth(750);
            Context["DefaultHeight"] = Context.GetClientHeight(480);

            Context["EShopItems"] = new MemberShipCfgBLL().GetEShopList();
            // The grid data comes from the business instance for MemberShipCfg, queried with an
            // empty MemberShipCfgGridModel.
            Context["MainGridData"] = BusinessManager.CreateInstall<MemberShipCfgGridModel>(BusinessType.MemberShipCfg).PageDataSource(new MemberShipCfgGridModel());
            Context["VipCardTypeItems"] = new MemberShipCfgBLL().GetCardType();
            Context["ColumnName"] = GetShowName();
            Context["Product"] = DefaultSetting.Product.ToString();
            Context["ShowShop"] = GetShowShop();
        }
        /// <summary>
        /// 获取会员卡等级列表
        /// </summary>
        /// <param name="eshopId"></param>
        /// <returns></returns>
        [WebMethod()]
        public IList<ScrmCardResult> GetCardAlias(int eshopId)
        {
            // The card list is always requested for the KDTEshop shop type, whatever shop ID is
            // given.
            return new MemberShipCfgBLL().GetCardList(eshopId, EShopType.KDTEshop);
        }

        [WebMethod()]
        public void DeleteCfg(int cfgID)
        {
            // The config ID is passed straight to the BLL's Delete, and no result is returned.
            new MemberShipCfgBLL().Delete(cfgID);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [WebMethod()]
        public ResultData Save(MemberListModel model)
        {
            // A null config list skips the duplicate check and goes straight to Save.
            if (model.MemberShipCfgData != null)
            {
                // Grouping by EShopID gives fewer groups than items when a shop repeats. For
                // example, IDs 3, 5, 3 give 2 groups against 3 items, so the save throws.
                var repet = model.MemberShipCfgData.GroupBy(x => x.EShopID);
                if (repet.Count() != model.MemberShipCfgData.Select(x => x.EShopID).Count())
                {
                    throw new System.Exception("不能重复选择网店！");
                }
            }
            return new MemberShipCfgBLL().Save(model);
        }

        /// <summary>
        /// C3 and C3_N get the branch label, K3Cloud and C5 get the store-name label, and every
        /// other product gets the shop-name label.
        /// </summary>
        private string GetShowName()
        {
            string str = string.Empty;
            
            switch (DefaultSetting.Product)
            {
                case ERPProduct.C3:
                case ERPProduct.C3_N:
                    str = "分支机构";
                    break;
                case ERPProduct.K3Cloud:
                case ERPProduct.C5:
                    str = "门店名称";
                    break;
                default:
                    str = "商店名称";
                    break;
            }
            return str;
        }

        private bool GetShowShop()
        {
            
            // The default is true. Only K3Cloud sets it to false, and only C3_N makes the extra
            // HasA8 call to decide.
            var flag = true;//默认显示分支机构电商配置
            switch (DefaultSetting.Product)
            {
                    //K3Cloud版 隐藏分支电商配置
                case ERPProduct.K3Cloud:
                    flag = false;
                    break;
                    //C3新中间件 根据A8/普通 显示A8类型
                case ERPProduct.C3_N:
                    flag = new MemberShipCfgBLL().HasA8();
                    break;
                default:break;
            }
            return flag;
        }
    }
}
