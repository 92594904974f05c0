/*
 * Adds nothing to BaseQueryParams; RoleQueryParams, TCBaseQueryModel and TCOperatorModel derive
 * from it.
 */
using System;

namespace SellaTix.Model.PageParam
{
    [Serializable]
    public class DbQueryParams : BaseQueryParams
    {
    }
}
