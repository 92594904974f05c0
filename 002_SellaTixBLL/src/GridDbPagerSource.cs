/*
 * Grid pager data source that runs a caller-supplied query method through reflection. The
 * constructors record only the declaring type and name of the query delegate. Each DoQuery call
 * creates a new object of that type and calls the matching method with the query parameters and
 * the pager's DbHelper. It returns the method's DataTable. Extra summary item names given at
 * construction are added after the base summary items.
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
    public class GridDbPagerSource<QT> : DbPagerDataSource<QT>
       where QT : DbQueryParams, new()
    {
        private string queryName;
        private Type queryType;
        private string[] summaryItems;


        public GridDbPagerSource(QT queryParams, Func<QT, DbHelper, ResultData> fQuery)
            : base(SessionManager.ConnectionString)
        {
            this.queryParams = queryParams;
            // fQuery must point at an instance method, because a static method has no Target. Its
            // declaring type also needs a public parameterless constructor for
            // Activator.CreateInstance.
            this.GetQueryMethod(fQuery);
        }

        public GridDbPagerSource(QT queryParams, Func<QT, DbHelper, ResultData> fQuery, string[] summaryItems)
            : this(queryParams, fQuery)
        {
            this.summaryItems = summaryItems;
        }

        private void GetQueryMethod(Func<QT, DbHelper, ResultData> fQuery)
        {
            this.queryType = fQuery.Target.GetType();
            this.queryName = fQuery.Method.Name;
        }

        private T ExecuteMethod<T>(Type t, string name, QT queryParams, DbHelper db)
        {
            MethodInfo queryMethod = null;
            // The base type is searched first, so a matching (QT, DbHelper) method on the parent
            // wins over one declared on the type itself.
            queryMethod = t.BaseType.GetMethod(name, new Type[] { typeof(QT), typeof(DbHelper) });
            if (queryMethod == null)
            {
                queryMethod = t.GetMethod(name, new Type[] { typeof(QT), typeof(DbHelper) });
            }

            if (queryMethod != null)
            {
                object[] invokeParams = new object[] { queryParams, db };
                // A fresh object is made on each call, so fields or captured variables of the
                // delegate's original target are not seen by the query.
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
                    // Invoke wraps exceptions thrown by the query; rethrowing the inner one
                    // surfaces the query's own exception to the caller.
                    throw e.InnerException;
                }
            }
            // Reached when no method matches or the result is not a T.
            return default(T);
        }

        protected override DataTable DoQuery(DbHelper dbHelper)
        {
            // Turns off field-name lowercasing on the helper before the query receives it.
            dbHelper.FieldNameToLower = false;
            DataTable list = new DataTable();
            ResultData result = ExecuteMethod<ResultData>(queryType, queryName, queryParams, dbHelper);
            // A non-null CustomData is treated as an error, and its text becomes the exception
            // message.
            if (result.CustomData != null)
            {
                throw new Exception(result.CustomData.ToString());
            }
            // A null Data yields an empty table rather than null.
            if (result.Data != null)
            {
                list = (DataTable)result.Data;
            }

            return list;
        }
        /// <summary>
        /// optionmenu条目汇总
        /// </summary>
        /// <param name="items"></param>
        public override void AddSummaryItems(Carpa.Web.Script.SummaryItemCollection items)
        {
            base.AddSummaryItems(items);
            if (summaryItems != null)
            {
                foreach (var i in summaryItems)
                {
                    items.Add(i);
                }
            }
        }
    }
}
