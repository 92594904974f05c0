/*
 * Serves the warehouse-settings grid: it loads either storage-area lists or warehouse lists, and
 * it saves area records through the DAL supplied by its report base class. Each list query
 * branches first on queryParams.Type, where 2 means areas and any other value means warehouses. It
 * then branches on DefaultSetting.Product, which picks one DAL query variant and falls back to the
 * HH query. The two QueryListData overloads share that dispatch. One fills a caller's ResultData
 * with no DbHelper; the other builds its own result over a given DbHelper so PageDataSource can
 * page it.
 */
using SellaTix.BLL.Report;
using SellaTix.DAL.SysInfo;
using SellaTix.DAL.SysSet;
using SellaTix.DAL.Wms;
using SellaTix.DAL.Wms.Whs;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.WMS;
using SellaTix.Utils;
using Carpa.Web.Script;
using StructureMap;
using System;
using System.Web;

namespace SellaTix.BLL.Wms
{
    /// <summary>
    /// StructureMap registers this class under the plugin name WhsSetArea.
    /// </summary>
    [PluggableAttribute("WhsSetArea")]
    /// <summary>
    /// 仓库设置-库区设置业务处理类
    /// </summary>
    [AutoCreateDAL]
    public class WhsSetAreaBLL : DbReportBLLParent<WhsSetAreaDAL, WhsQueryModel>
    {
        /// <summary>
        /// 查询列表
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="result"></param>
        public override void QueryListData(WhsQueryModel queryParams, ResultData result)
        {
            //查询库区数据
            if (queryParams.Type == 2)
            {
                // In the area branch the product setting picks the DAL query. Two product values
                // share the CM query, and any product not listed gets the HH query.
                if (DefaultSetting.Product == ERPProduct.亿达ERP)
                {
                    result.Data = DAL.QueryFXStockListData(queryParams, null);
                }
                else if (DefaultSetting.Product == ERPProduct.华旺)
                {
                    result.Data = DAL.QueryFZNNETStockListData(queryParams, null);
                }
                else if (DefaultSetting.Product == ERPProduct.FoolShare)
                {
                    // This product uses the FZS query for areas but shares the FZNNET query for
                    // warehouses below.
                    result.Data = DAL.QueryFZSStockListData(queryParams, null);
                }
                else if (DefaultSetting.Product == ERPProduct.仓妹 || DefaultSetting.Product == ERPProduct.仓妹欧朋瑞)
                {
                    result.Data = DAL.QueryCMStockListData(queryParams, null);
                }
                else if (DefaultSetting.Product == ERPProduct.千丰定制)
                {
                    result.Data = DAL.QueryQFStockListData(queryParams, null);
                }
                else
                {
                    result.Data = DAL.QueryHHStockListData(queryParams, null);
                }
            }
            //查询仓库数据
            else
            {
                // The warehouse branch has fewer variants than the area branch. Products with
                // their own area query, such as the CM and QF ones, get the HH warehouse query
                // here.
                if (DefaultSetting.Product == ERPProduct.亿达ERP)
                {
                    result.Data = DAL.QueryFXWhsListData(queryParams, null);
                }
                else if (DefaultSetting.Product == ERPProduct.华旺 || DefaultSetting.Product == ERPProduct.FoolShare)
                {
                    result.Data = DAL.QueryFZNNETWhsListData(queryParams, null);
                }

                else
                {
                    result.Data = DAL.QueryHHWhsListData(queryParams, null);
                }
            }
        }
        /// <summary>
        /// 列表数据源设为分页数据源
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public override IPagerDataSource PageDataSource(WhsQueryModel queryParams)
        {
            // The pager gets QueryListData as a method group, so C# binds the overload that
            // matches the pager's delegate type.
            return new GridDbPagerSource<WhsQueryModel>(queryParams, QueryListData);
        }

        /// <summary>
        /// 查询列表
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="db"></param>
        public override ResultData QueryListData(WhsQueryModel queryParams, DbHelper db)
        {
            // Uses the same dispatch as the other overload, but every DAL call receives the
            // caller's db, and the result is created here and returned.
            var result = new ResultData();
            //查询库区数据
            if (queryParams.Type == 2)
            {
                if (DefaultSetting.Product == ERPProduct.亿达ERP)
                {
                    result.Data = DAL.QueryFXStockListData(queryParams, db);
                }
                else if (DefaultSetting.Product == ERPProduct.华旺)
                {
                    result.Data = DAL.QueryFZNNETStockListData(queryParams, db);
                }
                else if (DefaultSetting.Product == ERPProduct.FoolShare)
                {
                    result.Data = DAL.QueryFZSStockListData(queryParams, db);
                }
                else if (DefaultSetting.Product == ERPProduct.仓妹 || DefaultSetting.Product == ERPProduct.仓妹欧朋瑞)
                {
                    result.Data = DAL.QueryCMStockListData(queryParams, db);
                }
                else if (DefaultSetting.Product == ERPProduct.千丰定制)
                {
                    result.Data = DAL.QueryQFStockListData(queryParams, db);
                }
                else
                {
                    result.Data = DAL.QueryHHStockListData(queryParams, db);
                }
            }
            //查询仓库数据
            else
            {
                if (DefaultSetting.Product == ERPProduct.亿达ERP)
                {
                    result.Data = DAL.QueryFXWhsListData(queryParams, db);
                }
                else if (DefaultSetting.Product == ERPProduct.华旺 || DefaultSetting.Product == ERPProduct.FoolShare)
                {
                    result.Data = DAL.QueryFZNNETWhsListData(queryParams, db);
                }

                else
                {
                    result.Data = DAL.QueryHHWhsListData(queryParams, db);
                }
            }
            return result;
        }

        public void SaveAreaInfo(WhsAreaModel areaInfo)
        {
            // CreateDbHelper supplies the DbHelper the save runs on, and the area model is passed
            // to the DAL as it was received.
            CreateDbHelper(db =>
            {
                DAL.SaveAreaInfo(areaInfo, db);
            });

        }

    }
}
