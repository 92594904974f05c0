/*
 * Exposes a session-enabled, login-required web service that checks whether one base record
 * matches a given filter, covering employees, business types, warehouses, logistics, card aliases,
 * operators, accounts, price types, goods and shops. Each web method builds the matching
 * business-layer object, passes the caller's query model to its QueryData, and hands the resulting
 * table to TableToObject. That helper returns a single hash object only when exactly one row comes
 * back, so callers get either an exact match or null. No state is kept between calls.
 */
using System.Data;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL.Base.BType;
using SellaTix.BLL.Base.Operator;
using SellaTix.BLL.TCBase;
using SellaTix.Model.Base.BType;
using SellaTix.Model.Base.Operator;
using SellaTix.Model.TCBase;


namespace SellaTix.TCBase
{
    /// <summary>
    /// 自定义URL工具类
    /// </summary>
    [WebService(EnableSession = true),NeedLogin]
    public class CustomUtils
    {
        /// <summary>
        /// 将有且仅有一行的Table转为HashObject
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private IHashObject TableToObject(DataTable dt)
        {
            // Null tables, empty tables and tables with two or more rows all fall through to null,
            // so "not found" and "ambiguous" look the same to the caller; a count of exactly 1 is
            // the only case that converts.
            if (dt != null && dt.Rows.Count == 1)
            {
                // The sole row is turned into a hash object by DbHelper.DataRowToObject, so the
                // client receives that row's columns as keys.
                return DbHelper.DataRowToObject(dt.Rows[0]);
            }
            return null;
        }

        /// <summary>
        /// 校验职员档案是否存在
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject ExactEmp(TCEmployeeModel model)
        {
            TCEmployeeBLL bll = new TCEmployeeBLL();
            return TableToObject(bll.QueryData(model));
        }

        /// <summary>
        /// 校验往来类型是否存在
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject ExactBType(TCBTypeModel model)
        {
            TCBTypeBLL bll = new TCBTypeBLL();
            return TableToObject(bll.QueryData(model));
        }

        /// <summary>
        /// 校验仓库档案是否存在
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject ExactWhs(TCWhsModel model)
        {
            TCWhsBLL bll = new TCWhsBLL();
            return TableToObject(bll.QueryData(model));
        }

        /// <summary>
        /// The logistics check follows the same path: the model's filters go to QueryData, and only
        /// a one-row result becomes the returned object.
        /// </summary>
        [WebMethod]
        public IHashObject ExactLogist(LogistSelectModel model)
        {
            LogistSelectBLL bll = new LogistSelectBLL();
            return TableToObject(bll.QueryData(model));
        }
        /// <summary>
        /// 校验员工拓展信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject ExactCardAlias(TCCardAliasModel model)
        {
            TCCardAliasBLL bll = new TCCardAliasBLL();
            return TableToObject(bll.QueryData(model));
        }
        /// <summary>
        /// Operator lookups take an OperatorDbQueryModel rather than a TC-prefixed model, but the
        /// result is still reduced to one row or null.
        /// </summary>
        [WebMethod]
        public IHashObject ExactOperator(OperatorDbQueryModel model)
        {
            TCOperatorBLL bll = new TCOperatorBLL();
            return TableToObject(bll.QueryData(model));
        }
        [WebMethod]
        public IHashObject ExactFinance(TCAccountModel model)
        {
            TCAccountBLL bll = new TCAccountBLL();
            return TableToObject(bll.QueryData(model));
        }
        [WebMethod]
        public IHashObject ExactPriceType(TCPriceTypeModel model)
        {
            TCPriceTypeBLL bll = new TCPriceTypeBLL();
            return TableToObject(bll.QueryData(model));
        }
        [WebMethod]
        public IHashObject ExactGoods(TCGoodsModel model)
        {
            TCGoodsBLL bll = new TCGoodsBLL();
            return TableToObject(bll.QueryData(model));
        }

        [WebMethod]
        public IHashObject ExactShop(TCShopModel model)
        {
            TCShopBLL bll = new TCShopBLL();
            return TableToObject(bll.QueryData(model));
        }
    }
}
