// Stand-in for Carpa's SpPagerDataSource<T>: only the members this project calls.
using System;
using System.Data;

namespace Carpa.Web.Script
{
    /// <summary>
    /// A data source whose query pages itself (a stored procedure given the page), with a second
    /// call that gives the row count and the totals.
    /// </summary>
    [Serializable]
    public abstract class SpPagerDataSource<T> : IPagerDataSource
    {
        private readonly string connectionString;
        protected T queryParams;
        private IHashObject sumData = new HashObject();

        protected SpPagerDataSource(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public string Sort { get; set; }

        public bool IsReporting { get; set; }

        /// <summary>Gives the rows first .. first+count-1.</summary>
        protected abstract DataTable DoQuery(DbHelper dbHelper, int first, int count);

        /// <summary>Gives the totals and the number of rows in all pages.</summary>
        protected abstract IHashObject DoSum(DbHelper dbHelper, out int itemCount);

        public virtual void AddSummaryItems(SummaryItemCollection items)
        {
        }

        /// <summary>The sort field, without direction.</summary>
        protected string GetDataViewSort()
        {
            return string.IsNullOrEmpty(Sort) ? string.Empty : Sort.Trim().Split(' ')[0];
        }

        /// <summary>The sort in lower case, e.g. "name desc".</summary>
        protected string GetOrderClause()
        {
            return (Sort ?? string.Empty).Trim().ToLower();
        }

        /// <summary>The totals of the last DoSum.</summary>
        protected IHashObject GetSumData()
        {
            return sumData;
        }

        public DataTable GetData(int first, int count, out int itemCount)
        {
            using (var db = new DbHelper(connectionString))
            {
                DataTable page = DoQuery(db, first, count) ?? new DataTable();
                sumData = DoSum(db, out itemCount) ?? new HashObject();
                return page;
            }
        }

        public SummaryItemCollection GetSummaryItems()
        {
            var items = new SummaryItemCollection();
            AddSummaryItems(items);
            return items;
        }
    }
}
