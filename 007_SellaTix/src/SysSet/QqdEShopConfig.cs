/*
 * Extends the EShopConfig page. Its Initialize first runs the base setup, then reads the stored
 * settings again and adds the BindQQD and IsCaimao flags, a WMS buyer remark option string, the
 * two-row logistic return table and the custom order fields, replacing the IsCaimao value set by
 * the base. Save is inherited unchanged from EShopConfig.
 */
using System;
using SellaTix.BLL;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using Carpa.Web.Ajax;
using System.Data;
using System.Linq;
using Carpa.Web.Script;
using SellaTix.BLL.SysSet;
using SellaTix.Interface;
using SellaTix.AutoService.Manager;
using SellaTix.Model.SysSet;

namespace SellaTix.SysSet
{
    public class QqdEShopConfig : EShopConfig
    {
        public override void Initialize()
        {
            base.Initialize();
            IHashObject temp = (new SysSetBLL()).QueryListData();
            var info = (new LoginHelper()).GetProcudtInfo();
            // Same rule as OtherConfig: a non-empty AppKey and a ProductType other than 2.
            Context["BindQQD"] = !string.IsNullOrEmpty(LoginHelper.GetCompanyInfo(false).AppKey) && info.GetValue("ProductType", 0) != 2;
            Context["IsCaimao"] = Utils.DefaultSetting.Product == ERPProduct.CaiMao || Utils.DefaultSetting.Product == ERPProduct.WaiMao;
            var IEWMSBuyerRemarks = EnumDescription.GetAllFields(typeof(WMSBuyerRemark));
            // Unlike OtherConfig, no product filter is applied here, so every WMSBuyerRemark value
            // is listed.
            Context["WMSRemark"] = string.Join(",", IEWMSBuyerRemarks.Select(a => string.Format("{0}={1}", a.EnumValue, a.EnumCaption)));
            Context["SFList"] = GetData(temp);
            Context["SaleOrderCustomFiledItems"] = (new SysSetBLL()).GetCustomOrderFields();
        }
        /// <summary>
        /// Builds the same two-row table as OtherConfig.GetData: Type 0 from
        /// LogisticReturn_SaleOrder and Type 1 from LogisticReturn_SaleBill.
        /// </summary>
        private DataTable GetData(IHashObject model)
        {
            DataTable result = new DataTable();
            result.Columns.Add("Type");
            result.Columns.Add("Company");
            result.Columns.Add("LogisticCode");
            int[] intArr = new int[] { 0, 1 };
            string[] strArr = new string[] { "LogisticReturn_SaleOrder", "LogisticReturn_SaleBill" };
            for (int i = 0; i < intArr.Length; ++i)
            {
                DataRow row = result.NewRow();
                row["Type"] = intArr[i];
                row["Company"] = model.GetValue<LogisticReturnType>(strArr[i])?.Company;
                row["LogisticCode"] = model.GetValue<LogisticReturnType>(strArr[i])?.LogisticCode;
                result.Rows.Add(row);
            }
            return result;
        }
    }
}
