using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;

namespace SellaTix.Model.Entity.Wms
{
    /// <summary>
    /// 售后出库
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WmsReturnOrderCreateEntity : DBModel
    {
        /// <summary>
        /// 售后出库列表
        /// </summary>
        public List<ReturnOrderCreateModel> orderList { get; set; }
    }
}
