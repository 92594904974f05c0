/*
 * Tree-grid pager over a stored-procedure query. The caller's query method takes only the query
 * parameters. It is found by reflection, invoked on a new instance of its declaring type, and
 * returns a DataTable page. The Expand properties tell the tree grid which columns link a row to
 * its parent and which parent value marks the top level. DoQuery fills the table field that DoSum
 * later reads for the total count; no sums are computed.
 */
using Carpa.Web.Script;
using SellaTix.Model.Model;
using SellaTix.Model.PageParam;
using SellaTix.Utils;
using System;
using System.Data;
using System.Reflection;

namespace SellaTix.BLL
{
    [Serializable]
    public class SpTreeGridDataSource<QT> : SpPagerDataSource<QT>, ITreeGridPagerDataSource
      where QT : SpQueryParams, new()
    {
        private string queryName;
        private Type queryType;

        public string ExpandIDField { get; set; }

        public string ExpandParentIDField { get; set; }

        public object ExpandRootValue { get; set; }

        /// <summary>
        /// Defaults: SonID as the row id column, ParID as the parent id column, and 0 as the root
        /// parent value.
        /// </summary>
        public SpTreeGridDataSource(QT param, Func<QT, ResultData> fQuery)
            : this(param, fQuery, "SonID", "ParID", (object)0)
        {
        }
        /// <summary>
        /// Written by DoQuery and read by DoSum, so a count is available only after a query.
        /// </summary>
        DataTable table = null;
        public SpTreeGridDataSource(QT param, Func<QT, ResultData> fQuery,
            string expandIDField, string expandParentIDField, object expandRootValue)
            : base(SessionManager.ConnectionString)
        {
            this.queryParams = param;
            this.ExpandIDField = expandIDField;
            this.ExpandParentIDField = expandParentIDField;
            this.ExpandRootValue = expandRootValue;
            // fQuery must be an instance method whose declaring type has a public parameterless
            // constructor.
            this.GetQueryMethod(fQuery);
        }

        private void GetQueryMethod(Func<QT, ResultData> fQuery)
        {
            this.queryType = fQuery.Target.GetType();
            this.queryName = fQuery.Method.Name;
        }

        private T ExecuteMethod<T>(Type t, string name, QT queryParams)
        {
            MethodInfo queryMethod = null;
            // The signature searched for is a single QT parameter, so the pager's DbHelper is
            // never passed to the query.
            queryMethod = t.BaseType.GetMethod(name, new Type[] { typeof(QT) });
            if (queryMethod == null)
            {
                queryMethod = t.GetMethod(name, new Type[] { typeof(QT) });
            }

            if (queryMethod != null)
            {
                object[] invokeParams = new object[] { queryParams };
                // A new object is created for each call; state on the delegate's original target
                // is not used.
                object typeObj = Activator.CreateInstance(t);
                try
                {
                    var data = queryMethod.Invoke(typeObj, invokeParams);
                    if (data is T)
                    {
                        return (T)data;
                    }
                }
                catch (Exception e)
                {
                    // Surfaces the query's own exception instead of the reflection wrapper.
                    throw e.InnerException;
                }
            }
            return default(T);
        }

        protected override DataTable DoQuery(Carpa.Web.Script.DbHelper dbHelper, int first, int count)
        {
            queryParams.OrderField = this.GetDataViewSort();
            queryParams.IsOrderDesc = this.GetOrderClause().Contains("desc");

            // This flag is the only use of dbHelper here, since the query method never receives
            // the helper.
            dbHelper.FieldNameToLower = false;
            // Page number from the row window: first 0 with count 50 gives ceil(1/50) = 1, and
            // first 50 gives ceil(51/50) = 2. Reporting or a zero count asks for page 1.
            queryParams.PageNo = (count == 0 || this.IsReporting) ? 1 : (int)Math.Ceiling((double)(first + 1) / count);
            // Reporting fetches all rows in one oversized page.
            queryParams.PageSize = this.IsReporting ? 9999999 : count;

            ((BaseQueryParams)queryParams).IsReporting = IsReporting;
            table = new DataTable();
            var o = ExecuteMethod<ResultData>(queryType, queryName, queryParams).Data;
            // A null Data keeps the empty table, so DoSum reports 0.
            table = o != null ? (DataTable)o : table;
            return table;
        }

        protected override IHashObject DoSum(Carpa.Web.Script.DbHelper dbHelper, out int itemCount)
        {
            // The total comes from the RowCount column of the first row; with no rows it is 0.
            itemCount = (table != null && table.Rows.Count > 0) ? Convert.ToInt32(table.Rows[0]["RowCount"]) : 0;
            IHashObject h = new HashObject();
            // Always empty, since this source computes no sums.
            return h;
        }

        public override void AddSummaryItems(Carpa.Web.Script.SummaryItemCollection items)
        {
            var sumData = GetSumData();
            foreach (var kv in sumData)
            {
                items.Add(kv.Key, kv.Value);
            }
        }
    }
}
