/*
 * Builds a card list for one e-shop from MemberShipCfgBLL.GetCardList rather than from its DAL,
 * filters it in memory and returns it as a DataTable. QueryData and the DbHelper overload each
 * create a fresh ResultData and call the void QueryListData, which does all the work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Carpa.Web.Script;
using SellaTix.DAL.TCBase;
using SellaTix.Model;
using SellaTix.Model.TCBase;
using StructureMap;
using Carpa.Web;
using SellaTix.Interface.TCBase;
using System.Data;
using SellaTix.BLL.Report;
using SellaTix.Model.Model;
using SellaTix.BLL.MemberIntegral;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Response.Customer;
using SellaTix.Utils;

namespace SellaTix.BLL.TCBase
{
    [Pluggable("TCCardAlias")]
    public class TCCardAliasBLL : DbReportBLLParent<TCAccountDAL, TCCardAliasModel>
    {
        /// <summary>
        /// 分页数据源
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public override IPagerDataSource PageDataSource(TCCardAliasModel queryParams)
        {
            return new GridDbPagerSource<TCCardAliasModel>(queryParams, QueryListData);
        }

        /// <summary>
        /// 查询准备数据（纯后台代码）
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public override ResultData QueryListData(TCCardAliasModel queryParams, DbHelper db)
        {
            var rs = new ResultData();
            QueryListData(queryParams, rs);
            return rs;
        }

        /// <summary>
        /// 列表数据查询（需要注意所有需要对查询参数进行再处理，来满足ResultData结果的，都不要对queryParams产生影响，而需要拷贝一个出来处理有些bll处理后，怕影响下次列表查询）
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public DataTable QueryData(TCCardAliasModel queryParams)
        {
            ResultData rs = new ResultData();
            QueryListData(queryParams, rs);
            return rs.Data as DataTable;
        }
        public override void QueryListData(TCCardAliasModel queryParams, Model.Model.ResultData result)
        {
            // Returns early when there is no e-shop (EShopID zero or negative) or no cards,
            // leaving result.Data untouched. QueryData's as-cast then yields null unless Data
            // already held a DataTable.
            if (queryParams.EShopID <= 0)
            {
                return;
            }
            IList<ScrmCardResult> list =
                new MemberShipCfgBLL().GetCardList(queryParams.EShopID, EShopType.Retail);
            if (list == null || !list.Any())
            {
                return;
            }
            // When both strings are set, both filters run, so a card must match each one. For
            // example, ExactSearchStr "VIP" with SearchStr "Gold" keeps a card named "VIP Gold"
            // but drops a card named "VIP" whose alias lacks "Gold". Contains here is ordinal and
            // case-sensitive.
            if (!string.IsNullOrEmpty(queryParams.ExactSearchStr))
            {
                list = list.Where(a => a.Name.Contains(queryParams.ExactSearchStr) || a.CardAlias.Contains(queryParams.ExactSearchStr)).ToList();
            }
            if (!string.IsNullOrEmpty(queryParams.SearchStr))
            {
                list = list.Where(a => a.Name.Contains(queryParams.SearchStr) || a.CardAlias.Contains(queryParams.SearchStr)).ToList();

            }
            var multi = ConvertUtils.ListToDataTable(list);
            // The extra Multi column is an int defaulting to 0, so every row reads 0 there,
            // including rows already in the table.
            DataColumn column = new DataColumn("Multi",typeof(int));
            column.DefaultValue = 0;
            multi.Columns.Add(column);
            result.Data = multi;
        }
    }
}
