/*
 * Derives from DbQueryParams directly, so unlike the other TC models it has no search strings.
 */
using SellaTix.Model.PageParam;

namespace SellaTix.Model.TCBase
{
    public class TCOperatorModel : DbQueryParams
    {
    }
}
