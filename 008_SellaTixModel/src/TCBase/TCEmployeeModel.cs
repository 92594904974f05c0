/*
 * Adds no members; employee queries use only the inherited search strings.
 */
using SellaTix.Model.PageParam;
using System;

namespace SellaTix.Model.TCBase
{
    [Serializable]
    public class TCEmployeeModel : TCBaseQueryModel
    {
    }
}
