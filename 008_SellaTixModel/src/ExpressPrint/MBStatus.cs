namespace SellaTix.Model.ExpressPrint
{
    /// <summary>
    /// 面单状态 
    /// </summary>
    public enum MBStatus
    {
        /// <summary>
        /// Zero is Cancel, so a default or uninitialised value reads as cancelled, not as valid.
        /// </summary>
        Cancel = 0, //'未使用'
        Valid = 1, // '正常'
        CancelFail= 2, // '作废失败'
    }
}
