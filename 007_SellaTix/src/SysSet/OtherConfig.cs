/*
 * Loads and saves a second group of system settings. Initialize reads the stored settings once
 * into temp and copies them into a SysSetGridModel for DataSource. From the same temp it also
 * builds a two-row logistic return table, and it adds product flags, a WMS buyer remark option
 * string and the custom order fields. Save passes the model to SysSetBLL.SaveOther and, when that
 * succeeds, clears SysConfig's config data and calls ServiceManager.DealTimer, as EShopConfig does
 * after its own save.
 */
using System;
using SellaTix.BLL;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using Carpa.Web.Ajax;
using System.Data;
using System.Linq;
using Carpa.Web.Script;
using SellaTix.BLL.SysSet;
using SellaTix.Interface;
using SellaTix.AutoService.Manager;

namespace SellaTix.SysSet
{
    public class OtherConfig : Page
    {
        private ISysSetBLL<SysSetGridModel> bll = SellaTix.BLL.SysSetManager.CreateInstall<SysSetGridModel>(BusinessType.SysSet);

        public override void Initialize()
        {
            base.Initialize();
            Context["DefaultWidth"] = Context.GetClientWidth(750);
            Context["DefaultHeight"] = Context.GetClientHeight(480);
            SysSetGridModel result = new SysSetGridModel();
            IHashObject temp = (new SysSetBLL()).QueryListData();
            ConvertUtils.ConvertProperties<SysSetGridModel>(temp, result);
            var info = (new LoginHelper()).GetProcudtInfo();
            // BindQQD needs a non-empty company AppKey and a ProductType other than 2 in the
            // product info, where a missing ProductType counts as 0.
            Context["BindQQD"] = !string.IsNullOrEmpty(LoginHelper.GetCompanyInfo(false).AppKey) && info.GetValue("ProductType", 0) != 2;
            Context["IsCaimao"] = Utils.DefaultSetting.Product == ERPProduct.CaiMao || Utils.DefaultSetting.Product == ERPProduct.WaiMao;
            Context["IsLorveVia"] = Utils.DefaultSetting.Product == ERPProduct.ScanPrint || Utils.DefaultSetting.Product == ERPProduct.SaleEcommerce;
            var IEWMSBuyerRemarks=EnumDescription.GetAllFields(typeof(WMSBuyerRemark));
            if (Utils.DefaultSetting.Product == ERPProduct.CaiMao || Utils.DefaultSetting.Product == ERPProduct.WaiMao)
            {
                // CaiMao and WaiMao hide the buyer remark option with value 1; the remaining
                // options are joined as "value=caption" pairs.
                IEWMSBuyerRemarks = IEWMSBuyerRemarks.Where(x => x.EnumValue != 1).ToArray();
            }
            Context["WMSRemark"] = string.Join(",", IEWMSBuyerRemarks.Select(a => string.Format("{0}={1}", a.EnumValue, a.EnumCaption)));
            Context["DataSource"] = result;
            Context["SFList"] = GetData(temp);            
            Context["SaleOrderCustomFiledItems"] = (new SysSetBLL()).GetCustomOrderFields();
        }

        /// <summary>
        /// Returns one row per return source: Type 0 takes Company and LogisticCode from the
        /// LogisticReturn_SaleOrder setting, and Type 1 takes them from LogisticReturn_SaleBill;
        /// the null-conditional reads avoid dereferencing a null setting.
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

        [WebMethod()]
        public ResultData Save(SysSetGridModel model)
        {
            ResultData data = new ResultData();
            try
            {
                // Saves through a fresh SysSetBLL's SaveOther; the follow-up cache clear and timer
                // call run only on success.
                data = new SysSetBLL().SaveOther(model);
                if(data.IsSuccess)
                {
                    SysConfig.ClearConfigData();
                    ServiceManager.DealTimer();
                }
                return data;
            }
            catch (Exception ex)
            {
                data = new ResultData { CustomData = ex.Message };
                throw ex;
            }
        }
    }
}
