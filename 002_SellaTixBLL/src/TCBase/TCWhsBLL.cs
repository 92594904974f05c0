/*
 * Supplies warehouse lists for the grid pager and as a DataTable. The pager's QueryListData takes
 * one of two paths. WMS warehouses come from a remote service through QueryWhsConfig, whose rows
 * are converted to a DataTable. Every other warehouse comes from an edition-specific DAL query
 * with the session user id. QueryWhsConfig fetches every page from the service and fills in code
 * and name from the local ERP warehouse list. QueryData has no WMS branch and always reads the
 * local database.
 */
using Carpa.Web.Script;
using SellaTix.BLL.Report;
using SellaTix.DAL.TCBase;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.TCBase;
using SellaTix.Model.WMS.WhsConfig;
using SellaTix.Utils;
using Newtonsoft.Json;
using StructureMap;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SellaTix.BLL.TCBase
{
    [Pluggable("TCWhs")]
    [AutoCreateDAL]
    public class TCWhsBLL : DbReportBLLParent<TCWhsDAL, TCWhsModel>
    {
        public override void QueryListData(TCWhsModel queryParams, ResultData result)
        {

        }

        public override IPagerDataSource PageDataSource(TCWhsModel queryParams)
        {
            return new GridDbPagerSource<TCWhsModel>(queryParams , QueryListData);
        }

        public override ResultData QueryListData(TCWhsModel queryParams, DbHelper db)
        {
            ResultData re = new ResultData();
            // IsWMSWhs alone chooses between the remote service and the local DAL queries.
            if (queryParams.IsWMSWhs) //WMS仓库
            {
                // Starts at page 1; QueryWhsConfig follows the remaining pages itself, so ds holds
                // every page.
                List<WmsWhsConfigGetResponseInfo> ds = QueryWhsConfig(queryParams,1);
                re.Data = ConvertUtils.ListToDataTable<WmsWhsConfigGetResponseInfo>(ds);
            }
            else
            {
                // Each edition has its own DAL query, and any edition not listed falls through to
                // GetHHWhsList.
                if (DefaultSetting.Product == ERPProduct.FenXiao)
                {
                    re.Data = DAL.GetFenXiaoWhsList(queryParams, SessionManager.UserID, db);
                }
                else if (DefaultSetting.Product == ERPProduct.ValviLixNet)
                {
                    re.Data = DAL.GetValviLixNetWhsList(queryParams, SessionManager.UserID, db);
                }
                else if (DefaultSetting.Product == ERPProduct.Chien || DefaultSetting.Product == ERPProduct.Chienz)
                {
                    re.Data = DAL.GetCaiMaoWhsList(queryParams, SessionManager.UserID, db);
                }
                else if (DefaultSetting.Product == ERPProduct.ValviLixS)
                {
                    re.Data = DAL.GetValviLixSWhsList(queryParams, SessionManager.UserID, db);
                }
                else if (DefaultSetting.Product == ERPProduct.JQ)
                {
                    re.Data = DAL.GetQianFangWhsList(queryParams, SessionManager.UserID, db);
                }
                else
                {
                    re.Data = DAL.GetHHWhsList(queryParams, SessionManager.UserID, db);
                }
            }
            return re;
        }

        /// <summary>
        /// Each call fetches one page of up to 99 rows and recurses for the next while Total
        /// exceeds page*99. For example, Total 250 gives pages 1, 2 and 3: 250&gt;99 and
        /// 250&gt;198, but 250&gt;297 is false. A null or empty list ends the recursion.
        /// </summary>
        public List<WmsWhsConfigGetResponseInfo> QueryWhsConfig(TCWhsModel qm , int page)
        {
            WmsWhsConfigGetEntity entity_obj = new WmsWhsConfigGetEntity();
            entity_obj.Page = page;
            entity_obj.PageSize = 99;
            entity_obj.QueryStr = qm.SearchStr;
            entity_obj.WhsErpID = string.Empty;
            entity_obj.Stt = 1; //只获取正常的仓库
            // The serialized entity is posted to the service method named here together with the
            // company info, and the reply is deserialized back.
            string resHtml = HttpHelper.DoPost(JsonConvert.SerializeObject(entity_obj), "erp.wms.warehouse.get", LoginHelper.GetCompanyInfo(true));
            WmsWhsConfigGetResponse resObj = JsonConvert.DeserializeObject<WmsWhsConfigGetResponse>(resHtml);
            List<WmsWhsConfigGetResponseInfo> szReObj = new List<WmsWhsConfigGetResponseInfo>();
            if (resObj.WmsWhsList != null && resObj.WmsWhsList.Any())
            {
                DbHelper db = new DbHelper(DBManager.ConnectString);
                // The local warehouse list is read once per page, with a default TCWhsModel and a
                // newly built DbHelper.
                ResultData tcWhsRes = new TCWhsBLL().QueryListData(new TCWhsModel(), db);
                DataTable whsCache = tcWhsRes?.Data as DataTable;
                foreach (var whs in resObj.WmsWhsList)
                {
                    if (whsCache != null)
                    {
                        // Rows are matched by comparing the local WhsID as a string with the
                        // remote WhsErpID. An unmatched warehouse keeps the code and name from the
                        // service.
                        var count = whsCache.AsEnumerable().FirstOrDefault(x => x["WhsID"].ToString() == whs.WhsErpID);
                        if (count != null)
                        {
                            whs.WhsCode = count["WhsCode"].ToString();
                            whs.WhsName = count["WhsName"].ToString();
                        }
                    }
                    // Each row carries the service's overall Total, not the size of its page.
                    whs.RowCount = resObj.Total;
                    szReObj.Add(whs);
                }
                if (resObj.Total > page * entity_obj.PageSize)
                {
                    page = page + 1;
                    List<WmsWhsConfigGetResponseInfo> newWhsList = QueryWhsConfig(qm, page);
                    foreach (WmsWhsConfigGetResponseInfo newInfo in newWhsList)
                    {
                        szReObj.Add(newInfo);
                    }
                }
            }
            return szReObj;
        }

        /// <summary>
        /// No WMS branch here, so IsWMSWhs has no effect on this path.
        /// </summary>
        public DataTable QueryData(TCWhsModel queryParams)
        {
            DataTable dt = new DataTable();
            CreateDbHelper(db =>
            {
                // Unlike QueryListData, ValviLixS shares the FZNet query here, so the two paths
                // can give different lists on that edition.
                if (DefaultSetting.Product == ERPProduct.FenXiao)
                {
                    dt = DAL.GetFenXiaoWhsList(queryParams, SessionManager.UserID, db);
                }
                else if (DefaultSetting.Product == ERPProduct.ValviLixNet || DefaultSetting.Product == ERPProduct.ValviLixS)
                {
                    dt = DAL.GetValviLixNetWhsList(queryParams, SessionManager.UserID, db);
                }
                else if (DefaultSetting.Product == ERPProduct.Chien || DefaultSetting.Product == ERPProduct.Chienz)
                {
                    dt = DAL.GetCaiMaoWhsList(queryParams, SessionManager.UserID, db);
                }
                else if (DefaultSetting.Product == ERPProduct.JQ)
                {
                    dt = DAL.GetQianFangWhsList(queryParams, SessionManager.UserID, db);
                }
                else
                {
                    dt = DAL.GetHHWhsList(queryParams, SessionManager.UserID, db);
                }
            });
            return dt;
        }
   }
}
