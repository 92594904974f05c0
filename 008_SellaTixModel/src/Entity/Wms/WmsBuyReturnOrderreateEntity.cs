using Carpa.Web.Ajax;
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace SellaTix.Model.Entity.Wms
{
    /// <summary>
    /// 采购退货创建
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WmsBuyReturnOrderreateEntity : DBModel
    {
       /// <summary>
       /// 退货单信息
       /// </summary>
        [Description("入库单信息")]
        public List<BuyReturnOrderCreateModel> orders { get; set; }
    }
}
