using System;

namespace SellaTix.Model.ExpressPrint
{
    /// <summary>
    /// 产品类型
    /// </summary>
    [Serializable]
    public class LogProductType
    {
        /// <summary>
        /// code编码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Name名称
        /// </summary>
        public string Name { get; set; }

    }
}
