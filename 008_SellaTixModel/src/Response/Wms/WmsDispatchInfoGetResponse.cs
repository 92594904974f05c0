namespace SellaTix.Model.Response.Wms
{
    /// <summary>
    /// 发车明细record明细
    /// </summary>
    public class WmsDispatchInfoGetResponse : ApiResponse
    {
        /// <summary>
        /// 司机
        /// </summary>
        public string Driver { get; set; }
    }
}
