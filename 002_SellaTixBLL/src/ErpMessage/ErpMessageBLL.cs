/*
 * Receives ERP change notifications as JSON arrays and routes them to the matching sync class for
 * goods, stock, warehouses, stores, serial numbers, business units, accounts, employees, operators
 * and bills. Each public method deserializes its payload with Newtonsoft.Json, usually reduces it
 * to a list of ERP IDs or mapped records, and calls one sync method on a newly created sync
 * object. Where the type argument is read, 0 and 1 lead to add-or-update and 2 leads to delete;
 * StockMessage, SerialNumMessage and UpdateStockByBillMessage never read it, and BillMessage
 * passes it on unchanged. Results come back either as a ResultData turned into a PublicResponse
 * (Code 0 on success, -1 on failure) or as a PublicResponse taken from the result's CustomData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SellaTix.BLL.Base.Account;
using SellaTix.BLL.Base.BType;
using SellaTix.BLL.Base.Emp;
using SellaTix.BLL.Base.Goods;
using SellaTix.BLL.Base.Operator;
using SellaTix.BLL.Base.Whs;
using SellaTix.BLL.Stocks;
using SellaTix.DAL;
using SellaTix.Model;
using SellaTix.Model.Model;
using SellaTix.Model.Entity.SerialNumber;
using SellaTix.Model.ERPMessage;
using SellaTix.Model.ERPMessage.Base;
using SellaTix.Model.ERPMessage.Order;
using SellaTix.Model.ERPMessage.Serial;
using SellaTix.Model.ERPMessage.Stocks;
using SellaTix.Model.Response.Emp;
using SellaTix.Model.Response.Goods;
using SellaTix.Model.Response.Operator;
using SellaTix.Utils;
using Newtonsoft.Json;
using SellaTix.BLL.Order;

namespace SellaTix.BLL.ErpMessage
{
    /// <summary>
    /// Holds no fields, so calls do not depend on each other or on call order; each method creates
    /// its own sync objects.
    /// </summary>
    public class ErpMessageBLL
    {
        /// <summary>
        /// 商品信息
        /// </summary>
        /// <param name="jsonParam"></param>
        /// <param name="type">0更新 1智能 2删除</param>
        /// <returns></returns>
        public PublicResponse GoodsMessage(string jsonParam, int type)
        {
            var items = JsonConvert.DeserializeObject<IEnumerable<BaseMessage>>(jsonParam);

            // Collects distinct, non-blank IDs, keeping first-seen order; for example IDs "A",
            // "A", " ", "B" become ["A", "B"].
            var ids = new List<string>();
            foreach (var item in items)
            {
                if (!string.IsNullOrWhiteSpace(item.ID))
                {
                    var id = item.ID;
                    if (ids != null && ids.Any(a => a == id) == false)
                    {
                        ids.Add(id);
                    }
                }
            }

            ResultData result = new ResultData();

            //1智能更新 2强行更新
            switch (type)
            {
                // Types 0 and 1 take the same path: both run DoSync on the de-duplicated IDs with
                // the same fixed arguments.
                case 0:
                case 1:
                    result = new GoodsSyncBLL().DoSync(ids, true, 1);
                    break;
                // Type 2 sends the same ID list to DoDeleteSync instead.
                case 2:
                    //等同于删除（强行更新）操作
                    result = new GoodsSyncBLL().DoDeleteSync(ids, true);
                    break;
                // Any other type skips syncing, so the reply is built from the freshly constructed
                // ResultData and reflects its default state.
                default:
                    break;
            }

            // ErrorItems uses an as-cast, so it is null whenever Data is not a
            // List<GoodsInfoResponse>; Message is null when CustomData is null.
            PublicResponse reply = new PublicResponse()
            {
                Code = result.IsSuccess ? 0 : -1,
                Message = result.CustomData?.ToString(),
                ErrorItems = result.Data as List<GoodsInfoResponse>
            };

            return reply;
        }

        /// <summary>
        /// 库存信息
        /// </summary>
        /// <param name="jsonParam"></param>
        /// <param name="type">0更新 1智能 2删除</param>
        /// <returns></returns>
        public PublicResponse StockMessage(string jsonParam, int type)
        {
            // The full message list goes straight to the stock sync without ID extraction,
            // de-duplication or a type check.
            var items = JsonConvert.DeserializeObject<IEnumerable<StockMessage>>(jsonParam);
            return new StockSyncBLL().ErpGoodsStockMessage(items);
        }

        /// <summary>
        /// 仓库信息
        /// </summary>
        /// <param name="jsonParam"></param>
        /// <param name="type">0更新 1智能 2删除</param>
        /// <returns></returns>
        public PublicResponse WhsMessage(string jsonParam, int type)
        {

            var items = JsonConvert.DeserializeObject<IEnumerable<BaseMessage>>(jsonParam);


            var reply = new PublicResponse();
            var whsType = string.Empty;

            #region 获取单据商户ID
            if (DefaultSetting.Product == Model.Enumeration.ERPProduct.kingDee || DefaultSetting.Product == Model.Enumeration.ERPProduct.GuanJiaChengManYang || DefaultSetting.Product == Model.Enumeration.ERPProduct.USOF)
            {
                //金蝶标识
                whsType = "rec";
            }
            #endregion

            // IDs are copied as they arrive, so duplicates and blank IDs are passed on, unlike in
            // GoodsMessage.
            var whsIdList = new List<string>();
            foreach (var item in items)
            {
                whsIdList.Add(item.ID);
            }

            // With no items, no sync runs and the caller gets the empty PublicResponse created
            // above.
            if (items != null && items.Count() > 0)
            {
                //1智能更新 2强行更新
                switch (type)
                {
                    case 0:
                    case 1:
                        {
                            // The add-or-update result carries its reply in CustomData; the
                            // explicit cast throws InvalidCastException if CustomData holds
                            // another type, and gives a null reply if it is null.
                            var result = new WhsSyncBLL().WhsAddOrUpdateSync(whsIdList, "atuo");
                            reply = (PublicResponse)result.CustomData;
                            break;
                        }
                    case 2:
                        {
                            // The delete result sets the code of the response: 0 on success, -1 on failure.
                            var result = new WhsSyncBLL().WhsDeleteSync(whsIdList, "atuo");
                            // Only Code is filled in here; Message and ErrorItems keep their
                            // default values.
                            reply.Code = result.IsSuccess ? 0 : -1;
                            break;
                        }

                    // An unrecognised type also returns the empty reply unchanged.
                    default:
                        break;
                }
            }
            return reply;
        }

        /// <summary>
        /// 单据序列号
        /// </summary>
        /// <param name="jsonParam"></param>
        /// <param name="type">0更新 1智能 2删除</param>
        /// <returns></returns>
        public PublicResponse SerialNumMessage(string jsonParam, int type)
        {

            // The raw JSON is logged before parsing, so a payload that fails to deserialize still
            // shows up in the log.
            LogUtils.InfoFormat("jsonParam:{0}", jsonParam);

            var items = JsonConvert.DeserializeObject<IEnumerable<SerialMessage>>(jsonParam);

            var reply = new PublicResponse();
            var whsType = string.Empty;

            #region 获取单据商户ID
            if (DefaultSetting.Product == Model.Enumeration.ERPProduct.kingDee || DefaultSetting.Product == Model.Enumeration.ERPProduct.GuanJiaChengManYang || DefaultSetting.Product == Model.Enumeration.ERPProduct.USOF)
            {
                //金蝶标识
                whsType = "rec";
            }
            #endregion

            var serialList = new List<SerialData>();
            foreach (var item in items)
            {
                // Each serial message becomes one SerialData; both GoodsErpID and SKUErpID come
                // from goodsID, and Remark is always empty.
                serialList.Add(new SerialData
                {
                    GoodsErpID = item.goodsID,
                    SKUErpID = item.goodsID,
                    GoodsName = item.goodsName,
                    WhsErpID = item.whsID,
                    WhsPtErpID = item.whsPtID,
                    Remark = string.Empty,
                    Serial = item.serial
                });
            }

            // The sync runs only when at least one item arrived; otherwise the empty reply is
            // returned.
            if (items != null && items.Count() > 0)
            {
                // Logs the mapped list, not the raw input, so the log shows exactly what is handed
                // to the sync.
                LogUtils.InfoFormat("ErpMessageBLL:{0}", StringHelper.SerializeJson(serialList));
                var result = new WhsSyncBLL().MessageSerialNumSync(serialList);
                // The reply comes from CustomData through an explicit cast, as in WhsMessage.
                reply = (PublicResponse)result.CustomData;

            }
            return reply;
        }

        /// <summary>
        /// [订单]发货确认
        /// </summary>
        /// <param name="jsonParam"></param>
        /// <param name="type"></param>
        public PublicResponse UpdateStockByBillMessage(string jsonParam, int type)
        {
            var items = JsonConvert.DeserializeObject<IEnumerable<StockByBillMessage>>(jsonParam);
            // As in StockMessage, type is not read and all items go to the stock sync as one
            // batch.
            return new StockSyncBLL().ErpGoodsStockByBillMessage(items);
        }

        /// <summary>
        /// 店铺同步.
        /// </summary>
        /// <param name="jsonParam">json 格式.</param>
        /// <param name="type">操作类型标识.</param>
        /// <returns></returns>
        public PublicResponse WhsPtMessage(string jsonParam, int type)
        {
            var items = JsonConvert.DeserializeObject<IEnumerable<BaseMessage>>(jsonParam);

            var reply = new PublicResponse();
            var whsType = string.Empty;

            #region 获取单据商户ID
            if (DefaultSetting.Product == Model.Enumeration.ERPProduct.GuanJiaChengManYang || DefaultSetting.Product == Model.Enumeration.ERPProduct.USOF)
            {
                whsType = "rec";
            }
            #endregion

            var whsPtIdList = new List<string>();
            foreach (var item in items)
            {
                whsPtIdList.Add(item.ID);
            }

            if (items != null && items.Count() > 0)
            {
                //1智能更新 2强行更新
                switch (type)
                {
                    case 0:
                    case 1:
                        {
                            // Both branches call the same WhsPtAutoSync; only the mode string
                            // differs ("addorupdate" here, "delete" below).
                            var result = new WhsSyncBLL().WhsPtAutoSync(whsPtIdList, "addorupdate");
                            reply = (PublicResponse)result.CustomData;
                            break;
                        }
                    case 2:
                        {
                            var result = new WhsSyncBLL().WhsPtAutoSync(whsPtIdList, "delete");
                            reply = (PublicResponse)result.CustomData;
                            break;
                        }
                    default:
                        break;
                }
            }
            return reply;
        }

        /// <summary>
        /// Returns null, not a PublicResponse, when the payload is empty or type is not 0, 1 or 2,
        /// so callers must handle a null reply.
        /// </summary>
        public PublicResponse BtypeMessage(string jsonParam, int type)
        {
            var items = JsonConvert.DeserializeObject<IEnumerable<BaseMessage>>(jsonParam);
            if (items != null && items.Count() > 0)
            {
                // IDs are taken in order with no blank filtering or de-duplication.
                var btypeIdList = items.Select(c => c.ID).ToList();
                if (type == 1 || type == 0)
                {
                    return new BTypeSyncBLL().BTypeAddOrUpdateMessageSync(btypeIdList);
                }
                else if (type == 2)
                {
                    return new BTypeSyncBLL().BTypeDeleteMessageSync(btypeIdList);
                }
            }
            return null;
        }

        /// <summary>
        /// Follows the same rules as BtypeMessage, including a null return for empty input or an
        /// unknown type.
        /// </summary>
        public PublicResponse AtypeMessage(string jsonParam, int type)
        {
            var items = JsonConvert.DeserializeObject<IEnumerable<BaseMessage>>(jsonParam);
            if (items != null && items.Count() > 0)
            {
                var accountIdList = items.Select(c => c.ID).ToList();
                if (type == 1 || type == 0)
                {
                    return new AccountSyncBLL().AccountAddOrUpdateMessageSync(accountIdList);
                }
                else if (type == 2)
                {
                    return new AccountSyncBLL().AccountDeleteMessageSync(accountIdList);
                }
            }
            return null;
        }

        /// <summary>
        /// Checks the input step by step: a blank payload gives -1, a JSON parse failure gives -1
        /// with the full exception text, an empty array counts as success (Code 0), and an unknown
        /// type gives -1 before any sync runs.
        /// </summary>
        public PublicResponse EmpMessage(string jsonParam, int type)
        {
            if (string.IsNullOrWhiteSpace(jsonParam))
            {
                return new PublicResponse()
                {
                    Code = -1,
                    Message = "请求参数不能为空"
                };
            }

            IEnumerable<BaseMessage> items;
            try
            {
                items = JsonConvert.DeserializeObject<IEnumerable<BaseMessage>>(jsonParam);
            }
            catch (Exception ex)
            {
                return new PublicResponse()
                {
                    Code = -1,
                    Message = "数据格式转换失败。原因：" + ex.ToString()
                };
            }
            if (items == null || items.Count() == 0)
            {
                return new PublicResponse()
                {
                    Code = 0,
                    Message = "职员同步成功"
                };
            }
            var response = new ResultData();
            if (type == 0 || type == 1)
            {
                // GetInstanceForMsgApi supplies the object whose Save and Delete take the list of
                // ERP IDs.
                response = new EmpSyncBLL().GetInstanceForMsgApi().Save(items.Select(x => x.ID).ToList());
            }
            else if (type == 2)
            {
                response = new EmpSyncBLL().GetInstanceForMsgApi().Delete(items.Select(x => x.ID).ToList());
            }
            else
            {
                return new PublicResponse
                {
                    Code = -1,
                    Message = "操作类型错误"
                };
            }

            var errList = new List<BaseResponse>();

            // When Data is set, it is expected to be a List<EmpError>; each error becomes a
            // BaseResponse that pairs the ERP ID with its message.
            if (response.Data != null)
            {
                foreach (var er in response.Data as List<EmpError>)
                {
                    errList.Add(new BaseResponse() { ID = er.ErpId, ErrMsg = er.Message });
                }
            }

            // ErrorItems is always a list here, empty when no errors came back, unlike in
            // GoodsMessage, where it can be null.
            return new PublicResponse()
            {
                Code = response.IsSuccess ? 0 : -1,
                ErrorItems = errList,
                Message = response.CustomData?.ToString()
            };
        }

        /// <summary>
        /// Has the same validation order and error mapping as EmpMessage; even the success text for
        /// an empty array is the same.
        /// </summary>
        public PublicResponse OperatorMessage(string jsonParam, int type)
        {
            if (string.IsNullOrWhiteSpace(jsonParam))
            {
                return new PublicResponse()
                {
                    Code = -1,
                    Message = "请求参数不能为空"
                };
            }

            IEnumerable<BaseMessage> items;
            try
            {
                items = JsonConvert.DeserializeObject<IEnumerable<BaseMessage>>(jsonParam);
            }
            catch (Exception ex)
            {
                return new PublicResponse()
                {
                    Code = -1,
                    Message = "数据格式转换失败。原因：" + ex.ToString()
                };
            }
            if (items == null || items.Count() == 0)
            {
                return new PublicResponse()
                {
                    Code = 0,
                    Message = "职员同步成功"
                };
            }
            var response = new ResultData();
            if (type == 0 || type == 1)
            {
                response = new OperatorSyncBLL().GetInstanceForMsgApi().Save(items.Select(x => x.ID).ToList());
            }
            else if (type == 2)
            {
                response = new OperatorSyncBLL().GetInstanceForMsgApi().Delete(items.Select(x => x.ID).ToList());
            }
            else
            {
                return new PublicResponse
                {
                    Code = -1,
                    Message = "操作类型错误"
                };
            }

            var errList = new List<BaseResponse>();

            if (response.Data != null)
            {
                // Operator errors are converted the same way, so errors from both kinds of sync
                // reach the caller in the same shape.
                foreach (var er in response.Data as List<OperatorError>)
                {
                    errList.Add(new BaseResponse() { ID = er.ErpId, ErrMsg = er.Message });
                }
            }

            return new PublicResponse()
            {
                Code = response.IsSuccess ? 0 : -1,
                ErrorItems = errList,
                Message = response.CustomData?.ToString()
            };
        }

        /// <summary>
        /// 单据修改消息处理
        /// </summary>
        /// <param name="jsonParam"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public PublicResponse BillMessage(string jsonParam, int type)
        {
            // The whole list, together with type, goes to HandelMessage; no empty-input check runs
            // here.
            List<OrderMessage> items = JsonConvert.DeserializeObject<List<OrderMessage>>(jsonParam);
            ResultData result = new CreateBillBLL().HandelMessage(items, type);

            PublicResponse reply = new PublicResponse();
            if (result.IsSuccess)
            {
                reply.Code = 0;
                reply.Message = "单据处理成功！";
            }
            else
            {
                reply.Code = -1;
                // On failure, CustomData is written into the message; string.Format turns a null
                // into an empty string.
                reply.Message = string.Format("单据处理处理失败：{0}！", result.CustomData);
            }

            return reply;
        }
    }
}
