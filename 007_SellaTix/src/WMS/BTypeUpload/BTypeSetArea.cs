/*
 * Drives an address-maintenance page shared by customers, branch organisations and warehouses. The
 * Type parameter (0, 1 or any other value) picks the captions, the title and whether the tree is
 * shown. The ButtonType parameter picks which analysis button appears, and the first grid page is
 * loaded with the same Type and search text. SaveAreaInfo and AnalysisCustomInfo each create a
 * fresh BTypeSetAreaBLL and pass the client's data and type key straight to it.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.Model.Enumeration;
using SellaTix.Model.TCBase;
using SellaTix.Model.WMS.BTypeUpload;
using SellaTix.Utils;
using System;
using System.Collections.Generic;
using SellaTix.PageBase;
using SellaTix.BLL.Wms.BTypeUpload;
using SellaTix.Model.Model;

namespace SellaTix.WMS.BTypeUpload
{
    public class BTypeSetArea : PageBase.PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            HanderIni();
            // Only Type 0 shows the tree, so its grid is 310 pixels narrower: if the client width
            // is 1000, Type 0 gets 1000+19-320=699 and the other types get 1009.
            Context["DefaultWidth"] = pageParams.GetValue<int>("Type", 0) == 0 ? Context.GetClientWidth(1000) + 19 - 320 : Context.GetClientWidth(1000) + 19 - 10;
            Context["GridHeight"] = Context.GetClientHeight(1000) - 60;
            string buttonType = string.Empty;
            string buttonCaption = string.Empty;
            // Any ButtonType other than CustomInfo or OrgInfo, including a missing one, falls
            // through to the warehouse button.
            if (pageParams.GetValue<string>("ButtonType", string.Empty) == "CustomInfo")
            {
                buttonType = "Custom";
                buttonCaption = "取客户信息解析";
            }
            else if (pageParams.GetValue<string>("ButtonType", string.Empty) == "OrgInfo")
            {
                buttonType = "Org";
                buttonCaption = "取机构信息解析";
            }
            else
            {
                buttonType = "Whs";
                buttonCaption = "取仓库信息解析";
            }
            Context["ButtonType"] = buttonType;
            // The button is hidden only when it is the warehouse button and the product is
            // ValviLixNet, ValviLixS or CaiMao; every other combination shows it.
            Context["AnalysisButtonVisible"] = (buttonType == "Whs" && (DefaultSetting.Product == ERPProduct.ValviLixNet || DefaultSetting.Product == ERPProduct.ValviLixS || DefaultSetting.Product == ERPProduct.CaiMao)) ? false : true;
            Context["AnalysisButtonText"] = buttonCaption;
            Context["DataTableTree"] = BusinessManager.CreateTCInstall(BusinessType.BTypeSetArea).GetTreeData();
            // The first grid page is loaded during Initialize from the same Type parameter that
            // set the captions, so the rows match the labels shown.
            Context["GridData"] = BusinessManager.CreateInstall<BTypeQueryModel>(BusinessType.BTypeSetArea).PageDataSource(GetQueryModel());
        }

        /// <summary>
        /// 处理页面一些显示信息
        /// </summary>
        private void HanderIni()
        {
            // Type 0 means customers, 1 means organisations, and any other value means warehouses.
            int type = pageParams.GetValue<int>("Type", 0);
            Context["Type"] = type;
            if (type == 0)
            {
                Context["BTypeCodeCaption"] = "客户编号";
                Context["BTypeNameCaption"] = "客户名称";
                Context["Title"] = "客户信息维护";
                Context["SearchLable"] = "客户名称/编号";
                Context["VisibleTree"] = true;
            }
            else if (type == 1)
            {
                Context["BTypeCodeCaption"] = "机构编号";
                Context["BTypeNameCaption"] = "机构名称";
                Context["Title"] = "机构信息维护";
                Context["SearchLable"] = "机构名称/编号";
                Context["VisibleTree"] = false;
            }
            else
            {
                Context["BTypeCodeCaption"] = "仓库编号";
                Context["BTypeNameCaption"] = "仓库名称";
                Context["Title"] = "仓库信息维护";
                Context["SearchLable"] = "仓库名称/编号";
                Context["VisibleTree"] = false;
            }
        }

        /// <summary>
        /// 获取查询列表的参数信息
        /// </summary>
        private BTypeQueryModel GetQueryModel()
        {
            BTypeQueryModel queryInfo = new BTypeQueryModel();
            ((TCBaseQueryModel)queryInfo).SearchStr = pageParams.GetValue<string>("SearchStr", string.Empty);
            // BtypeType and Type both carry the page's Type parameter, which defaults to 0
            // (customers) when absent.
            queryInfo.BtypeType = pageParams.GetValue<int>("Type", 0);
            queryInfo.Type = pageParams.GetValue<int>("Type", 0);
            queryInfo.ParID = pageParams.GetValue<string>("ParID", "");
            return queryInfo;
        }

        /// <summary>
        /// 保存地区信息
        /// </summary>
        /// <param name="areaInfo">送货地址信息表</param>
        /// <param name="type">保存类别 Custom:客户 Org:机构 Whs:仓库</param>
        [WebMethod]
        public void SaveAreaInfo(BTypeAreaModel areaInfo, string type)
        {
            BTypeSetAreaBLL bll = new BTypeSetAreaBLL();
            bll.SaveAreaInfo(areaInfo, type);
        }

        /// <summary>解析客户信息或机构信息</summary>
        [WebMethod]
        public ResultData AnalysisCustomInfo(List<string> btypeIDList, string type)
        {
            // The type key is forwarded unchanged, and the result is returned as the business
            // layer builds it.
            BTypeSetAreaBLL bll = new BTypeSetAreaBLL();
            return bll.AnalysisCustomInfo(btypeIDList, type);
        }
    }
}
