using SellaTix.Model.Enumeration;
using SellaTix.Model.PageParam;
using System;

namespace SellaTix.Model.Base.Goods
{
    /// <summary>
    /// 库存状态实体
    /// </summary>
    [Serializable]
    public class GoodsSyncModel:DbQueryParams
    {
        /// <summary>
        /// 0修改SKU ID; 1修改款式ID
        /// </summary>
        public long XiWaMaxNumber { get; set; }

        /// <summary>
        /// 款式编号
        /// </summary>
        public string GoodsNo { get; set; }
        /// <summary>
        /// PTypeID and ParID filter by goods id and by parent category id.
        /// </summary>
        public string PTypeID { get; set; }

        /// <summary>
        /// 查询方式
        /// </summary>
        public FindColumns FindType { get; set; }
        /// <summary>
        /// 查询内容
        /// </summary>
        public string FindText { get; set; }

        /// <summary>
        /// ParID narrows results to one parent category.
        /// </summary>
        public string ParID { get; set; }

        /// <summary>
        /// 是否WMS操作,默认为空 
        /// 1表示网店查询 2表示WMS查询
        /// </summary>
        public int IsEShopGoods { get; set; }

        /// <summary>
        /// WMS下载货品和下载条码
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// WMS账户ID，用于查询网店是否为需要查询 WMSAccountType=0就不管了
        /// </summary>
        public int WMSAccountID { get; set; }

        /// <summary>
        /// 是否WMS信息
        /// </summary>
        public bool IsWMS { get; set; }

        /// <summary>
        /// 如果异常true正常false
        /// </summary>
        public bool IsTypeId { get; set; }

        /// <summary>
        /// 是否删除 默认false
        /// </summary>
        public bool IsDeleted { get; set; } = false;

        /// <summary>
        /// 条码下载查询意义
        /// </summary>
        public string BarTypeId { get; set; } = "1";

        /// <summary>
        /// 预售单货品信息
        /// </summary>
        public bool IsUploadPreSale { get; set; } = false;

        /// <summary>
        /// 0未上传 1上传成功 2上传失败,-1代表全部
        /// </summary>
        public int UpFlag { get; set; } = -1;
        /// <summary>
        /// 款式编号0未停用 1停用 -1 0
        /// </summary>
        public int IsStop { get; set; } = -1;
    }
}
