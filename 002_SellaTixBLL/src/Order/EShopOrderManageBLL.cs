/*
 * Serves the e-shop order management screens: the order list, shop list, order details, deletion,
 * draft IDs and creation of stock bills. The list and detail queries pick a DAL method according
 * to the configured product, and any unmatched product falls back to the FX variant. Deletion
 * skips bills that CreateBillBLL lists as being created. Stock bill creation requires related
 * local bills to exist already, then hands them to CMCreateBill.
 */
using System;
using System.Collections.Generic;
using Carpa.Web.Script;
using System.Data;
using SellaTix.Model.Model;
using SellaTix.Model.Entity.Order;
using SellaTix.Model.Enumeration;
using SellaTix.Utils;
using StructureMap;
using SellaTix.Model.Response.Order;
using SellaTix.BLL.SysSet;
using SellaTix.Model.SysSet;
using SellaTix.BLL.Base;

namespace SellaTix.BLL.Order
{
    [PluggableAttribute("EShopOrderManage")]
    [AutoCreateDAL]
    public class EShopOrderManageBLL : BLL.Report.SpReportBLLParent<DAL.Order.EShopOrderManageDAL, EShopOrderManageModel>
    {
        public override void QueryListData(EShopOrderManageModel param, Model.Model.ResultData result)
        {
            // IsOrder is set from the configured sale bill type before the DAL query runs, so
            // every product branch receives it.
            param.IsOrder = SysConfig.ConfigData.SaleBillType == (int)SaleBillType.SellOrder;
            if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.HH_HaiWai)
            {
                result.Data = DAL.GetEShopOrderManageList(param);
            }
            else if (DefaultSetting.Product == ERPProduct.ValviLixS || DefaultSetting.Product == ERPProduct.ValviLixMuYing)
            {
                result.Data = DAL.GetFZSEShopOrderManageList(param);
            }
            else if (DefaultSetting.Product == ERPProduct.CAIMEI || DefaultSetting.Product == ERPProduct.CAIMEI_MY)
            {
                result.Data = DAL.GetCMEShopOrderManageList(param);
            }
            else if (DefaultSetting.Product == ERPProduct.QianFang)
            {
                result.Data = DAL.GetQFEShopOrderManageList(param);
            }
            else
            {
                result.Data = DAL.GetFXEShopOrderManageList(param);
            }
        }

        /// <summary>
        /// 查询电商店铺
        /// </summary>
        /// <returns></returns>
        public DataTable GetEShopList()
        {
            DataTable dt = new DataTable();
            CreateDbHelper(db =>
            {
                dt = DAL.GetEShopList();
            });
            return dt;
        }
        /// <summary>
        /// 获取订单详情
        /// </summary>
        /// <param name="billID"></param>
        /// <returns></returns>
        public IHashObject GetDetailData(long billID)
        {
            IHashObject re = new HashObject();

            CreateDbHelper(db =>
            {
                // Buyer info forms the base object. Details chosen by product and the log are then
                // added to it under fixed keys.
                re = DAL.GetBuyerInfo(billID);
                if (DefaultSetting.Product == ERPProduct.LorveVia || DefaultSetting.Product == ERPProduct.HH_HaiWai)
                {
                    re["Details"] = DAL.GetDetailDataHH(billID);
                }
                else if (DefaultSetting.Product == ERPProduct.ValviLixS || DefaultSetting.Product == ERPProduct.ValviLixMuYing)
                {
                    re["Details"] = DAL.GetDetailDataFZS(billID);
                }
                else if (DefaultSetting.Product == ERPProduct.CAIMEI_MY || DefaultSetting.Product == ERPProduct.CAIMEI)
                {
                    re["Details"] = DAL.GetDetailDataCM(billID);
                }
                else if (DefaultSetting.Product == ERPProduct.QianFang)
                {
                    re["Details"] = DAL.GetDetailDataQF(billID);
                }
                else
                {
                    re["Details"] = DAL.GetDetailDataFX(billID);
                }
                re["Log"] = DAL.GetLog(billID);
            });
            return re;
        }
        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="billIDs"></param>
        public void DeleteBill(List<long> billIDs)
        {
            // IDs listed in CreateBillBLL.CreatingBillIDs are removed from the caller's list, so
            // bills still being created are not deleted.
            billIDs.RemoveAll(b => CreateBillBLL.CreatingBillIDs.Contains(b));
            // If nothing is left, the method returns without opening a database scope.
            if (billIDs.Count == 0)
            {
                return;
            }
            CreateDbHelper(db =>
                {
                    DAL.DeleteBill(billIDs);
                });
        }
        /// <summary>
        /// 获取暂存的单据ID
        /// </summary>
        /// <returns></returns>
        public List<long> GetDraftIDs()
        {
            List<long> draftIDs = new List<long>();
            List<int> postTypes = new List<int>();
            // Each enabled handling option adds one post type code (0, 1 or 2). With none enabled,
            // the DAL receives an empty list.
            if (SysConfig.ConfigData.BillCreateHandleWay.Contains(BillCreateHandleWay.HANDLE_WITH_POST_SELL))
            {
                postTypes.Add(0);
            }
            if (SysConfig.ConfigData.BillCreateHandleWay.Contains(BillCreateHandleWay.OPERATE_WITH_POST_SELL))
            {
                postTypes.Add(1);
            }
            if (SysConfig.ConfigData.BillCreateHandleWay.Contains(BillCreateHandleWay.EXPORT_WITH_POST_SELL))
            {
                postTypes.Add(2);
            }
            CreateDbHelper(db =>
                {
                    draftIDs = DAL.GetDraftIDs(postTypes);
                });
            return draftIDs;
        }
        /// <summary>
        /// 创建仓库单据
        /// </summary>
        /// <param name="billID"></param>
        /// <param name="type">1CM出库</param>
        /// <returns></returns>
        public ResultData CreateStockBill(long billID, int type)
        {
            ResultData result = new ResultData();
            DataTable dt = null;
            bool exists = false;
            CreateDbHelper(db =>
            {
                // The return inside the lambda only leaves the lambda, so the exists flag carries
                // that outcome back to the outer method.
                if (DAL.ExistStockBill(billID, type))
                {
                    exists = true;
                    result.CustomData = "订单已生成实仓订单";
                    return;
                }
                dt = DAL.GetBillRelation(billID);
            });
            if (exists)
            {
                return result;
            }
            // A missing or empty relation table means no local bills are linked yet, so the user
            // is asked to create them first.
            if (dt == null || dt.Rows.Count == 0)
            {
                result.CustomData = "请先生成线下单据后再进行操作";
                return result;
            }
            List<long> localBillID = new List<long>();
            foreach (DataRow dr in dt.Rows)
            {
                // Column 0 of each relation row is read as a local bill ID.
                localBillID.Add(Convert.ToInt64(dr[0]));
            }
            long supplierID = Convert.ToInt64(dt.Rows[0][1]);
            BillCreateModel param = new BillCreateModel()
            {
                GoPost = SysConfig.ConfigData.BillCreateHandleWay.Contains(BillCreateHandleWay.GoPost),
                BillIDs = localBillID,
            };
            //出库
            if (type == 1)
            {
                result = new CMCreateBill().CreateStockOutBill(param);
                return result;
            }
            //入库、线下退货单
            if (type == 2 || type == 3)
            {
                param.BillID = billID;
                result = new CMCreateBill().CreateStockInBill(param);
                return result;
            }
            // Any type other than 1, 2 or 3 throws.
            throw new Exception("错误的类型");
        }
    }
}
