/*
 * Prepares the print dialog for a logistics company. Initialize reads BTypeID, BTypeCode and flags
 * from the page parameters, loads that company's templates, and then picks the starting template,
 * printer and print-type options. GetCloudStackInfo forwards its parameter to
 * ExpressPrintManageBLL and returns its result.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.PageBase;
using SellaTix.Model.ExpressPrint;
using SellaTix.BLL.ExpressPrint;
using SellaTix.Model.Model;
using System;

namespace SellaTix.ExpressPrint
{
    /// <summary>
    /// 打印物流单
    /// </summary>
    public class PrintExpress : PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["ListPrintConfig"] = ExpressPrintManageBLL.ListPrintConfig;
            Context["ListLogNoRule"] = null;
            Context["BTypeID"] = pageParams.GetValue<int>("BTypeID", 0);
            // SendAddress is a fixed string, while CNAddr and ListLogNoRule start empty.
            Context["SendAddress"] = "四川省成都市高新区";
            Context["CNAddr"] = "";
            Context["IsXDWLD"] = pageParams.GetValue<bool>("IsXDWLD", false);
            Context["Caption"] = pageParams.GetValue<string>("Caption", "");
            Context["LogistBillStartCode"] = new ExpressPrintManageBLL()
                .LogistBillStartCode(pageParams.GetValue<string>("BTypeCode", ""));
            var btypecode = pageParams.GetValue<string>("BTypeCode", string.Empty);
            // Both checks are exact, case-sensitive matches on the company code.
            Context["IsJD"] = btypecode == "JDEX" ? true : false;
            Context["IsSF"] = btypecode == "SF" ? true : false;
            // Expects BTypeID and BTypeCode in the page parameters; the same list feeds both the
            // template choice and the printer choice below.
            var listTemplate = new ExpressPrintManageBLL().GetTemplateList(new LogisticsMouldModel()
            {
                BTypeID = Convert.ToInt32(pageParams["BTypeID"]),
                BTypeCode = pageParams["BTypeCode"].ToString()
            });
            Context["ListTemplate"] = listTemplate;
            var templateID = pageParams.GetValue<int>("TemplateID", 0);
            // DefaultTemplate is a list index: -1 for no templates, otherwise the position of the
            // requested or default template when it is enabled, else 0; with templates A, B
            // (default, enabled), C and no TemplateID, it is 1.
            if (templateID == 0)
            {
                Context["DefaultTemplate"] = listTemplate.Count == 0
                    ? -1
                    : listTemplate.Exists(c => c.IsDefault == 1 && c.IsEnable)
                        ? listTemplate.FindIndex(c => c.IsDefault == 1)
                        : 0;
            }
            else
            {
                Context["DefaultTemplate"] = listTemplate.Count == 0
                    ? -1
                    : listTemplate.Exists(c => c.TemplateID == templateID && c.IsEnable)
                        ? listTemplate.FindIndex(c => c.TemplateID == templateID)
                        : 0;
            }
            var sDefaultPrinter = pageParams.GetValue<string>("DefaultPrinter", string.Empty);
            // Every branch ends with the passed printer when at least one template exists and the
            // name is not blank, and with an empty string otherwise.
            if (listTemplate.Count != 0 && listTemplate.Exists(c => c.IsDefault == 1 && c.IsEnable))
            {
                if (string.IsNullOrWhiteSpace(sDefaultPrinter))
                {
                    Context["DefaultPrinter"] = "";
                }
                else
                {
                    Context["DefaultPrinter"] = sDefaultPrinter;
                }
            }
            else
            {
                if (listTemplate.Count > 0)
                {
                    if (string.IsNullOrWhiteSpace(sDefaultPrinter))
                    {
                        Context["DefaultPrinter"] = "";
                    }
                    else
                    {
                        Context["DefaultPrinter"] = sDefaultPrinter;
                    }
                }
                else
                {
                    Context["DefaultPrinter"] = "";
                }
            }
            string PrintType = "0=仅填写物流单号,1=填写物流单号并打印,2=仅打印";
            var isPackageCount = pageParams.GetValue<bool>("isPackageCount", false);
            var isGetData = pageParams.GetValue<bool>("isGetData", false);
            // For multi-package printing without isGetData, the print-only option 2 is dropped
            // from the list.
            if (isPackageCount && !isGetData)
            {
                PrintType = "0=仅填写物流单号,1=填写物流单号并打印";
            }

            if (isGetData)
                Context["PrintTypeVisible"] = false;
            else
                Context["PrintTypeVisible"] = true;

            // 切门单时不显示提示
            if (isGetData || !isPackageCount)
            {
                Context["PackageCount"] = false;
                Context["Text"] = "";
            }
            else
            {
                Context["PackageCount"] = true;
                Context["Text"] = "注意：本功能仅适用于不做订单拆分一单多包裹的情形，打印多个物流单有可能会导致重复发货，请谨慎使用！";
            }

            Context["ListPrintType"] = PrintType;
        }

        [WebMethod]
        public IHashObject GetCloudStackInfo(ExpressParam param)
        {
            return new ExpressPrintManageBLL().GetCloudStackInfo(param);
        }
    }
}
