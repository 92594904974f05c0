/*
 * Adds no members; receiver queries use only the inherited search strings.
 */
using System;
using SellaTix.Model.PageParam;

namespace SellaTix.Model.TCBase
{
    [Serializable]
    public class TCReceiverModel : TCBaseQueryModel
    {
    }
}
