/*
 * Stored-procedure grid pager that runs a caller-supplied query method, and optionally a sum
 * method, through reflection. DoQuery turns the grid's sort and row window into page fields on the
 * query parameters. It then invokes the query on a new instance of its declaring type and keeps
 * the returned table in a field. DoSum reads the total row count from that table and calls the sum
 * method only when rows came back, so DoQuery must run first on the same instance.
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
    public class GridSpPagerSource<QT> : SpPagerDataSource<QT>
      where QT : SpQueryParams, new()
    {
        private string queryName;
        private Type queryType;
        private string sumName;
        private Type sumType;

        public GridSpPagerSource(QT param, Func<QT, DbHelper, ResultData> fQuery)
            : this(param, fQuery, null)
        {
        }
        /// <summary>
        /// Shared between DoQuery and DoSum; holds the last page returned.
        /// </summary>
        DataTable table = null;
        public GridSpPagerSource(QT param, Func<QT, DbHelper, ResultData> fQuery,
            Func<QT, DbHelper, IHashObject> fSum)
            : base(SessionManager.ConnectionString)
        {
            this.queryParams = param;
            this.GetQueryMethod(fQuery, fSum);
        }

        private void GetQueryMethod(Func<QT, DbHelper, ResultData> fQuery, Func<QT, DbHelper, IHashObject> fSum)
        {
            this.queryType = fQuery.Target.GetType();
            this.queryName = fQuery.Method.Name;

            // fSum is optional; without it sumType stays null and DoSum returns an empty hash.
            if (fSum != null)
            {
                this.sumType = fSum.Target.GetType();
                this.sumName = fSum.Method.Name;
            }
        }

        private T ExecuteMethod<T>(Type t, string name, QT queryParams, DbHelper db)
        {
            MethodInfo queryMethod = null;
            // The base type is searched before the type itself, with signature (QT, DbHelper); a
            // new instance of t receives the call.
            queryMethod = t.BaseType.GetMethod(name, new Type[] { typeof(QT), typeof(DbHelper) });
            if (queryMethod == null)
            {
                queryMethod = t.GetMethod(name, new Type[] { typeof(QT), typeof(DbHelper) });
            }

            if (queryMethod != null)
            {
                object[] invokeParams = new object[] { queryParams, db };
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
                    throw e.InnerException;
                }
            }
            return default(T);
        }

        protected override DataTable DoQuery(Carpa.Web.Script.DbHelper dbHelper, int first, int count)
        {
            queryParams.OrderField = this.GetDataViewSort();
            // Any order clause containing "desc" sets descending order.
            queryParams.IsOrderDesc = this.GetOrderClause().Contains("desc");

            dbHelper.FieldNameToLower = false;
            // Converts a zero-based first row into a one-based page: first 40 with count 20 gives
            // ceil(41/20) = 3. Reporting or a zero count asks for page 1.
            queryParams.PageNo = (count == 0 || this.IsReporting) ? 1 : (int)Math.Ceiling((double)(first + 1) / count);
            // When reporting, a very large page size fetches every row in one page.
            queryParams.PageSize = this.IsReporting ? 9999999 : count;

            ((BaseQueryParams)queryParams).IsReporting = IsReporting;
            table = new DataTable();
            var o = ExecuteMethod<ResultData>(queryType, queryName, queryParams, dbHelper).Data;

            // A null Data leaves the empty table in place, so DoSum sees zero rows.
            table = o != null ? (DataTable)o : table;
            return table;
        }

        protected override IHashObject DoSum(Carpa.Web.Script.DbHelper dbHelper, out int itemCount)
        {
            // The procedure must return the overall total in a RowCount column, and the first
            // row's value is used. For a page showing rows 41-60 of 137, this reads 137.
            itemCount = (table != null && table.Rows.Count > 0) ? Convert.ToInt32(table.Rows[0]["RowCount"]) : 0;
            IHashObject h = new HashObject();

            if (table == null || table.Rows == null || table.Rows.Count <= 0)
            {
                return h;
            }
            else
            {
                // The sum method runs only when rows exist and an fSum was supplied.
                if (this.sumType != null)
                {
                    dbHelper.FieldNameToLower = false;
                    h = ExecuteMethod<IHashObject>(sumType, sumName, queryParams, dbHelper);
                }
            }
            return h;
        }

        public override void AddSummaryItems(Carpa.Web.Script.SummaryItemCollection items)
        {
            // Copies each key and value of the base class's sum data into the grid summary.
            var sumData = GetSumData();
            foreach (var kv in sumData)
            {
                items.Add(kv.Key, kv.Value);
            }
        }
    }
}
