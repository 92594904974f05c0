/*
 * Lists WMS warehouse configurations for a grid by asking the remote erp.wms.warehouse.get method
 * rather than querying the database. QueryListData calls QueryWhsConfig and turns the list into a
 * DataTable. It then adds an action-links column and an on/off image column for Stt. When no
 * search text is given, QueryWhsConfig also stores the returned configs locally. It overlays each
 * item's code and name with those of the matching local warehouse. Saving goes to a remote method,
 * and the authorisation url is asked from WmsAccountSyncBLL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SellaTix.DAL.Wms.Whs;
using SellaTix.Model.WMS.WhsConfig;
using SellaTix.Model.Model;
using System.Data;
using SellaTix.Utils;
using Newtonsoft.Json;
using Carpa.Web.Script;
using SellaTix.Model.WMS;
using SellaTix.Model.Entity.Whs;
using SellaTix.Model.TCBase;
using SellaTix.BLL.TCBase;

namespace SellaTix.BLL.Wms
{
    [StructureMap.Pluggable("WmsWhsConfig")]
    [AutoCreateDAL]
    public class WmsWhsConfigBLL : BLL.Report.SpReportBLLParent<DAL.Wms.Whs.WmsWhsConfigDAL, WmsWhsConfigQueryModel>
    {
        //改为从接口查询
        public override void QueryListData(WmsWhsConfigQueryModel queryParams, ResultData result)
        {
            var dataList = QueryWhsConfig(queryParams);
            var dt = ConvertUtils.ListToDataTable<WmsWhsConfigGetResponseInfo>(dataList);
            CreateBaseHandle(dt);
            //新增状态列
            SetImage(dt, new string[] { "Stt" });
            result.Data = dt;
        }

        public override bool IsFirstQuery()
        {
            return true;
        }

        public IEnumerable<WmsWhsConfigGetResponseInfo> QueryWhsConfig(WmsWhsConfigQueryModel qm)
        {
            // Page number, page size and filters come straight from the query model, so the remote
            // service does the paging.
            var getEntity = new WmsWhsConfigGetEntity()
            {
                Page = qm.PageNo,
                PageSize = qm.PageSize,
                QueryStr = qm.SearchStr,
                WhsErpID = qm.WhsErpID,
                Stt = qm.Stt
            };

            var retContent = HttpHelper.DoPost(JsonConvert.SerializeObject(getEntity)
              , "erp.wms.warehouse.get"
              , LoginHelper.GetCompanyInfo(true));
            var ret = JsonConvert.DeserializeObject<WmsWhsConfigGetResponse>(retContent);

            #region 增加查询替换
            
            // The local save and overlay run only when the reply has at least one item. A null
            // list falls through to an empty result.
            if (ret.WmsWhsList?.Any() ?? false)
            {
                ResultData queryRrl=  null;

                using (DbHelper dbhelper = new DbHelper(DBManager.ConnectString))
                {
                    //添加通用仓库，后面的WMS渠道仓库只是用来授权用的，不会 保存
                    if (string.IsNullOrWhiteSpace(qm.SearchStr))
                    { 
                        // Configs are stored only on an unfiltered query, so a search result,
                        // which may be a subset, is not saved.
                        new WmsWhsConfigDAL(dbhelper).SaveWhsConfig(ret.WmsWhsList);
                    }
                    // All local warehouses are loaded with default parameters. They are matched by
                    // comparing WhsID with each item's WhsErpID as strings.
                    queryRrl = new TCWhsBLL().QueryListData(new TCWhsModel(), dbhelper);
                }

                var dt = queryRrl?.Data as DataTable;

                foreach (var item in ret.WmsWhsList)
                {
                    if (dt != null)
                    {
                        var dr = dt.AsEnumerable().FirstOrDefault(x => x["WhsID"].ToString() == item.WhsErpID);
                        if (dr != null)
                        {
                            // Items with no local match keep the code and name sent by the
                            // service.
                            item.WhsCode = dr["WhsCode"].ToString();
                            item.WhsName = dr["WhsName"].ToString();
                        }
                    }
                    // Every item gets the same RowCount, the reply's Total, whether or not a local
                    // match was found.
                    item.RowCount = ret.Total;
                }
            }
            #endregion

            return ret.WmsWhsList ?? Enumerable.Empty<WmsWhsConfigGetResponseInfo>();
        }


        public void CreateBaseHandle(DataTable dt)
        {
            //设置基础列
            dt.Columns.Add("BaseHandle", typeof(string));
            foreach (DataRow dr in dt.Rows)
            {
                List<DynamicColumnModel> listDynamic = new List<DynamicColumnModel>();
                AddDynamicItem(new DynamicColumnModel() { Title = "修改" }, ref listDynamic);

                AddDynamicItem(new DynamicColumnModel() { Title = "删除" }, ref listDynamic);

                //绑定WMS系统的时候可以进行渠道授权
                if (int.Parse(dr["WmsTypeID"].ToString()) == 3)
                {
                    AddDynamicItem(new DynamicColumnModel() { Title = "授权" }, ref listDynamic);
                }

                // Every row gets edit and delete links, and only rows of type 3 also get the
                // authorise link.
                dr["BaseHandle"] = PageUtils.CreateDynamicColumn(listDynamic);

            }
        }

        /// <summary>
        /// 将是否转换成1图片
        /// </summary>
        /// <param name="dt"></param>
        public void SetImage(DataTable dt, string[] imageFields)
        {
            foreach (var field in imageFields)
            {
                // For the field Stt, the new column is SttImage.
                var newColumnName = string.Format("{0}Image", field);
                dt.Columns.Add(new DataColumn()
                {
                    ColumnName = newColumnName,
                    DataType = typeof(string)
                });
                foreach (DataRow dr in dt.Rows)
                {

                    // True maps to the On image and false to the Off image. Convert.ToBoolean
                    // throws on DBNull and on strings other than True or False.
                    dr[newColumnName] = Convert.ToBoolean(dr[field]) ? "Image/Button/Common/On.png" : "Image/Button/Common/Off.png";

                }
            }
        }

        public void AddDynamicItem(DynamicColumnModel dynamicItem, ref List<DynamicColumnModel> listDynamic)
        {
            listDynamic.Add(dynamicItem);
        }

       public WmsWhsConfigResponse  SaveWmsWhsConfig(WmsWhsConfigEntity wmsWhsConfigEntity)
        {
            var retContent = HttpHelper.DoPost(JsonConvert.SerializeObject(wmsWhsConfigEntity)
                 , "erp.wms.warehouse.synchronize"
                 , LoginHelper.GetCompanyInfo(true));
            return JsonConvert.DeserializeObject<WmsWhsConfigResponse>(retContent);
        }

        /// <summary>
        /// 仓库授权地址: the authorisation url of the warehouse's WMS account, asked for as the account page does.
        /// </summary>
        public ResultData GetAuthUri(WmsWhsConfigInfo config)
        {
            // Only WmsAccountID is copied from the config, so the url depends on the account alone
            // and not on the warehouse.
            return new WMS.AccountSync.WmsAccountSyncBLL().Auth(new Model.WMS.Account.WMSAccountSyncInfo { WMSAccountID = config.WmsAccountID });
        }
    }
}
