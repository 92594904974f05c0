/*
 * Serves the system-parameter screen. It reads the parameter set through an ISysSetDAL from
 * DataAccessFactory, and it saves the main and other settings after checking them against the
 * cached values in SysConfig.ConfigData. It also builds option lists such as numbered custom field
 * names. Shop lists come from a remote call whose JSON reply is deserialized into EShopInfo items,
 * and GetEShopList, GetAlEShopList and Save all reuse GetEShop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SellaTix.Model.SysSet;
using SellaTix.Model.Model;
using Newtonsoft.Json.Linq;
using Carpa.Web.Script;
using SellaTix.Model.Enumeration;
using SellaTix.DAL;
using SellaTix.Interface;
using SellaTix.Utils;
using SellaTix.Interface.SysSet;
using SellaTix.DAL.SysSet;
using System.Data;
using SellaTix.Model.Response.EShop;
using SellaTix.Model.Entity.EShop;
using StructureMap;

namespace SellaTix.BLL.SysSet
{
    [Pluggable("SysSet")]
    [AutoCreateDAL]
    public class SysSetBLL : BLLParent<SysSetDAL>, ISysSetBLL<SysSetGridModel>
    {
        #region 系统参数后台服务端
        /// <summary>
        /// 查询列表
        /// </summary>
        /// <returns></returns>
        public IHashObject QueryListData()
        {
            // data starts as an empty HashObject and is replaced by the DAL result, so
            // SysConfig.GetDbData sees null only if the DAL returns null.
            IHashObject data = new HashObject();
            CreateDbHelper<ISysSetDAL>(delegate(DbHelper db, ISysSetDAL dal)
            {
                data = dal.QueryListData();
            }, () => { return DataAccessFactory.CreateDAL<ISysSetDAL>(); });
            return data;
        }
        #endregion

        #region 获得配置参数值
        /// <summary>
        /// 获取配置参数值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int GetConfigValue(string key)
        {
             return 0;
        }
        #endregion

        #region 获取淘宝店铺名称，编码
        /// <summary>
        /// 获取淘宝店铺名称，编码
        /// </summary>
        /// <returns>符合条件的记录集</returns>
        public DataTable GetEShopList()
        {
            List<EShopInfo> data = GetEShop();
            return ConvertUtils.ListToDataTable(data);
        }

        /// <summary>
        /// 获得EShop数据
        /// </summary>
        /// <returns></returns>
        private List<EShopInfo> GetEShop()
        {
            EShopGetEntity entity = new EShopGetEntity();
            // Only the first page of up to 499 shops is requested.
            entity.Page = 1;
            entity.PageSize = 499;
            EShopGetResponse response = new EShopGetResponse();
            try
            {
                response = StringHelper.DeserializeJson<EShopGetResponse>(HttpHelper.DoPost(StringHelper.SerializeJson(entity), "erp.eshop.get", LoginHelper.GetCompanyInfo(true)));
            }
            catch (Exception ex)
            {
                // A failed call or parse is logged and swallowed, and the method then returns
                // EShops of the freshly built response instead of throwing; the result is null if
                // deserialization itself returned null.
                Carpa.Logging.Log.Error(ex.Message + ex.StackTrace);
            }
            return response?.EShops ?? null;
        }
        #endregion

        #region 是否开启官方淘宝功能
        /// <summary>
        /// 是否开启官方淘宝功能
        /// </summary>
        /// <returns>符合条件的记录集</returns>
        public bool IsShowAl()
        {
            // Starts as true and is overwritten with the DAL's answer inside the helper.
            bool isShow = true;
            CreateDbHelper(delegate(DbHelper db)
            {
                isShow = DAL.IsShowAl();
            });
            return isShow;
        }
        #endregion

        #region 获得自定义字段列表
        /// <summary>
        /// 获得自定义字段列表
        /// </summary>
        /// <returns>符合条件的记录集</returns>
        public string GetCustomBillFields()
        {
            string customBillField = "FreeDom";
            List<string> ls = new List<string>();
            // i runs from 1 to 16, and PadLeft gives FreeDom01 to FreeDom16. The Select then
            // numbers them, so the result is 1=FreeDom01,2=FreeDom02,...,16=FreeDom16, because the
            // captured index goes up once per item as string.Join enumerates.
            for (int i = 1; i < 17; i++)
            {
                string strFieldName = customBillField + i.ToString().PadLeft(2, '0');
                ls.Add(strFieldName);
            }
            int index = 1;
            return string.Join(",", ls.Select(x => index++ + "=" + x));
        }
        #endregion
        /// <summary>
        /// 获得erp自定义字段列表
        /// </summary>
        /// <returns>符合条件的记录集</returns>
        public string GetCustomOrderFields()
        {
            string customBillField = "自定义字段";
            List<string> ls = new List<string>();
            // Same pattern with 13 items and no zero padding: 1=<label>1 through 13=<label>13,
            // where the label is the literal above.
            for (int i = 1; i < 14; i++)
            {
                ls.Add(string.Format("{0}{1}", customBillField, i));
            }
            int index = 1;
            return string.Join(",", ls.Select(x => index++ + "=" + x));
        }

        #region 分销获得账号列表
        public DataTable GetAccountList()
        {
            // For any other product value, an empty table is returned without opening a database
            // helper.
            if (DefaultSetting.Product != ERPProduct.FenXiao) return new DataTable();//不是分销产品，则不执行sql
            DataTable dt = new DataTable();
            CreateDbHelper<FenXiaoSysSetDAL>(delegate(DbHelper db, FenXiaoSysSetDAL dal)
            {
                if (dal != null)
                {
                    dt = dal.GetAccountList();
                }
            }, () => { return new FenXiaoSysSetDAL(); });
            return dt;
        }
        #endregion
        /// <summary>
        /// 获取阿里巴巴的数据
        /// </summary>
        /// <returns>符合条件的记录集</returns>
        public DataTable GetAlEShopList()
        {
            List<EShopInfo> datalist = GetEShop();
            // Keeps shops whose EShopType equals the literal exactly; a null shop list stays null
            // and is passed on to ListToDataTable.
            datalist = datalist != null ? datalist.Where(a =>a.EShopType=="阿里巴巴" ).ToList() : null;
            return ConvertUtils.ListToDataTable(datalist);
        }
        #region 系统参数后台服务
        /// <summary>
        /// 保存其他数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ResultData SaveOther(SysSetGridModel model)
        {
            ResultData result = new ResultData();
            CreateDbHelper(delegate(DbHelper db)
            {
                // Reads the cached configuration: enabling OpenWMS is refused while the cached
                // SaleBillType is SellOrder.
                if (model.OpenWMS == 1 && SysConfig.ConfigData.SaleBillType == (int)SaleBillType.SellOrder)
                {
                    throw new CallaRaException("销售订单和WMS不能同时开启，同时开启可能会导致订单重复发货！");
                }
                DAL.SaveOther(model);
                result.IsSuccess = true;
            });

            return result;
        }
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ResultData Save(SysSetGridModel model)
        {
            ResultData result = new ResultData();
            CreateDbHelper(delegate(DbHelper db)
            {
                List<EShopInfo> shops = GetEShop();
                // If model.AlShopID is "12" and a shop's EShopID prints as "12", that shop's name
                // is copied into AlShopName. With no match or no shop list, the model keeps its
                // submitted values.
                EShopInfo als = shops != null ? shops.FirstOrDefault(a => a.EShopID.ToString() == model.AlShopID) : null;
                if (als != null)
                {
                    model.AlShopName = als.EShopName;
                    model.AlShopID = als.EShopID.ToString();
                }
                //验证WMS订单合并不受限制
                if (SysConfig.ConfigData.CombineQqd != 1 && SysConfig.ConfigData.OpenWMS == 1 && model.SaleBillType == (int)SaleBillType.SellOrder)
                {
                    // Thrown when the cached CombineQqd is not 1 and the cached OpenWMS is 1 while
                    // the model selects SellOrder; a CombineQqd of 1 lifts the restriction.
                    throw new CallaRaException("销售订单和WMS不能同时开启，同时开启可能会导致订单重复发货！");
                }
                DAL.SaveData(model);
                result.IsSuccess = true;
            });

            return result;
        }
        #endregion

        /// <summary>
        /// 获得配置参数值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public IHashObject GetConfigValue(string[] key)
        {
            return new HashObject();
        }

    }
}
