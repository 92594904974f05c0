/*
 * Loads the print template list for the logistics company given by BTypeID and BTypeCode, and
 * passes it to the page together with the print config list and all page parameters.
 */
using System;
using Carpa.Web.Script;
using SellaTix.PageBase;
using SellaTix.BLL.ExpressPrint;
using Newtonsoft.Json;
using Carpa.Web.Ajax;
using SellaTix.Model.Model;

namespace SellaTix.ExpressPrint
{
    /// <summary>
    /// 单据打印
    /// </summary>
    public class PrintTemplate : PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            var listTemplate = new ExpressPrintManageBLL().GetTemplateList(new Model.ExpressPrint.LogisticsMouldModel()
                               {
                                    BTypeID = Convert.ToInt32(pageParams["BTypeID"]),
                                    BTypeCode = pageParams["BTypeCode"].ToString()
                               });

            Context["ListTemplate"] = listTemplate;
            // This is the index of the default template when one is marked default and enabled, 0
            // when none is, and -1 for an empty list.
            Context["DefaultTemplate"] = listTemplate.Count == 0
               ? -1
               : listTemplate.Exists(c => c.IsDefault == 1 && c.IsEnable)
                   ? listTemplate.FindIndex(c => c.IsDefault == 1)
                   : 0;
            Context["ListPrintConfig"] = ExpressPrintManageBLL.ListPrintConfig;
            Context["DataSource"] = pageParams;
        }
    }
}
