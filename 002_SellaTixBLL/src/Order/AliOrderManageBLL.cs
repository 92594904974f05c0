/*
 * Bridges ERP orders and 1688 pre-orders. It reads order headers and details from the DAL and
 * builds PreOrder objects. It posts them to the remote "ali.preorder.create" method, then queries
 * "ali.preorder.get" and writes the returned order IDs and statuses back through the DAL. Each
 * data-access method branches on DefaultSetting.Product: the HH variant for HHOnline, the FX
 * variant for EShop, and nothing (or an empty result) for any other product. AliPreOrderCreate
 * calls GetPreOrderList, AliPreOrderGet and UploadAliPreOrder in that order, and
 * HandleAliPreOrderStatus reuses AliPreOrderGet for one order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SellaTix.DAL;
using SellaTix.Model.Entity;
using SellaTix.Model.Entity.Ali;
using Carpa.Web.Script;
using SellaTix.BLL.Report;
using SellaTix.DAL.Order;
using StructureMap;
using SellaTix.Utils;
using SellaTix.Model.Model;
using SellaTix.Model.Enumeration;

using SellaTix.Model.Entity.Order;
using SellaTix.Model.Response.Ali;
using SellaTix.BLL.SysSet;


namespace SellaTix.BLL.Order
{
    /// <summary>
    /// 类名：AliOrderManageBLL
    /// 描述：1688订单管理
    /// </summary>
    [PluggableAttribute("AliOrderManage")]
    [AutoCreateDAL]
    public class AliOrderManageBLL : SpReportBLLParent<AliOrderManageDAL,
        AliOrderManageModel>
    {

        #region 自动生成代码      

        /// <summary>
        /// 根据查询条件查询相关数据
        /// </summary>
        /// <param name="queryParams">查询参数数据，子类根据需要进行继承实现</param>
        /// <param name="result">设置result.Data返回Json的数据</param>
        public override void QueryListData(AliOrderManageModel queryParams, ResultData result)
        {
            // For any product other than HHOnline or EShop, result.Data is left as the caller
            // passed it.
            if (DefaultSetting.Product == ERPProduct.HHOnline)
            {
                result.Data = DAL.GetAliOrderManageList(queryParams);
            }
            else if (DefaultSetting.Product == ERPProduct.EShop)
            {
                result.Data = DAL.GetFXAliOrderManageList(queryParams);
            }
        }

        #region 处理订单

        /// <summary>
        /// 获取单据明细相关信息
        /// </summary>
        /// <param name="vchcode">单据ERP编码</param>
        /// <returns>返回单据明细相关信息</returns>
        public IHashObject GetDetailData(string vchcode)
        {
            // Starts as an empty HashObject, which is what the caller gets when the product is
            // neither HHOnline nor EShop; the DAL call runs inside CreateDbHelper and assigns the
            // outer variable.
            IHashObject writeData = new HashObject();
            CreateDbHelper(db =>
            {
                if (DefaultSetting.Product == ERPProduct.HHOnline)
                {
                    writeData = DAL.GetDetailDataHH(vchcode);
                }
                else if (DefaultSetting.Product == ERPProduct.EShop)
                {
                    writeData = DAL.GetDetailDataFX(vchcode);
                }
            });
            return writeData;
        }

        /// <summary>
        /// 获取销售订单
        /// </summary>
        /// <param name="erpIds">订单id</param>
        /// <returns>销售订单</returns>
        public DataTable GetLatestedSaleOrders(List<string> erpIds)
        {
            // An empty table is returned for products other than HHOnline and EShop, so
            // GetPreOrderList then builds no pre-orders.
            var dt = new DataTable();
            if (DefaultSetting.Product == ERPProduct.HHOnline)
            {
                dt = DAL.GetSaleOrderHH(erpIds);
            }
            else if (DefaultSetting.Product == ERPProduct.EShop)
            {
                dt = DAL.GetSaleOrderFX(erpIds);
            }
            return dt;
        }

        /// <summary>
        /// 获取销售订单明细
        /// </summary>
        /// <param name="erpIds">订单id</param>
        /// <returns>销售订单明细</returns>
        public DataTable GetLatestedSaleOrderDetails(List<string> erpIds)
        {
            // Same product dispatch as GetLatestedSaleOrders; GetPreOrderList later joins these
            // detail rows to the header rows by their ErpId column.
            var dt = new DataTable();
            if (DefaultSetting.Product == ERPProduct.HHOnline)
            {
                dt = DAL.GetSaleOrderDetailHH(erpIds);
            }
            else if (DefaultSetting.Product == ERPProduct.EShop)
            {
                dt = DAL.GetSaleOrderDetailFX(erpIds);
            }

            return dt;
        }

        /// <summary>
        /// 获取预定单
        /// </summary>
        /// <param name="erpIds">订单id</param>
        /// <returns>预定单</returns>
        private List<PreOrder> GetPreOrderList(List<string> erpIds)
        {
            // Headers and details are fetched separately for the same ids and joined here in
            // memory.
            var dt = GetLatestedSaleOrders(erpIds);
            var dtl = GetLatestedSaleOrderDetails(erpIds);

            var returnData = new List<PreOrder>();

            foreach (DataRow row in dt.Rows)
            {
                // The logistics type is fixed at 1 and the market name comes from config; PostFee
                // and TotalAmount are converted with ToInt, so the pre-order carries integer
                // amounts.
                var preOrder = new PreOrder
                {
                    PreOrderCode = row["PreOrderCode"].ToString(),
                    MarkerName = SysConfig.ConfigData.AlMarketCode,
                    LogisticsType = 1,
                    PostFee = row["PostFee"].ToInt(),
                    TotalAmount = row["TotalAmount"].ToInt(),
                    Remark = row["Remark"].ToString(),
                };

                List<PreOrderDetail> detailList = new List<PreOrderDetail>();

                // Each header scans the whole detail table and keeps rows whose ErpId text
                // matches. Example: headers A and B with detail rows A, A, B give A two details
                // and B one; a header with no matching rows gets an empty Details list.
                foreach (DataRow rowl in dtl.Rows)
                {
                    if (row["ErpId"].ToString() == rowl["ErpId"].ToString())
                    {
                        var prOrderDetail = new PreOrderDetail
                        {
                            GoodsErpID = rowl["GoodsErpID"].ToString(),
                            GoodsName = rowl["GoodsName"].ToString(),
                            SKUErpID = rowl["SKUErpID"].ToString(),
                            SKUName = rowl["SKUName"].ToString(),
                            UnitErpID = rowl["UnitErpID"].ToString(),
                            UnitName = rowl["UnitName"].ToString(),
                            BuyAmount = rowl["BuyAmount"].ToInt(),
                            AuctionPrice = rowl["AuctionPrice"].ToInt(),
                            Total = rowl["Total"].ToInt(),
                            Remark = rowl["Remark"].ToString()
                        };

                        detailList.Add(prOrderDetail);
                    }
                }

                preOrder.Details = detailList;
                // Only clears the local reference; the list stays attached to preOrder.Details.
                detailList = null;

                returnData.Add(preOrder);
            }

            return returnData;
        }

        /// <summary>
        /// 回写预定单ID
        /// </summary>
        /// <param name="preOrderCode">预定单code集</param>
        /// <param name="status">状态：0-预定中，1-预定失败，2-预定成功</param>
        /// <param name="orderId">标准版预定单id</param>
        public void UploadAliPreOrderId(string preOrderCode, int status, string orderId)
        {
            if (DefaultSetting.Product == ERPProduct.HHOnline)
            {
                DAL.UploadAliPreOrderIdHH(preOrderCode, status, orderId);
            }
            else if (DefaultSetting.Product == ERPProduct.EShop)
            {
                DAL.UploadAliPreOrderIdFX(preOrderCode, status, orderId);
            }
        }

        /// <summary>
        /// 回写订单状态
        /// </summary>
        /// <param name="preOrder">订单状态</param>
        public void UploadAliPreOrder(HashObject preOrder)
        {
            if (DefaultSetting.Product == ERPProduct.HHOnline)
            {
                DAL.UploadAliPreOrderHH(preOrder);
            }
            else if (DefaultSetting.Product == ERPProduct.EShop)
            {
                DAL.UploadAliPreOrderFX(preOrder);
            }
        }


        /// <summary>
        /// 创建1688预定单
        /// </summary>
        /// <param name="erpIds">订单集合</param>
        public ResultData AliPreOrderCreate(List<string> erpIds)
        {
            var re = new ResultData();
            // A null or empty list fails before any database or HTTP work, with the message in
            // CustomData.
            if (erpIds == null || erpIds.Count == 0)
            {
                re.IsSuccess = false;
                re.CustomData = "订单ID为空";
                re.Data = null;
                return re;
            }
            var preOrderList = GetPreOrderList(erpIds);
            var preOrderCreate = new AliPreOrderCreateEntity
            {
                EShopID = SysConfig.ConfigData.AlShopID.ToInt(),
                PreOrders = preOrderList
            };
            // All pre-orders go out in a single request, together with the company info from
            // LoginHelper.
            var post = HttpHelper.DoPost(preOrderCreate.SerializeJson(),
                                                "ali.preorder.create",
                                                LoginHelper.GetCompanyInfo(true));
            var serResult = post.DeserializeJson<AliPreOrderCreateResponse>();
            var resultOK = new List<PreOrderError>();
            var resultError = new List<PreOrderError>();
            // Items are split by whether the remote side returned an OrderId; if Items is null,
            // both lists stay empty.
            if (serResult.Items != null)
            {
                resultOK = serResult.Items.Where((x => !string.IsNullOrWhiteSpace(x.OrderId))).ToList();
                resultError = serResult.Items.Where(x => string.IsNullOrWhiteSpace(x.OrderId)).ToList();
            }

            // Success needs at least one built pre-order and no item without an OrderId. Example:
            // if Items is null but two pre-orders were built, this is true, yet AliPreOrderGet
            // then receives an empty list and fails, so the method ends in the else branch below.
            re.IsSuccess = preOrderList.Count > 0 && resultError.Count == 0;
            re.CustomData = string.Format("订单上传{0}", re.IsSuccess ? "成功" : "失败");
            if (!re.IsSuccess)
            {
                // On failure the caller receives the items that came back without an OrderId.
                re.Data = resultError;
                return re;
            }

            var returnData = new List<PreOrderInfo>();
            // re is replaced by the lookup result, so on full success CustomData carries
            // AliPreOrderGet's message rather than the upload message set above.
            re = AliPreOrderGet(resultOK.Select(x => x.OrderId).ToList());

            if (re.IsSuccess && re.Data != null)
            {
                var ho = new HashObject();
                returnData = (List<PreOrderInfo>)re.Data;
                foreach (var item in returnData)
                {
                    // Maps each fetched order back to its PreOrderCode through the create response
                    // and stores a value such as "123_2", built from OrderID and Status.
                    string preOrderCode = resultOK.Find(y => y.OrderId == item.OrderID.ToString()).PreOrderCode;
                    ho.Add(preOrderCode, item.OrderID.ToString() + "_" + item.Status.ToString());
                }

                // Errors while writing back to the ERP are caught, so the caller learns that the
                // 1688 upload itself went through; the exception text is appended to CustomData.
                try
                {
                    UploadAliPreOrder(ho);
                }
                catch (Exception ex)
                {
                    re.IsSuccess = false;
                    re.CustomData = "订单上传成功，但更新ERP失败。" + ex.ToString();
                    re.Data = null;
                }
            }
            else
            {
                // Reached when AliPreOrderGet failed; re.Data keeps its value, which is the error
                // list, or null when no ids were passed.
                re.IsSuccess = false;
                re.CustomData = "订单上传成功，但获取1688预定单失败，导致更新ERP失败";
            }

            return re;
        }

        /// <summary>
        /// 获取预定单
        /// </summary>
        /// <param name="vchcode">erpID</param>
        public ResultData HandleAliPreOrderStatus(string vchcode)
        {
            ResultData re = new ResultData();
            List<string> orderIds = new List<string>();
            // The single vchcode is sent to AliPreOrderGet as the order id.
            orderIds.Add(vchcode);
            re = AliPreOrderGet(orderIds);
            if (re.IsSuccess)
            {
                List<PreOrderInfo> orderList = new List<PreOrderInfo>();
                orderList = (List<PreOrderInfo>)re.Data;

                CreateDbHelper(db =>
                {
                    // Only the first returned order is checked. Status 2 triggers
                    // DAL.UploadAliOrderStatus; any other status or an empty list sets IsSuccess
                    // to false, while re.Data keeps the fetched list.
                    if (orderList != null && orderList.Count > 0 && orderList[0].Status == 2)
                    {
                        DAL.UploadAliOrderStatus(vchcode);
                        re.IsSuccess = true;
                    }
                    else
                    {
                        re.IsSuccess = false;
                    }
                });
            }
            return re;
        }

        /// <summary>
        /// 获取预定单状态
        /// </summary>
        /// <param name="orderIds">订单ERP编号</param>
        public ResultData AliPreOrderGet(List<string> orderIds)
        {
            var re = new ResultData();
            // Same early failure as AliPreOrderCreate, before any HTTP call.
            if (orderIds == null || orderIds.Count == 0)
            {
                re.IsSuccess = false;
                re.CustomData = "订单ID为空";
                re.Data = null;
                return re;
            }
            var resultOK = new List<PreOrderInfo>();
            var resultError = new List<PreOrderInfo>();
            // Ids go out in batches of 20, one HTTP call each. Example: 45 ids give calls at i =
            // 0, 20 and 40 carrying 20, 20 and 5 ids, and the results of all batches are
            // accumulated.
            for (int i = 0; i < orderIds.Count; i += 20)
            {
                var preOrderGetMsg = new AliPreOrderGetEntity
                {
                    EShopID = SysConfig.ConfigData.AlShopID.ToInt(),
                    Page = 1,
                    PageSize = 100,
                    OrderIDs = orderIds.Skip(i).Take(20).ToList(),
                    MarketName = SysConfig.ConfigData.AlMarketCode
                };
                var post = HttpHelper.DoPost(preOrderGetMsg.SerializeJson(),
                                                    "ali.preorder.get",
                                                    LoginHelper.GetCompanyInfo(true));
                var serResult = post.DeserializeJson<AliPreOrderGetResponse>();

                // A batch whose response has no PreOrders adds nothing to either list.
                if (serResult.PreOrders != null)
                {
                    resultOK.AddRange(serResult.PreOrders.Where(x => !string.IsNullOrWhiteSpace(x.OrderID.ToString())));
                    resultError.AddRange(serResult.PreOrders.Where(x => string.IsNullOrWhiteSpace(x.OrderID.ToString())));
                }
            }
            // orderIds.Count > 0 always holds here because of the early return, so success depends
            // only on no returned pre-order lacking an OrderID.
            re.IsSuccess = orderIds.Count > 0 && resultError.Count == 0;
            re.CustomData = string.Format("1688预定单获取{0}", re.IsSuccess ? "成功" : "失败");
            // Data holds the good list on success and the error list on failure; AliPreOrderCreate
            // casts either one to List<PreOrderInfo>.
            re.Data = re.IsSuccess ? resultOK : resultError;
            return re;
        }

        #endregion

        #endregion
    }
}
