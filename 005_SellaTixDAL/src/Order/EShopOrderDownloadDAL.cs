/*
 * Stores orders downloaded from e-shops in the local order tables and checks which bill numbers
 * are already stored. SaveOrderData walks the response one order at a time, each in its own
 * transaction on Db. For each order it skips duplicates by BillNO and order type, then inserts the
 * bill header, buyer info, per-account totals, detail lines with their serial and sub-warehouse
 * rows, and a log entry, and commits. The ERP product in DefaultSetting decides how each SKU ID is
 * split into item IDs. The first failure rolls back that order and ends the whole call, while
 * orders committed earlier stay saved.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Carpa.Web.Script;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Entity.Order;
using SellaTix.Model.Model;
using SellaTix.Model.Response.Order;
using SellaTix.Utils;

namespace SellaTix.DAL.Order
{
    public class EShopOrderDownloadDAL : DALParent
    {
        public EShopOrderDownloadDAL()
            : base()
        { }

        /// <summary>
        /// After the base constructor runs, this constructor also assigns Db a new DbHelper on the
        /// same connection string.
        /// </summary>
        public EShopOrderDownloadDAL(string connectionString)
            : base(connectionString)
        { Db = new DbHelper(connectionString); }

        public EShopOrderDownloadDAL(DbHelper dbHelper)
            : base(dbHelper)
        { }

        /// <summary>
        /// On success, IsSuccess is true and Data holds the BillIDs saved in this call; skipped
        /// duplicates are not listed. On failure Data stays unset and CustomData holds the
        /// exception message, even if earlier orders were already committed.
        /// </summary>
        public ResultData SaveOrderData(OrderGetResponse response, int downloadType)
        {
            ResultData result = new ResultData();
            List<long> billIDs = new List<long>();
            foreach (OrderInfo order in response.Orders)
            {
                try
                {
                    this.Db.BeginTransaction();
                    // OrderStatus text is parsed case-insensitively into the OrderType enum. Text
                    // that matches no member throws and takes the failure path.
                    int orderType = (int)(OrderType)Enum.Parse(typeof(OrderType), order.OrderStatus, true);
                    string strSql = @"IF EXISTS(SELECT 1 FROM Plu_EShopOrderBill WITH(NOLOCK) WHERE OrderType = @OrderType AND BillNO = @BillNO )
                                        SELECT 1 ELSE SELECT 0";
                    Db.AddParameter("@BillNO", order.BillNO);
                    Db.AddParameter("@OrderType", orderType);

                    // An existing bill with the same BillNO and order type means the order is
                    // already stored, so the open transaction is rolled back and the order is
                    // skipped.
                    if (this.Db.ExecuteIntSQL(strSql) == 1)
                    {
                        this.Db.RollbackTransaction();
                        continue;
                    }

                    // Order fields map onto the header model. The buyer message and remark pass
                    // through StringHelper.SubString with 256, and the bill and send dates with
                    // 10. AccountID is left empty; per-account totals are written to
                    // Plu_EShopMulAccounts below.
                    EShopOrderBillModel billModel = new EShopOrderBillModel()
                    {
                        BillNO = Convert.ToInt64(order.BillNO),
                        OrderType = orderType,
                        OrderCode = order.OrderCode,
                        EShopBillCode = order.OrderSourceCode,
                        PlatformName = order.SourcePlatformName,
                        EShopID = order.EShopID,
                        LogisticsName = order.LogisticsName,
                        LogisticsCode = order.LogisticsCode,
                        ElyID = order.Clerk_ErpID,
                        WhsID = order.Whs_ErpID,
                        BTypeID = order.BType_ErpID,
                        AccountID = string.Empty,
                        Qty = order.Qty,
                        Total = order.Total,
                        BuyerMessage = StringHelper.SubString(order.BuyerMessage, 256),
                        Privilege = order.Privilege,
                        BuyFreight = order.BuyFreight,
                        FreightTotal = order.FreightTotal,
                        Remark = StringHelper.SubString(order.Remark, 256),
                        CreateTime = order.CreateTime,
                        BillDate = StringHelper.SubString(order.BillDate, 10),
                        SendDate = StringHelper.SubString(order.SendDate, 10),
                        DownType = downloadType,
                        DDTMSDeliveryCode = order.DDTMSDeliveryCode
                    };
                    // Inserts the header and returns its new BillID, which every child row below
                    // references.
                    long billID = DBUtils.InsertReturnLong<EShopOrderBillModel>(this, "Plu_EShopOrderBill", billModel);

                    // Re-checks after the insert. If a row with the same key and a smaller BillID
                    // now exists, it was saved between the first check and this insert, so this
                    // copy is rolled back and the earlier row is kept.
                    strSql = @"IF EXISTS(SELECT 1 FROM Plu_EShopOrderBill WITH(NOLOCK) WHERE OrderType = @OrderType AND BillNO = @BillNO AND BillID < @BillID)
                                           SELECT 1 ELSE SELECT 0";
                    Db.AddParameter("@BillNO", order.BillNO);
                    Db.AddParameter("@OrderType", orderType);
                    Db.AddParameter("@BillID", billID);
                    if (this.Db.ExecuteIntSQL(strSql) == 1)
                    {
                        this.Db.RollbackTransaction();
                        continue;
                    }

                    EShopOrderBuyInfoModel buyInfoModel = new EShopOrderBuyInfoModel()
                    {
                        BillID = billID,
                        BuyerAccount = order.BuyerAccount,
                        Receiver = order.Name,
                        Tel = order.Tel,
                        MTel = order.Mobile,
                        Province = order.Province,
                        City = order.City,
                        District = order.Area,
                        Address = order.DetailAddress,
                        PostCode = order.PostCode
                    };

                    DBUtils.Insert<EShopOrderBuyInfoModel>(this, "Plu_EShopOrderBuyInfo", buyInfoModel, "BuyInfoID");

                    //多店铺
                    if (order.Accounts.Count > 0)
                    {
                        // Builds one row per account total, each tied to the new BillID.
                        List<EShopMulAccountsModel> modelList = new List<EShopMulAccountsModel>();
                        foreach (AccountInfo account in order.Accounts)
                        {
                            modelList.Add(new EShopMulAccountsModel()
                            {
                                BillID = billID,
                                AccountID = account.Account_ErpID,
                                Total = account.Total
                            });
                        }
                        DBUtils.InsertList<EShopMulAccountsModel>(this, "Plu_EShopMulAccounts", modelList, "ID");
                    }

                    foreach (ItemInfo item in order.Items)
                    {
                        // A zero line total marks the line as a gift whatever IsGift says. Without
                        // a unit ID the unit becomes "0" and UnitQty falls back to the base Qty.
                        EShopOrderDetailModel detailModel = new EShopOrderDetailModel()
                        {
                            BillID = billID,
                            GoodsID = item.GoodsCode,
                            GoodsName = item.GoodsName,
                            Price = item.Price,
                            Total = item.Total,
                            IsGift = item.Total == 0 ? 1 : item.IsGift,
                            UnitID = string.IsNullOrEmpty(item.Unit_ErpID) ? "0" : item.Unit_ErpID,
                            UnitQty = string.IsNullOrEmpty(item.Unit_ErpID) ? item.Qty : item.UnitQty,
                            Qty = item.Qty,
                            SKUERPID = item.Sku_ErpID,
                            Remark = item.Remark,
                            Rate = item.Rate
                        };


                        string skuErpID = item.Sku_ErpID;
                        string[] detailItemIDArray = new string[0];
                        List<ERPProduct> dashProducts = new List<ERPProduct>();
                        dashProducts.Add(ERPProduct.KM22V162);
                        dashProducts.Add(ERPProduct.KM25C相宜本草);
                        // KM22V162 and KM25C相宜本草 split SKU IDs on '-', and all other products
                        // split on '_'.
                        char separator = dashProducts.Contains(DefaultSetting.Product) ? '-' : '_';

                        // An SKU ID without the separator leaves the array empty. The KM25C相宜本草
                        // and KM22V162 branch then leaves ItemID and ItemID2 at the model default.
                        // This also happens if the ID has fewer than three parts.
                        if (skuErpID.Contains(separator))
                        {
                            detailItemIDArray = skuErpID.Split(separator);
                        }
                        // For KM25, a four-part ID gives ItemType from part 1 and ItemID from part
                        // 2, so "A_3_77_B" gives ItemType 3 and ItemID "77". Part 1 must be
                        // numeric for Convert to succeed. A KM25 ID with any other number of parts
                        // falls through to the final else and gets "0" and 0.
                        if (DefaultSetting.Product == ERPProduct.KM25 && detailItemIDArray.Length == 4)
                        {
                            detailModel.ItemID = detailItemIDArray[2].ToString();
                            detailModel.ItemType = Convert.ToInt32(detailItemIDArray[1]);
                        }
                        else if (DefaultSetting.Product == ERPProduct.KM25C相宜本草 || DefaultSetting.Product == ERPProduct.KM22V162)
                        {
                            // For example, "A-10-20" gives ItemID "10" and ItemID2 "20"; any parts
                            // after the third are ignored.
                            if (detailItemIDArray.Length >= 3)
                            {
                                detailModel.ItemID = detailItemIDArray[1].ToString();
                                detailModel.ItemID2 = detailItemIDArray[2].ToString();
                            }
                        }
                        else if (DefaultSetting.Product == ERPProduct.KM24V157 || DefaultSetting.Product == ERPProduct.KM24V158)
                        {
                            string strSqls = " SELECT SubValue FROM dbo.sysdata WHERE SubName='TRADEVERSION' ";
                            // The TRADEVERSION setting is read once per detail line. Only version
                            // 4 together with a three-part SKU ID sets ItemID, to the third part,
                            // and ItemType then keeps the model default.
                            if (Convert.ToInt32(Db.SelectFirstRow(strSqls)["SubValue"]) == 4 && detailItemIDArray.Length == 3)
                            {
                                detailModel.ItemID = detailItemIDArray[2];
                            }
                            else
                            {
                                detailModel.ItemID = string.Empty;
                                detailModel.ItemType = 0;
                            }
                        }
                        else
                        {
                            // All other products store the fixed item ID "0" and type 0.
                            detailModel.ItemID = "0";
                            detailModel.ItemType = 0;
                        }
                        // The new detail ID links the serial and sub-warehouse rows below to this
                        // line.
                        long DID = DBUtils.InsertReturnLong<EShopOrderDetailModel>(this, "Plu_EShopOrderDetail", detailModel, "BuyInfoID");
                        //串号
                        if (item.Serials.Count > 0)
                        {
                            List<EShopOrderDetail_SerialModel> modelList = new List<EShopOrderDetail_SerialModel>();
                            foreach (SerialInfo serial in item.Serials)
                            {
                                modelList.Add(new EShopOrderDetail_SerialModel()
                                {
                                    DID = DID,
                                    WhsPtID = serial.WhsPt_ErpID,
                                    Serial = serial.Serial
                                });
                            }
                            DBUtils.InsertList<EShopOrderDetail_SerialModel>(this, "Plu_EShopOrderDetail_Serial", modelList, "DSerialID");
                        }
                        //分仓
                        if (item.WhsPts.Count > 0)
                        {
                            List<EShopOrderDetail_WhsPtModel> modelList = new List<EShopOrderDetail_WhsPtModel>();
                            foreach (WhsPtInfo whsPt in item.WhsPts)
                            {
                                modelList.Add(new EShopOrderDetail_WhsPtModel()
                                {
                                    DID = DID,
                                    WhsPtID = whsPt.WhsPt_ErpID,
                                    Qty = whsPt.Qty
                                });
                            }
                            DBUtils.InsertList<EShopOrderDetail_WhsPtModel>(this, "Plu_EShopOrderDetail_WhsPt", modelList, "DWID");
                        }
                    }

                    // downloadType 0 is logged as a manual download, and any other value as an
                    // automatic one.
                    OrderLogModel logModel = new OrderLogModel()
                    {
                        BillID = billID,
                        Content = downloadType == 0 ? "手动下载订单" : "自动下载订单"
                    };
                    DBUtils.Insert<OrderLogModel>(this, "Plu_EShopOrderLog", logModel, null);
                    // The BillID is recorded only after the commit succeeds.
                    this.Db.CommitTransaction();
                    billIDs.Add(billID);
                }
                catch (Exception ex)
                {
                    // Rolls back only a transaction that is still open; the return below then ends
                    // the loop, so later orders are not attempted.
                    if (this.Db.HasBegunTransaction)
                    {
                        this.Db.RollbackTransaction();
                    }

                    result.IsSuccess = false;
                    result.CustomData = ex.Message.ToString();
                    LogUtils.ErrorFormat("订单{0}保存失败：{1}", order.OrderCode, ex.Message);
                    return result;
                }
            }

            result.Data = billIDs;
            result.IsSuccess = true;
            return result;
        }

        public DataTable CheckExistOrder(List<string> orders)
        {
            string strSql = @" SELECT BillNO FROM dbo.Plu_EShopOrderBill WHERE BillNO IN ({0})
                            --DECLARE @BillNOList TABLE(BillNO BIGINT) {0}
                            --SELECT BillNO FROM @BillNOList WHERE BillNO NOT IN () ";
            StringBuilder sb = new StringBuilder();
            int index = 0;
            foreach (string item in orders)
            {
                string paramName = "@BillNO" + index;
                Db.AddParameter(paramName, item);
                sb.AppendFormat("({0}),", paramName);
                index++;
            }
            return Db.ExecuteSQL(string.Format(strSql, sb.ToString().TrimEnd(',')));
        }
    }
}
