/*
 * Grid page for downloaded members. Initialize loads the shop list and records the index of the
 * first shop whose type text matches EShopType.Youzan, or -1 when none does. The web methods
 * delete or save selected member entries through MemberDownLoadBLL. SaveMember first requires a
 * stored configuration for the shop. Depending on DefaultSetting.Product, it then checks that the
 * configured branch, its parent and the card type still exist and are usable, and throws on the
 * first failed check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SellaTix.PageBase;
using SellaTix.Utils;
using Carpa.Web.Script;
using Carpa.Web.Ajax;
using SellaTix.BLL;
using SellaTix.Model.MemberIntegral;
using SellaTix.BLL.MemberIntegral;
using System.Data;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.BLL.SysSet;
using SellaTix.Model.SysSet;
using SellaTix.Model.Entity.Customer;
using SellaTix.Model.Response.Customer;
using SellaTix.Model;
using SellaTix.Model.Model;

namespace SellaTix.MemberIntegral
{
    public class MemberDownLoad : GridPageParent<MemberDownLoadModel>
    {
        private MemberDownLoadBLL ebll = new MemberDownLoadBLL();
        private DataTable Eshop = null;

        public override void Initialize()
        {
            base.Initialize();
            Eshop = new MemberShipCfgBLL().GetEShopList();
            int YouZanIndex = -1;
            for (int i = 0; i < Eshop.Rows.Count; i++)
            {
                // Compares the row's EShopType text with the enum's display text, not its numeric
                // value, and the loop stops at the first match.
                if (Eshop.Rows[i]["EShopType"].ToString() == EnumDescription.GetFieldDisplay(EShopType.Youzan))
                {
                    YouZanIndex = i;
                    break;
                }
            }
            Context["EShopItems"] = Eshop;
            Context["YouZanIndex"] = YouZanIndex;
        }

        public override Model.Enumeration.BusinessType GetBusinessType()
        {
            return Model.Enumeration.BusinessType.MemberDownLoad;
        }

        #region 会员下载


        /// <summary>
        /// 会员列表，重复删除
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultData DeleteMember(List<string> param)
        {
            ResultData data = new ResultData();
            // A null or empty list returns a result whose CustomData carries the error text
            // instead of throwing.
            if (param == null || !param.Any())
            {
                data.CustomData = "删除失败，参数不存在！";
                return data;
            }
            MemberDownLoadBLL bll = new MemberDownLoadBLL();
            data = bll.DeleteMember(param);
            return data;
        }

        /// <summary>
        /// 保存会员列表
        /// </summary>
        /// <param name="eShopId"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultData SaveMember(int eShopId, List<string> param)
        {
            ResultData data = new ResultData();
            if (param == null || !param.Any())
            {
                data.CustomData = "保存失败，参数不存在！";
                return data;
            }  
            //获取配置信息
            var cfgBll = new MemberShipCfgBLL();
            MemberShipCfgModel config = cfgBll.GetConfig(eShopId);
            if (config == null)
                throw new Exception("保存失败,网店未配置，请先配置后再进行下载");

            //判断机构是否被拆分,如果拆分了那么就无法正常查询
            if (!cfgBll.CheckShop(config.BranchID))
            {
                // The same failed check gets different wording by product edition: branch
                // organization for Retail and Branch, store for PL and PJExt, shop otherwise.
                if (DefaultSetting.Product == ERPProduct.Retail || DefaultSetting.Product == ERPProduct.Branch)
                    throw new Exception("保存失败,网店配置中的分支机构已删除");
                else if (DefaultSetting.Product == ERPProduct.PL || DefaultSetting.Product == ERPProduct.PJExt)
                    throw new Exception("保存失败,网店配置中的门店已删除");
                else
                    throw new Exception("保存失败,网店配置中的商店已删除");
            }

            if (DefaultSetting.Product == ERPProduct.Branch)
            {
                // Only the Branch product also checks the configured branch's parent.
                if (!cfgBll.CheckShopParent(config?.BranchID))
                {
                    throw new Exception("保存失败,网店配置中的分支机构已分类");
                }
            }
          
            // This check applies to every product: the configured card type must still exist.
            if (!cfgBll.CheckCardType(config?.CardType))
            {
                throw new Exception("保存失败,网店配置中的会员卡类型已删除");
            }

            //只有分支机构才检测是否停用
            if (DefaultSetting.Product == ERPProduct.Branch)
            {
                if (!cfgBll.CheckCardTypeStop(config?.CardType))
                {
                    throw new Exception("保存失败,网店配置中的会员卡类型已停用");
                }
            }

            MemberDownLoadBLL bll = new MemberDownLoadBLL();

            // Passes the ids together with the validated config to the BLL and returns its
            // ResultData unchanged.
            data = bll.SaveMember(param, config);
            return data;
        }
        #endregion
    }
}
