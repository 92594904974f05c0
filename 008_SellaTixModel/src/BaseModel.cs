using System;

namespace SellaTix.Model
{
    /// <summary>
    /// Empty common base shared by the entity models.
    /// </summary>
    [Serializable]
    public abstract class BaseModel
    {

    }
}
