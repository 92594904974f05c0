using Carpa.Web.Ajax;
using System;
using System.Collections.Generic;


namespace SellaTix.Model.Entity.Wms
{
    /// <summary>
    /// 采购入库
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class WmsEntryOrderCreateEntity : DBModel
    {
        /// <summary>
        /// 入库单信息(一个单位下达一个订单)
        /// </summary>
        public List<EntryOrderCreateModel> orders { get; set; }
    }
}
