/*
 * Lists logistics entries from the local database and refreshes them from the remote
 * "erp.logist.get" API. PageDataSource, QueryListData and QueryData all read through
 * DAL.GetLogistList. UpdateLogistInfo fetches the remote list, carries each local StartCode onto
 * the matching remote entry, and writes the merged list back with DAL.UpdateLogistInfo.
 */
using Carpa.Web.Script;
using SellaTix.BLL.Report;
using SellaTix.DAL;
using SellaTix.DAL.Base.BType;
using SellaTix.Model.Base.BType;
using SellaTix.Model.Entity.BType;
using SellaTix.Model.Model;
using SellaTix.Model.Response.BType;
using SellaTix.Utils;
using StructureMap;
using System.Data;

namespace SellaTix.BLL.Base.BType
{
    [Pluggable("TCLogistSelect")]
    [AutoCreateDAL]
    public class LogistSelectBLL : DbReportBLLParent<LogistSelectDAL, LogistSelectModel>
    {
        public override void QueryListData(LogistSelectModel queryParams, ResultData result)
        {
        }

        /// <summary>
        /// 数据源绑定
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public override IPagerDataSource PageDataSource(LogistSelectModel queryParams)
        {
            // The grid pager is handed QueryListData as its loader, so paged reads go through
            // DAL.GetLogistList.
            return new GridDbPagerSource<LogistSelectModel>(queryParams, QueryListData);
        }

        public override ResultData QueryListData(LogistSelectModel queryParams, DbHelper db)
        {
            ResultData rd = new ResultData();
            rd.Data = DAL.GetLogistList(queryParams, db);
            return rd;
        }

        public ResultData UpdateLogistInfo()
        {
            var re = new ResultData();
            // The request body is an empty LogistGetEntity, and the remote entries come back in
            // Logists.
            LogistGetResponse response = HttpHelper.DoPost(new LogistGetEntity().SerializeJson(), "erp.logist.get", LoginHelper.GetCompanyInfo(true)).DeserializeJson<LogistGetResponse>();
            // The local update runs when the call returned code 0 or any entries; otherwise
            // IsSuccess is false and nothing is written.
            if (response.Code == 0 || response.Logists.Count > 0)
            {
                CreateDbHelper(db =>
                {
                    DataTable dt = DAL.GetLogistList(new LogistSelectModel(), db);
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Entries are matched by LogistBTypeCode, and the local StartCode
                        // overwrites the remote one; remote entries with no local row keep the
                        // remote value.
                        if (response.Logists.Exists(c => c.LogistBTypeCode == dr["LogistBTypeCode"].ToString()))
                        {
                            response.Logists.Find(c => c.LogistBTypeCode == dr["LogistBTypeCode"].ToString()).StartCode = dr["StartCode"].ToString();
                        }
                    }
                    // Every remote entry is written, not only the ones matched to a local row.
                    DAL.UpdateLogistInfo(response.Logists);
                    re.IsSuccess = true;
                });
            }
            else
            {
                re.IsSuccess = false;
            }
            return re;
        }

        public DataTable QueryData(LogistSelectModel queryParams)
        {
            DataTable dt = new DataTable();
            CreateDbHelper(db =>
            {
                dt = DAL.GetLogistList(queryParams, db);
            });
            return dt;
        }
    }
}
