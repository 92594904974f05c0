// Stand-in for Carpa's DbPagerDataSource<T>: only the members this project calls.
using System;
using System.Data;
using System.Linq;

namespace Carpa.Web.Script
{
    /// <summary>
    /// A data source whose query gives all rows at once; sorting, paging and totals are done here
    /// in memory.
    /// </summary>
    [Serializable]
    public abstract class DbPagerDataSource<T> : IPagerDataSource
    {
        private readonly string connectionString;
        protected T queryParams;
        [NonSerialized]
        private DataTable table;

        protected DbPagerDataSource(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public string Sort { get; set; }

        public bool IsReporting { get; set; }

        /// <summary>Runs the query and gives every row.</summary>
        protected abstract DataTable DoQuery(DbHelper dbHelper);

        /// <summary>Names the fields to total; each added without a value is summed over all rows.</summary>
        public virtual void AddSummaryItems(SummaryItemCollection items)
        {
        }

        public DataTable GetData(int first, int count, out int itemCount)
        {
            using (var db = new DbHelper(connectionString))
            {
                table = DoQuery(db) ?? new DataTable();
            }
            if (!string.IsNullOrEmpty(Sort))
            {
                var view = table.DefaultView;
                view.Sort = Sort;
                table = view.ToTable();
            }
            itemCount = table.Rows.Count;
            if (IsReporting || count <= 0)
            {
                return table;
            }
            DataTable page = table.Clone();
            foreach (DataRow row in table.Rows.Cast<DataRow>().Skip(first).Take(count))
            {
                page.ImportRow(row);
            }
            return page;
        }

        public SummaryItemCollection GetSummaryItems()
        {
            var items = new SummaryItemCollection();
            AddSummaryItems(items);
            for (int i = 0; i < items.Count; i++)
            {
                string name = items[i].Key;
                if (items[i].Value == null && table != null && table.Columns.Contains(name))
                {
                    decimal sum = table.Rows.Cast<DataRow>().Where(r => !(r[name] is DBNull)).Sum(r => Convert.ToDecimal(r[name]));
                    items[i] = new System.Collections.Generic.KeyValuePair<string, object>(name, sum);
                }
            }
            return items;
        }
    }
}
