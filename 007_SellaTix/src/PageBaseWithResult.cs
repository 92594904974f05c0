/*
 * Base page for pages that return `ResultData` to the client. The overloads funnel into three
 * general methods, `Success`, `Failed` and `Error`. `Success` sets `IsSuccess` true and `Failed`
 * sets it false. `Error` also sets `ErrorCode` to -1008 and stores the exception in `ExResult`. In
 * all three, the message goes into `CustomData`, formatted with `args` when any are given.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.Interface;
using SellaTix.Model;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.PageBase;
using SellaTix.Utils;
using System;

namespace SellaTix
{
    [NeedLogin]
    public class PageBaseWithResult<T> : PageBase<T> where T : new()
    {
        public PageBaseWithResult()
            : base()
        { }

        public override void Initialize()
        {
            base.Initialize();
        }

        #region 生成返回对象

        /// <summary>
        /// 生成返回结果
        /// </summary>
        /// <returns></returns>
        protected ResultData Success()
        {
            // Passing null explicitly for the `params` argument makes `args` null, so `message` is
            // returned as it is, without formatting.
            return Success(null, null, null);
        }

        /// <summary>
        /// 生成返回结果
        /// </summary>
        /// <returns></returns>
        protected ResultData Success(Object data)
        {
            return Success(data, null, null);
        }

        /// <summary>
        /// 生成返回结果
        /// </summary>
        /// <returns></returns>
        protected ResultData Success(Object data, string message, params Object[] args)
        {
            // Formatting happens only when both `message` and `args` are non-null. For example,
            // ("{0} rows", 3) gives "3 rows", while ("{0} rows", null) keeps "{0} rows".
            string result = message != null && args != null ? string.Format(message, args) : message;
            return new ResultData { IsSuccess = true, Data = data, CustomData = result };
        }


        /// <summary>
        /// 生成返回结果
        /// </summary>
        /// <returns></returns>
        protected ResultData Failed()
        {
            return Failed(null, null, null);
        }

        /// <summary>
        /// 生成返回结果
        /// </summary>
        /// <returns></returns>
        protected ResultData Failed(Object data)
        {
            return Failed(data, null, null);
        }

        /// <summary>
        /// 生成返回结果
        /// </summary>
        /// <returns></returns>
        protected ResultData Failed(string message)
        {
            // This call leaves `args` empty rather than null, so `message` still goes through
            // `string.Format`. Any braces in it are read as format items.
            return Failed(null, message);
        }

        /// <summary>
        /// 生成返回结果
        /// </summary>
        /// <returns></returns>
        protected ResultData Failed(Object data, string message, params Object[] args)
        {
            string result = message != null && args != null ? string.Format(message, args) : message;
            return new ResultData { IsSuccess = false, Data = data, CustomData = result };
        }

        /// <summary>
        /// 生成返回结果
        /// </summary>
        /// <returns></returns>
        protected ResultData Error(Exception exception)
        {
            return Error(exception, null, null, null);
        }

        /// <summary>
        /// 生成返回结果
        /// </summary>
        /// <returns></returns>
        protected ResultData Error(string message)
        {
            // Resolves to the four-argument overload with null exception and data. `args` is empty
            // here, so the message is passed through `string.Format`.
            return Error(null, null, message);
        }

        /// <summary>
        ///  生成返回结果
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected ResultData Error(Object data)
        {
            return Error(null, data, null, null);
        }


        /// <summary>
        ///  生成返回结果
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected ResultData Error(Object data, string message)
        {
            return Error(null, data, message);
        }

        /// <summary>
        /// 生成返回结果
        /// </summary>
        /// <returns></returns>
        protected ResultData Error(Exception exception, Object data, string message, params Object[] args)
        {
            string result = message != null && args != null ? string.Format(message, args) : message;
            // Every error result carries `ErrorCode` -1008. Callers can tell it apart from a
            // `Failed` result, which leaves `ErrorCode` unset.
            return new ResultData { IsSuccess = false, ErrorCode = -1008, Data = data, CustomData = result, ExResult = exception };
        }

        #endregion 生成返回对象

    }

}
