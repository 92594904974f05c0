/*
 * Sets the shared query flow for report business classes. Callers run QueryListData or
 * QuerySumData with a DbHelper; each binds that helper to DAL and then calls the matching virtual
 * hook, which subclasses override to fill a ResultData or an IHashObject. A list request with
 * DoQuery off is answered with an empty successful table unless IsFirstQuery is overridden to
 * return true.
 */
using SellaTix.DAL;
using Carpa.Web.Script;
using SellaTix.Model.Model;
using SellaTix.Interface;
using System.Data;
using SellaTix.Model.PageParam;

namespace SellaTix.BLL.Report
{
    public abstract class ReportBLLParent<TDAL, QModel> : BLLParent<TDAL>, IBusiness<QModel>
        where TDAL : DALParent
        where QModel : BaseQueryParams, new()
    {
        /// <summary>
        /// 查询列表数据
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="result"></param>
        public virtual void QueryListData(QModel queryParams, ResultData result) { }

        /// <summary>
        /// Copied from the query parameters at the start of each list query so hooks can read it;
        /// as instance state it reflects the last call on this object.
        /// </summary>
        internal bool IsReporting = false;

        /// <summary>
        /// 是否第一次查询
        /// </summary>
        public virtual bool IsFirstQuery()
        {
            return false;
        }

        /// <summary>
        /// 第一次查询时是否需要查询出默认数据
        /// </summary>
        /// <param name="result"></param>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        protected bool FirstDefaultTable(ResultData result, QModel queryParams)
        {
            // With DoQuery false, result becomes IsSuccess true with an empty DataTable and true
            // is returned, which tells the caller to skip the database.
            if (!queryParams.DoQuery)
            {
                result.IsSuccess = true;
                result.Data = new DataTable();
                return true;
            }
            return false;
        }

        #region IBusiness 成员

        /// <summary>
        /// 拿到供Grid组装的分页IPager数据源
        /// </summary>
        /// <returns></returns>
        public abstract IPagerDataSource PageDataSource(QModel queryParams);

        /// <summary>
        /// 查询列表数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public virtual ResultData QueryListData(QModel queryParams, DbHelper db)
        {
            IsReporting = queryParams.IsReporting;
            ResultData result = new ResultData();
            // IsFirstQuery is tested first, so a subclass that returns true always reaches the
            // hook whatever DoQuery holds.
            if (!IsFirstQuery() && FirstDefaultTable(result, queryParams))
            {
                return result;
            }
            // The helper must be assigned before the hook runs because hooks query through DAL;
            // QuerySumData keeps the same order.
            DAL.Db = db;
            QueryListData(queryParams, result);
            return result;
        }
        /// <summary>
        /// 查询汇总数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public IHashObject QuerySumData(QModel queryParams, DbHelper db)
        {
            IHashObject data = new HashObject();
            DAL.Db = db;
            QuerySumData(queryParams, data);
            return data;
        }

        #endregion

        /// <summary>
        /// 查询汇总数据
        /// </summary>
        public virtual void QuerySumData(QModel queryParams, IHashObject data)
        {
        }
    }
}
