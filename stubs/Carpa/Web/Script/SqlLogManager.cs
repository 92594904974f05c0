// Stand-in for Carpa's SQL log filter hooks (SqlLogManager, ISqlLogFilter, SqlLogFilterItem): only the members this project uses.
namespace Carpa.Web.Script
{
    /// <summary>A statement offered to the SQL log filter.</summary>
    public class SqlLogFilterItem
    {
    }

    /// <summary>Decides per statement whether it goes to the SQL log.</summary>
    public interface ISqlLogFilter
    {
        bool Filter(SqlLogFilterItem item);
    }

    public static class SqlLogManager
    {
        public static ISqlLogFilter FilterProvider { get; set; }
    }
}
