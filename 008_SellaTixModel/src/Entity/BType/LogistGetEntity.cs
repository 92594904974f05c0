using System;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Entity.BType
{
    /// <summary>
    /// 往来单位物流信息查询-传输数据
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class LogistGetEntity
    {
    }
}
