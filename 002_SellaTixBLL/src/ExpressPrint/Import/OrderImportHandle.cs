/*
 * Imports order rows for printing: each Excel row becomes a FreePrintModel, and its sender name
 * and logistics company name are resolved to IDs. Its address is run through the receiver analyzer
 * to get an area and fill gaps, and the row is checked field by field before FreePrintBLL saves
 * it. A row that fails a check, fails to save or throws after its fields are read does not stop
 * the import. Instead, a line with its shop bill code, logistics bill code and a message goes into
 * an error list, and the loop moves on. The final ResultData carries either a count of saved rows
 * or, when any row failed, that error list.
 */
using Carpa.Web.Script;
using SellaTix.DAL;
using SellaTix.DAL.Base.BType;
using SellaTix.Model.Base.BType;
using SellaTix.Model.ExpressPrint;
using SellaTix.Model.Model;
using SellaTix.Utils;
using StructureMap;
using System;
using System.Collections.Generic;

namespace SellaTix.BLL.ExpressPrint.Import
{
    [PluggableAttribute("OrderImport")]
    public class OrderImportHandle : ImportExcelHandle
    {
        protected override Dictionary<string, string> GetPropertiesMap()
        {
            // Keys must match the names read back in Save; the values are the header texts looked
            // for in the title row.
            Dictionary<string, string> propertiesMap = new Dictionary<string, string>()
            {
                ["EShopBillCode"] = "网店单号",
                ["LogistBillCode"] = "物流单号",
                ["Remark"] = "备注",
                ["Remark2"] = "二次备注",
                ["Tel"] = "电话",
                ["Receiver"] = "收货人",
                ["MTel"] = "手机",
                ["Province"] = "省",
                ["City"] = "市",
                ["District"] = "区",
                ["Address"] = "收货地址",
                ["PostCode"] = "邮编",
                ["Sender"] = "寄件人",
                ["LogistBType"] = "物流公司"
            };
            return propertiesMap;
        }

        protected override ResultData Save(IHashObjectList list)
        {
            // rd collects the outcome, content collects the per-row errors (F0 shop bill code, F1
            // logistics bill code, F2 message), and rows counts the orders saved.
            ResultData rd = new ResultData { IsSuccess = true };
            HashObjectList content = new HashObjectList();
            int rows = 0;
            foreach (IHashObject item in list)
            {
                // Each field is read with string.Empty as its default, so the checks below test
                // for blank text rather than null.
                var order = new FreePrintModel()
                {
                    EShopBillCode = item.GetValue<string>("EShopBillCode", string.Empty),
                    LogistBillCode = item.GetValue<string>("LogistBillCode", string.Empty),
                    Remark = item.GetValue<string>("Remark", string.Empty),
                    Remark2 = item.GetValue<string>("Remark2", string.Empty),
                    Tel = item.GetValue<string>("Tel", string.Empty),
                    Receiver = item.GetValue<string>("Receiver", string.Empty),
                    MTel = item.GetValue<string>("MTel", string.Empty),
                    Province = item.GetValue<string>("Province", string.Empty),
                    City = item.GetValue<string>("City", string.Empty),
                    District = item.GetValue<string>("District", string.Empty),
                    Address = item.GetValue<string>("Address", string.Empty),
                    PostCode = item.GetValue<string>("PostCode", string.Empty),
                    CreateTime = DateTime.Now
                };
                var curSender = item.GetValue<string>("Sender", string.Empty);
                try
                {
                    var sender = new SenderInfoBLL().GetSender(curSender);
                    // A sender name with no match gives SenderID 0, which the checks below report
                    // as a missing sender instead of failing here.
                    order.SenderID = sender?.SenderID ?? 0;
                    string logistBType = item.GetValue<string>("LogistBType", string.Empty);
                    // The logistics company is optional: when the cell is blank, or the search
                    // finds no row, LogistBTypeID keeps whatever value the model started with.
                    if (!string.IsNullOrWhiteSpace(logistBType))
                    {
                        // A new DbHelper is opened for this lookup on every row that names a
                        // company.
                        this.CreateDbHelper(db =>
                        {
                            var logistBTypeDAL = new LogistSelectDAL(db);

                            var logistBTypeModel = new LogistSelectModel
                            {
                                SearchStr = logistBType
                            };
                           var logistBTypes= logistBTypeDAL.GetLogistList(logistBTypeModel, db);
                            // When the search text matches several companies, the LogistBTypeID of
                            // the first returned row is taken.
                            if (logistBTypes.Rows.Count>=1)
                            {
                                int logistBTypeID = Convert.ToInt32(logistBTypes.Rows[0]["LogistBTypeID"]);
                                order.LogistBTypeID = logistBTypeID;
                            }
                        });
                    }
                    //解析地址信息
                    CustomNode[] nodes = null;
                    // Province, city, district and address are joined with no separator and
                    // analyzed as one string; the two flags passed say whether Receiver and MTel
                    // are blank.
                    ResultData ad = new ReceiverAnalyzeBLL().AnalyzeReceiver(order.Province + order.City + order.District + order.Address, out nodes, string.IsNullOrWhiteSpace(order.Receiver), string.IsNullOrWhiteSpace(order.MTel), true);
                    var info = ad.Data as ReceiverAnalyzeModel;
                    if (info != null)
                    {
                        // The Excel address is kept only when Province, City and Address are all
                        // filled. If any of them is blank, the analyzer's address is used: for
                        // example, a blank Province with Address filled still takes info.Address.
                        order.Address = string.IsNullOrWhiteSpace(order.Province) || string.IsNullOrWhiteSpace(order.City) || string.IsNullOrWhiteSpace(order.Address) ? info.Address : order.Address;
                        order.AreaID = (int)info.AreaID;
                        // Whenever the analysis returns a model, AreaID and PostCode are taken
                        // from it, replacing the imported PostCode.
                        order.PostCode = info.PostCode;
                        if (string.IsNullOrWhiteSpace(order.Receiver))
                        {
                            order.Receiver = info.Receiver;
                        }
                        if (string.IsNullOrWhiteSpace(order.MTel))
                        {
                            order.MTel = info.Phone;
                        }
                        // The analyzer's nodes overwrite the imported names level by level: with
                        // two nodes, Province and City are replaced and District keeps the Excel
                        // value.
                        if (nodes != null && nodes.Length > 0)
                        {
                            order.Province = nodes[0]?._data?.TypeName ?? string.Empty;
                        }
                        if (nodes != null && nodes.Length > 1)
                        {
                            order.City = nodes[1]?._data?.TypeName ?? string.Empty;
                        }
                        if (nodes != null && nodes.Length > 2)
                        {
                            order.District = nodes[2]?._data?.TypeName ?? string.Empty;
                        }
                    }
                    // The checks run in a fixed order, and a row is reported only for the first
                    // one it fails.
                    if (order.AreaID == 0)
                    {
                        content.Add(new HashObject { ["F0"] = order.EShopBillCode, ["F1"] = order.LogistBillCode, ["F2"] = "地址信息错误" });
                        continue;
                    }
                    if (order.SenderID == 0)
                    {
                        content.Add(new HashObject { ["F0"] = order.EShopBillCode, ["F1"] = order.LogistBillCode, ["F2"] = $"寄件人[{curSender}]信息不存在" });
                        continue;
                    }
                    if (string.IsNullOrWhiteSpace(order.MTel))
                    {
                        content.Add(new HashObject { ["F0"] = order.EShopBillCode, ["F1"] = order.LogistBillCode, ["F2"] = "手机号不能为空" });
                        continue;
                    }
                    // Lengths are measured with ConvertUtils.GetStringLength against the limit
                    // stated in each message.
                    if (ConvertUtils.GetStringLength(order.MTel) > 20)
                    {
                        content.Add(new HashObject { ["F0"] = order.EShopBillCode, ["F1"] = order.LogistBillCode, ["F2"] = "手机号超过20字节" });
                        continue;
                    }
                    if (ConvertUtils.GetStringLength(order.Tel) > 20)
                    {
                        content.Add(new HashObject { ["F0"] = order.EShopBillCode, ["F1"] = order.LogistBillCode, ["F2"] = "电话号超过20字节" });
                        continue;
                    }
                    if (string.IsNullOrWhiteSpace(order.Receiver))
                    {
                        content.Add(new HashObject { ["F0"] = order.EShopBillCode, ["F1"] = order.LogistBillCode, ["F2"] = "收货人不能为空" });
                        continue;
                    }
                    if (ConvertUtils.GetStringLength(order.Receiver) > 100)
                    {
                        content.Add(new HashObject { ["F0"] = order.EShopBillCode, ["F1"] = order.LogistBillCode, ["F2"] = "手收货人超过100字节" });
                        continue;
                    }
                    if (string.IsNullOrWhiteSpace(order.Address))
                    {
                        content.Add(new HashObject { ["F0"] = order.EShopBillCode, ["F1"] = order.LogistBillCode, ["F2"] = "收货地址不能为空" });
                        continue;
                    }
                    if (ConvertUtils.GetStringLength(order.Address) > 300)
                    {
                        content.Add(new HashObject { ["F0"] = order.EShopBillCode, ["F1"] = order.LogistBillCode, ["F2"] = "收货地址超过300字节" });
                        continue;
                    }
                    if (ConvertUtils.GetStringLength(order.LogistBillCode) > 50)
                    {
                        content.Add(new HashObject { ["F0"] = order.EShopBillCode, ["F1"] = order.LogistBillCode, ["F2"] = "物流单号超过50字节" });
                        continue;
                    }
                    if (ConvertUtils.GetStringLength(order.EShopBillCode) > 50)
                    {
                        content.Add(new HashObject { ["F0"] = order.EShopBillCode, ["F1"] = order.LogistBillCode, ["F2"] = "网店单号超过50字节" });
                        continue;
                    }
                    // Only a row that passes every check reaches FreePrintBLL.Save; a failed save
                    // records its CustomData as the message.
                    var result = new FreePrintBLL().Save(order, "订单导入打印信息");
                    if (!result.IsSuccess)
                    {
                        content.Add(new HashObject { ["F0"] = order.EShopBillCode, ["F1"] = order.LogistBillCode, ["F2"] = result.CustomData?.ToString() });
                        rd.IsSuccess = false;
                        continue;
                    }
                    rows++;
                }
                catch (Exception ex)
                {
                    // An exception from the sender lookup, the company lookup, the analyzer or the
                    // save is recorded for this row only, and the loop continues with the next.
                    content.Add(new HashObject { ["F0"] = order.EShopBillCode, ["F1"] = order.LogistBillCode, ["F2"] = $"系统异常:" + ex.Message });
                }
            }
            // Worked case: 3 rows, 2 saved and 1 rejected for an empty phone give rows = 2 and
            // IsSuccess true here. The non-empty content then replaces the count message with the
            // error list, sets ErrorCode to -99 and sets IsSuccess to false. An empty list gives
            // the count message with IsSuccess false.
            rd.CustomData = $"导入{rows}条有效信息";
            rd.IsSuccess = rows > 0;
            if (content.Count > 0)
            {
                rd.CustomData = content;
                rd.ErrorCode = -99;
                rd.IsSuccess = false;
            }
            return rd;
        }
    }
}
