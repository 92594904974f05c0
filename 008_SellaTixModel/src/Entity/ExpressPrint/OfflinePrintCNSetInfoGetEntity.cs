using System;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Entity.ExpressPrint
{
    /// <summary>
    /// 获取脱机打印参数设置信息
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class OfflinePrintCNSetInfoGetEntity : DBModel
    {
    }
}
