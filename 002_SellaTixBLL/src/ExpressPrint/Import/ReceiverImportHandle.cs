/*
 * Imports receiver address-book rows: each Excel row supplies a receiver name, phone numbers and a
 * one-cell address. The address is analyzed into an area, address text and post code, and
 * ReceiverInfoBLL.Save stores the result. A failed row does not stop the loop, and the returned
 * ResultData reports failure when any row's save failed.
 */
using Carpa.Web.Script;
using SellaTix.Model.ExpressPrint;
using SellaTix.Model.Model;
using StructureMap;
using System.Collections.Generic;

namespace SellaTix.BLL.ExpressPrint.Import
{
    [PluggableAttribute("ReceiverImport")]
    public class ReceiverImportHandle : ImportExcelHandle
    {
        protected override Dictionary<string, string> GetPropertiesMap()
        {
            Dictionary<string, string> propertiesMap = new Dictionary<string, string>()
            {
                ["Receiver"] = "收货人",
                ["Tel"] = "电话",
                ["MTel"] = "手机",
                ["AnalyzeAddr"] = "地址"
            };
            return propertiesMap;
        }

        protected override ResultData Save(IHashObjectList list)
        {
            ResultData result = new ResultData { IsSuccess = true };
            foreach (var item in list)
            {
                var receiver = new ReceiverInfoModel
                {
                    Receiver = item.GetValue<string>("Receiver", string.Empty),
                    Tel = item.GetValue<string>("Tel", string.Empty),
                    MTel = item.GetValue<string>("MTel", string.Empty)
                };
                // A missing 地址 column or a null cell is read as an empty address.
                string addrStr = item.GetValue<string>("AnalyzeAddr", string.Empty);
                CustomNode[] nodes = null;
                // The whole cell goes to the analyzer with both flags false. When no
                // ReceiverAnalyzeModel comes back, the receiver is saved without address, area or
                // post code taken from it.
                ResultData rd = new ReceiverAnalyzeBLL().AnalyzeReceiver(addrStr, out nodes, false, false, true);
                ReceiverAnalyzeModel model = rd.Data as ReceiverAnalyzeModel;
                if (model != null)
                {
                    receiver.Address = model.Address;
                    receiver.AreaID = (int)model.AreaID;
                    receiver.PostCode = model.PostCode;
                }
                ResultData re = new ReceiverInfoBLL().Save(receiver);
                if (!re.IsSuccess)
                {
                    // Each failed save overwrites CustomData, so after the loop it holds only the
                    // message of the last failing row, such as a duplicate receiver's "已存在" text.
                    result.IsSuccess = false;
                    result.CustomData = re.CustomData;
                }
            }
            return result;
        }
    }
}
