using SellaTix.Model.PageParam;
using System;

namespace SellaTix.Model.Base.Emp
{
    /// <summary>
    /// 职员存储过程返回实体
    /// </summary>
    [Serializable]
    public class EmpSyncSpQueryModel:SpQueryParams
    {
    }
}
