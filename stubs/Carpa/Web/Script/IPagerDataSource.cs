// Stand-in for Carpa's IPagerDataSource: the paging a grid asks of its data source.
using System.Data;

namespace Carpa.Web.Script
{
    /// <summary>
    /// Rows of a grid, one page at a time.
    /// </summary>
    public interface IPagerDataSource
    {
        /// <summary>Sort order, a field name optionally followed by " desc".</summary>
        string Sort { get; set; }

        /// <summary>True when every row is wanted at once (printing, export).</summary>
        bool IsReporting { get; set; }

        /// <summary>The rows first .. first+count-1 and the number of rows in all pages.</summary>
        DataTable GetData(int first, int count, out int itemCount);

        /// <summary>The totals shown under the rows, valid after GetData.</summary>
        SummaryItemCollection GetSummaryItems();
    }

    /// <summary>
    /// A pager data source whose rows form a tree through an ID and a parent-ID field.
    /// </summary>
    public interface ITreeGridPagerDataSource : IPagerDataSource
    {
        string ExpandIDField { get; set; }

        string ExpandParentIDField { get; set; }

        object ExpandRootValue { get; set; }
    }
}
