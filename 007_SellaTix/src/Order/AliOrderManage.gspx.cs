/*
 * Backs the Alibaba order management grid page. Initialize publishes layout sizes, display decimal
 * places, the upload switch and a default filter set into Context. Three web methods pass a
 * voucher code or a list of ids to the single AliOrderManageBLL instance held in a field. The grid
 * data itself is loaded by GridPageParent during base.Initialize, using the business type this
 * class returns from GetBusinessType.
 */
using Carpa.Web.Script;
using System;
using SellaTix.Model.Entity.Order;
using SellaTix.BLL.Order;
using SellaTix.Model.Enumeration;
using SellaTix.PageBase;
using Carpa.Web.Ajax;
using SellaTix.Model.Model;
using System.Collections.Generic;
using SellaTix.BLL.SysSet;

namespace SellaTix.Order
{
    public partial class AliOrderManage : GridPageParent<AliOrderManageModel>
    {
        /// <summary>
        /// 业务
        /// </summary>
        private AliOrderManageBLL ebll = new AliOrderManageBLL();

        public override void Initialize()
        {
            // Runs first, so the PageBase and GridPageParent setup happens before this method; the
            // size keys below then overwrite the values those base classes wrote.
            base.Initialize();

            Context["DefaultWidth"] = Context.GetClientWidth(1000) + 19;
            Context["DefaultHeight"] = Context.GetClientHeight(700);
            // Half the client height minus 140: for a height of 900 this is 450 - 140 = 310.
            Context["GridHeight"] = Context.GetClientHeight(1000) / 2 - 140;
            //设置显示数量的小数位数
            Context["QtyDit"] = 4;
            //设置显示单价的小数位数
            Context["PriceDit"] = 8;
            //设置显示金额的小数位数
            Context["TotalDit"] = 2;
            // 阿里巴巴订单平台上传状态
            Context["AliSetStatus"] = SysConfig.ConfigData.IsOrderUpLoading == 1 ? true : false;

            IHashObject Vm = new HashObject();

            // The default query covers the thirty days ending today, with both ends as yyyy-MM-dd
            // strings and no time part.
            var start = DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd");
            var end = DateTime.Now.ToString("yyyy-MM-dd");
            Vm["StartDate"] = start;
            Vm["EndDate"] = end;
            //上传状态 1.已上传 0.未上传 2.全部
            Vm["IsUpLoad"] = 2;
            // 已付款状态 1.已付款 0.未付款  2.全部
            Vm["IsFacePay"] = 2;
            // 付款状态 付款状态 1.未付款 2.部分付款 3.已付款  4.超额支付
            Vm["IsFacePayStateMemo"] = 0;
            //关联状态 0全部，1已关联，2未关联
            Vm["RelateState"] = 0;
            Context["data"] = Vm;
        }

        [WebMethod]
        public IHashObject GetDetailData(string vchcode)
        {
            return ebll.GetDetailData(vchcode);
        }

        /// <summary>
        /// 获取阿里单数据
        /// </summary>
        /// <param name="vchcode">单据编号</param>
        /// <returns></returns>
        [WebMethod]
        public ResultData GetAliOrderInfo(string vchcode)
        {
            // AliPreOrderGet takes a list, so the single voucher code is wrapped in a one-element
            // list.
            List<string> SingList = new List<string>();
            SingList.Add(vchcode);
            return ebll.AliPreOrderGet(SingList);
        }

        /// <summary>
        /// GridPageParent.Initialize calls this to pick the business instance that supplies the
        /// grid data.
        /// </summary>
        public override BusinessType GetBusinessType()
        {
            return BusinessType.AliOrderManage;
        }

        /// <summary>
        /// 阿里发货上传
        /// </summary>
        /// <param name="erpIds">单据id集合</param>
        /// <returns></returns>
        [WebMethod]
        public ResultData DoAliPreOrderCreate(List<string> erpIds)
        {
            return ebll.AliPreOrderCreate(erpIds);
        }
    }
}
