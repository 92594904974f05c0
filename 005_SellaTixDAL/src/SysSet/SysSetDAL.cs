/*
 * Reads and saves the plugin's system settings. These cover per-shop bill-creation rows in
 * Plu_SS_BillCreateCfg, name/value rows in Plu_SS_SysCfg, and the PluInUrl entry in
 * Plu_SS_SysInfo. Selected settings are also copied into the ERP's own tables: WdShopConfig and
 * WdShopBaseInfo for the FenXiao product, and ERPConfig for XiaoWei and XiaoLong. QueryListData
 * reads three result sets and merges them into one IHashObject. On that read, flag-style enum
 * groups stored as one 0/1 row per enum field are regrouped into lists of selected values.
 * SaveData and SaveOther reverse this inside one Db transaction, rebuilding those per-field rows.
 * Every SQL call depends on the shared Db helper: its parameters must be added before the Execute
 * call that uses them, and all writes share the transaction opened by the public save methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Carpa.Logging;
using Carpa.Web.Script;
using StructureMap;
using SellaTix.Interface.SysSet;
using SellaTix.Model;
using SellaTix.Model.Model;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using Newtonsoft.Json;
using SellaTix.Model.Enumeration;

namespace SellaTix.DAL.SysSet
{
    /// <summary>
    /// Registered with StructureMap under the "LorveVia" name. ISysSetDAL resolves to this class
    /// only when that instance name is requested.
    /// </summary>
    [Pluggable("LorveVia")]
    public class SysSetDAL : DALParent, ISysSetDAL
    {
        #region 系统设置
        /// <summary>
        /// Returns three statements in one batch. In order, they yield the bill-creation rows with
        /// joined customer, goods, account and price-type names, every Plu_SS_SysCfg row, and the
        /// PluInUrl row of Plu_SS_SysInfo. QueryListData reads the results by position, so
        /// reordering the statements changes which table feeds which part of the result. The
        /// PRTypeID '0000' case returns a fixed label because that id has no matching
        /// xw_p_pricetype row.
        /// </summary>
        protected virtual string GetQuerySql()
        {
            const string sql = @"SELECT A.*,B.bfullname AS BTypeName,C.pfullname AS GoodsName,D.afullname AS FinanceName,CASE WHEN A.PRTypeID='0000' THEN '网店商品单价' ELSE  E.PRDisName END PRDisName FROM Plu_SS_BillCreateCfg A
                           LEFT JOIN btype B ON A.BTypeID=B.btypeid
                           LEFT JOIN ptype C ON A.GoodsID=C.ptypeid 
                           LEFT JOIN atype D ON A.FinanceID=D.atypeid
                           LEFT JOIN xw_p_pricetype E ON A.PRTypeID=E.PRTypeId ;
                           SELECT * FROM Plu_SS_SysCfg b ;
                           SELECT * FROM dbo.Plu_SS_SysInfo WHERE InfoName='PluInUrl' ;";
            return sql;
        }

        /// <summary>
        /// Builds one hash holding every setting. Keys are BillCreateConfig (the list of rows), one
        /// list per flag enum group, one decoded object per logistic-return key, and every other
        /// CfgName or InfoName with its raw database value. If a query returns no rows, its keys
        /// are simply absent rather than empty.
        /// </summary>
        public IHashObject QueryListData()
        {
            // Checked before any SQL runs, so a missing helper fails with a message instead of a
            // null reference deeper in the call.
            if (Db == null)
                throw new Exception("查询失败，原因：DbHelper不可用！");

            string sql = GetQuerySql();
            // GetQuerySql is virtual, so a derived class that returns no SQL gets an empty hash
            // rather than an executed empty batch.
            if (string.IsNullOrEmpty(sql))
            {
                return new HashObject();
            }
            IHashObject ret = new HashObject();
            // The result is used as a sequence of tables in statement order. The tables are picked
            // out by position with FirstOrDefault, Skip(1) and Skip(2).
            var ds = Db.ExecuteSQLEx(sql);
            if (ds.Count() > 0)
            {
                var dt = ds.FirstOrDefault();
                if (dt != null && dt.Rows?.Count > 0)
                {
                    // For FenXiao, the price-type name from the SQL join is replaced before the
                    // conversion, so the list carries the PriceType enum's display text instead.
                    if (DefaultSetting.Product == ERPProduct.FenXiao)
                    {
                        HandleFenXiaoData(dt);
                    }
                    ret["BillCreateConfig"] = ConvertUtils.DataTableToList<BillCreateConfig>(dt);
                }
                // The second table holds Plu_SS_SysCfg. The PluInUrl table is read inside this
                // branch, so PluInUrl is returned only when Plu_SS_SysCfg has at least one row.
                dt = ds.Skip(1).Take(1).SingleOrDefault();
                if (dt != null && dt.Rows?.Count > 0)
                {
                    var BillCreateSummary = new List<BillCreateSummary>();//单据生成汇总维度
                    var BillCreateHandleWay = new List<BillCreateHandleWay>();//单据生成处理方式
                    var BaseSyncWay = new List<BaseSyncWay>();//基础资料同步
                    var StockSyncWay = new List<StockSyncWay>();
                    var WMSBuyerRemark = new List<WMSBuyerRemark>();
                    var WMSSalerRemark = new List<WMSSalerRemark>();
                    var inStock = new List<InStockRemark>();
                    var outStock = new List<OutStockRemark>();
                    // These two config names store JSON rather than a 0/1 flag or a plain value,
                    // so they need their own branch below.
                    string[] logisticReturnTypes = new string[]
                    {
                        "LogisticReturn_SaleBill",
                        "LogisticReturn_SaleOrder"
                    };
                    // Each row goes to the first group whose enum has a field named by CfgName, so
                    // the order of the checks decides the winner if two enums share a field name.
                    // In these groups CfgValue must parse as an integer, because Convert.ToInt32
                    // throws on other text. Only rows equal to 1 are kept, so each list holds just
                    // the selected fields. For example, a row with a BaseSyncWay field name and
                    // CfgValue "0" is dropped, and the same row with "1" adds that enum value.
                    foreach (DataRow row in dt.Rows)
                    {
                        if (EnumDescription.GetField(row["CfgName"].ToString(), typeof(BillCreateSummary)) != null)
                        {
                            if (Convert.ToInt32(row["CfgValue"].ToString()) == 1)
                            {
                                BillCreateSummary.Add((BillCreateSummary)EnumDescription.GetField(row["CfgName"].ToString(), typeof(BillCreateSummary)).EnumValue);
                            }
                        }
                        else if (EnumDescription.GetField(row["CfgName"].ToString(), typeof(BillCreateHandleWay)) != null)
                        {
                            if (Convert.ToInt32(row["CfgValue"].ToString()) == 1)
                            {
                                BillCreateHandleWay.Add((BillCreateHandleWay)EnumDescription.GetField(row["CfgName"].ToString(), typeof(BillCreateHandleWay)).EnumValue);
                            }
                        }
                        else if (EnumDescription.GetField(row["CfgName"].ToString(), typeof(BaseSyncWay)) != null)
                        {
                            if (Convert.ToInt32(row["CfgValue"].ToString()) == 1)
                            {
                                BaseSyncWay.Add((BaseSyncWay)EnumDescription.GetField(row["CfgName"].ToString(), typeof(BaseSyncWay)).EnumValue);
                            }
                        }
                        else if (EnumDescription.GetField(row["CfgName"].ToString(), typeof(StockSyncWay)) != null)
                        {
                            if (Convert.ToInt32(row["CfgValue"].ToString()) == 1)
                            {
                                StockSyncWay.Add((StockSyncWay)EnumDescription.GetField(row["CfgName"].ToString(), typeof(StockSyncWay)).EnumValue);
                            }
                        }
                        else if (EnumDescription.GetField(row["CfgName"].ToString(), typeof(WMSBuyerRemark)) != null)
                        {
                            if (Convert.ToInt32(row["CfgValue"].ToString()) == 1)
                            {
                                WMSBuyerRemark.Add((WMSBuyerRemark)EnumDescription.GetField(row["CfgName"].ToString(), typeof(WMSBuyerRemark)).EnumValue);
                            }
                        }
                        else if (EnumDescription.GetField(row["CfgName"].ToString(), typeof(InStockRemark)) != null)
                        {
                            if (Convert.ToInt32(row["CfgValue"].ToString()) == 1)
                            {
                                inStock.Add((InStockRemark)EnumDescription.GetField(row["CfgName"].ToString(), typeof(InStockRemark)).EnumValue);
                            }
                        }
                        else if (EnumDescription.GetField(row["CfgName"].ToString(), typeof(OutStockRemark)) != null)
                        {
                            if (Convert.ToInt32(row["CfgValue"].ToString()) == 1)
                            {
                                outStock.Add((OutStockRemark)EnumDescription.GetField(row["CfgName"].ToString(), typeof(OutStockRemark)).EnumValue);
                            }
                        }
                        else if (EnumDescription.GetField(row["CfgName"].ToString(), typeof(WMSSalerRemark)) != null)
                        {
                            if (Convert.ToInt32(row["CfgValue"].ToString()) == 1)
                            {
                                WMSSalerRemark.Add((WMSSalerRemark)EnumDescription.GetField(row["CfgName"].ToString(), typeof(WMSSalerRemark)).EnumValue);
                            }
                        }
                        else if (logisticReturnTypes.Any(x => x == row["CfgName"].ToString()))
                        {
                            if (row["CfgValue"] != null && !string.IsNullOrEmpty(row["CfgValue"]?.ToString()))
                            {
                                ret[row["CfgName"].ToString()] = JsonConvert.DeserializeObject<LogisticReturnType>(row["CfgValue"].ToString());
                            }
                        }
                        else
                        {
                            // Any name not claimed by a group is copied as the raw column object
                            // under its own name, so callers may see DBNull or non-string values
                            // here.
                            ret[row["CfgName"].ToString()] = row["CfgValue"];
                        }
                    }
                    dt = ds.Skip(2).Take(1).SingleOrDefault();
                    if (dt != null && dt.Rows?.Count > 0)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            // Plu_SS_SysInfo rows are keyed by InfoName, so the PluInUrl value
                            // lands in the hash under "PluInUrl", alongside the SysCfg keys.
                            ret[row["InfoName"].ToString()] = row["InfoValue"];
                        }
                    }
                    // Summary dimensions are sorted by the rank their enum fields carry, not by
                    // the order in which the database returned the rows.
                    BillCreateSummary = BillCreateSummary.OrderBy(c => c.GetFieldRank()).ToList();
                    ret["BillCreateSummary"] = BillCreateSummary;//单据生成汇总维度
                    ret["BillCreateHandleWay"] = BillCreateHandleWay;//单据生成处理方式
                    ret["BaseSyncWay"] = BaseSyncWay;//基础资料同步
                    ret["StockSyncWay"] = StockSyncWay;//库存同步
                    ret["WMSBuyerRemark"] = WMSBuyerRemark;//WMS订单备注
                    ret["WMSSalerRemark"] = WMSSalerRemark;//供应商备注
                    // The remark lists are stored under "InStock" and "OutStock", not under their
                    // enum type names. The save methods look for these same keys on the model.
                    ret["InStock"] = inStock;
                    ret["OutStock"] = outStock;
                }
            }
            return ret;
        }

        /// <summary>
        /// Overwrites PRDisName in place on each row. PRTypeID is converted to an integer and cast
        /// to PriceType, and that field's display text is used. When the number matches no
        /// described field, GetField yields null and PRDisName becomes null.
        /// </summary>
        private void HandleFenXiaoData(DataTable dt)
        {
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    row["PRDisName"] = ((PriceType)row["PRTypeID"].ToInt()).GetField()?.EnumDisplayText;
                }
            }
        }

        /// <summary>
        /// Reads the single IsAlibaba config value. A missing row gives a null scalar, so the
        /// result is false in that case as well as when the stored value converts to false.
        /// </summary>
        public bool IsShowAl()
        {
            string sql = "SELECT CfgValue FROM dbo.Plu_SS_SysCfg WHERE CfgName='IsAlibaba'";
            object o = Db.ExecuteScalerSQL(sql);
            return o != null && o.ToBool();
        }

        /// <summary>
        /// Saves only the fixed subset of settings named in keys, plus PluInUrl, in one
        /// transaction. Bill-creation rows, the other SysCfg keys and the ERP tables are left
        /// untouched, unlike SaveData.
        /// </summary>
        public void SaveOther(SysSetGridModel model)
        {
            if (model == null)
                return;
            try
            {
                Db.BeginTransaction();
                HashObject hash = new HashObject();
                // Copies the model's properties into a hash keyed by property name, so settings
                // can be looked up by the same strings that become CfgName values.
                ConvertUtils.EntityToHashObject(hash, model);
                // These descriptions supply the Remark text for plain keys, matched on
                // EnumDisplayText, and the Remark for the PluInUrl row.
                EnumDescription[] enumDescs = EnumDescription.GetAllFields(typeof(SysSetGridModel), true);
                string[] keys = new string[] { "OpenWMS", "InStockUpdateDate", "OutStockUpdateCount","IsDropDown", "AftWMSFree", "WMSGoodsCheck", "CombineQqd", "WMSBuyerRemark", "WMSSalerRemark", "InStock", "OutStock",
                "IsAutoUpdateCustomer","WMSOutStockPriceSync","WMSLogisticCallBack","WMSToBillNoSummary"
                 ,"WMSBillSyncType","LogiscBuyerSource","LogiscBuyerSource_SaleBill","LogiscBuyerSource_SaleOrder","LogisticReturn","LogisticReturn_SaleBill","LogisticReturn_SaleOrder"};

                foreach (var key in keys)
                {
                    // Flag groups are rewritten as one row per enum field. For each field, the old
                    // row is deleted and a "0" row is inserted unless the field is selected. Then
                    // a "1" row is inserted for each selected value. For example, with fields A, B
                    // and C and a selection of [B], the rows end up as A=0, B=1 and C=0. If the
                    // first pass did not skip the selected fields, each would end up with both a 0
                    // and a 1 row.
                    if (key.Equals("WMSBuyerRemark"))
                    {
                        EnumDescription[] buymarkDescs = EnumDescription.GetAllFields(typeof(WMSBuyerRemark));
                        foreach (EnumDescription row in buymarkDescs)
                        {
                            SysConfigModel config = new SysConfigModel
                            {
                                CfgName = row.FieldName,
                                Remark = row.EnumCaption,
                                CfgValue = "0"
                            };
                            DBUtils.Delete(this, "Plu_SS_SysCfg", config, "CfgName");
                            var list = hash[key] as List<WMSBuyerRemark>;
                            if (list == null || list.Count() == 0 || !list.Exists(a => a.ToString() == row.FieldName))
                            {
                                DBUtils.Insert(this, "Plu_SS_SysCfg", config, "ID");
                            }
                        }
                        // Second pass for the same group: writes the "1" rows for the selected
                        // values. Their old rows were already removed in the first pass, so no
                        // delete is needed here.
                        foreach (WMSBuyerRemark item in hash[key] as List<WMSBuyerRemark>)
                        {
                            SysConfigModel config = new SysConfigModel
                            {
                                CfgName = item.ToString(),
                                Remark = item.GetFieldCaption(),
                                CfgValue = "1"
                            };
                            DBUtils.Insert(this, "Plu_SS_SysCfg", config, "ID");
                        }
                        continue;
                    }
                    // Same per-field rebuild as above, for the inbound stock remark fields stored
                    // under the "InStock" key.
                    if (key.Equals("InStock"))
                    {
                        EnumDescription[] buymarkDescs = EnumDescription.GetAllFields(typeof(InStockRemark));
                        foreach (EnumDescription row in buymarkDescs)
                        {
                            SysConfigModel config = new SysConfigModel
                            {
                                CfgName = row.FieldName,
                                Remark = row.EnumCaption,
                                CfgValue = "0"
                            };
                            DBUtils.Delete(this, "Plu_SS_SysCfg", config, "CfgName");
                            var list = hash[key] as List<InStockRemark>;
                            if (list == null || list.Count() == 0 || !list.Exists(a => a.ToString() == row.FieldName))
                            {
                                DBUtils.Insert(this, "Plu_SS_SysCfg", config, "ID");
                            }
                        }
                        foreach (InStockRemark item in hash[key] as List<InStockRemark>)
                        {
                            SysConfigModel config = new SysConfigModel
                            {
                                CfgName = item.ToString(),
                                Remark = item.GetFieldCaption(),
                                CfgValue = "1"
                            };
                            DBUtils.Insert(this, "Plu_SS_SysCfg", config, "ID");
                        }
                        continue;
                    }
                    // Same per-field rebuild, for the outbound stock remark fields stored under
                    // the "OutStock" key.
                    if (key.Equals("OutStock"))
                    {
                        EnumDescription[] buymarkDescs = EnumDescription.GetAllFields(typeof(OutStockRemark));
                        foreach (EnumDescription row in buymarkDescs)
                        {
                            SysConfigModel config = new SysConfigModel
                            {
                                CfgName = row.FieldName,
                                Remark = row.EnumCaption,
                                CfgValue = "0"
                            };
                            DBUtils.Delete(this, "Plu_SS_SysCfg", config, "CfgName");
                            var list = hash[key] as List<OutStockRemark>;
                            if (list == null || list.Count() == 0 || !list.Exists(a => a.ToString() == row.FieldName))
                            {
                                DBUtils.Insert(this, "Plu_SS_SysCfg", config, "ID");
                            }
                        }
                        foreach (OutStockRemark item in hash[key] as List<OutStockRemark>)
                        {
                            SysConfigModel config = new SysConfigModel
                            {
                                CfgName = item.ToString(),
                                Remark = item.GetFieldCaption(),
                                CfgValue = "1"
                            };
                            DBUtils.Insert(this, "Plu_SS_SysCfg", config, "ID");
                        }
                        continue;
                    }
                    // Same per-field rebuild, for the WMSSalerRemark fields.
                    if (key.Equals("WMSSalerRemark"))
                    {
                        EnumDescription[] buymarkDescs = EnumDescription.GetAllFields(typeof(WMSSalerRemark));
                        foreach (EnumDescription row in buymarkDescs)
                        {
                            SysConfigModel config = new SysConfigModel
                            {
                                CfgName = row.FieldName,
                                Remark = row.EnumCaption,
                                CfgValue = "0"
                            };
                            DBUtils.Delete(this, "Plu_SS_SysCfg", config, "CfgName");
                            var list = hash[key] as List<WMSSalerRemark>;
                            if (list == null || list.Count() == 0 || !list.Exists(a => a.ToString() == row.FieldName))
                            {
                                DBUtils.Insert(this, "Plu_SS_SysCfg", config, "ID");
                            }
                        }
                        foreach (WMSSalerRemark item in hash[key] as List<WMSSalerRemark>)
                        {
                            SysConfigModel config = new SysConfigModel
                            {
                                CfgName = item.ToString(),
                                Remark = item.GetFieldCaption(),
                                CfgValue = "1"
                            };
                            DBUtils.Insert(this, "Plu_SS_SysCfg", config, "ID");
                        }
                        continue;
                    }
                    string[] logisticReturnTypes = new string[]
                        {
                        "LogisticReturn_SaleBill",
                        "LogisticReturn_SaleOrder"
                        };
                    // Plain keys store the property value as a string. A missing or null value is
                    // saved as an empty string rather than skipped.
                    string cfgValue = hash.GetValue<string>(key, string.Empty) ?? string.Empty;
                    // Logistic-return keys are saved as JSON, matching the JsonConvert read in
                    // QueryListData. A null value continues before the delete, so the existing row
                    // is kept rather than cleared.
                    if (logisticReturnTypes.Any(x => x == key))
                    {
                        if (hash[key] == null)
                            continue;
                        cfgValue = hash[key].ToJson();
                    }
                    SysConfigModel model1 = new SysConfigModel
                    {
                        CfgName = key,
                        CfgValue = cfgValue,
                        Remark = enumDescs.FirstOrDefault(a => a.EnumDisplayText == key)?.EnumCaption ?? string.Empty
                    };
                    // Delete by CfgName followed by insert replaces the row for this key, keeping
                    // one row per name.
                    DBUtils.Delete(this, "Plu_SS_SysCfg", model1, "CfgName");
                    DBUtils.Insert(this, "Plu_SS_SysCfg", model1, "ID");
                }
                // Looked up so the PluInUrl row in Plu_SS_SysInfo gets the same Remark caption the
                // model declares for that property.
                var itemdesres = enumDescs.FirstOrDefault(a => a.EnumDisplayText == "PluInUrl");
                // Adds a trailing slash unless the last "/" is already the final character. For
                // example, "abc" (last slash -1, length minus one 2) becomes "abc/", while "abc/"
                // stays as it is. For null, both sides are null and compare equal, so the value
                // stays null and is sent as an empty string below. For "", both sides are -1, so
                // it stays "" with no slash added.
                model.PluInUrl = model.PluInUrl?.LastIndexOf("/") == model.PluInUrl?.Length - 1 ? model.PluInUrl : model.PluInUrl + "/";
                Db.AddParameter("@PluInUrl", model.PluInUrl ?? string.Empty);
                Db.AddParameter("@Remark", itemdesres.EnumCaption);
                string sql = @"IF EXISTS (SELECT 1 FROM Plu_SS_SysInfo WHERE InfoName='PluInUrl')
                                        UPDATE Plu_SS_SysInfo SET InfoValue=@PluInUrl WHERE InfoName='PluInUrl'
                                    ELSE
                                        INSERT INTO Plu_SS_SysInfo(InfoName, InfoValue,Remark) VALUES('PluInUrl',@PluInUrl,@Remark) ";
                // Upserts PluInUrl: updates the existing InfoName row if there is one, otherwise
                // inserts it with the Remark caption.
                Db.ExecuteNonQuerySQL(sql);
                Db.CommitTransaction();
            }
            catch (Exception ex)
            {
                // Any failure rolls back every write made since BeginTransaction and logs the
                // message and stack. It then rethrows a generic save-failed exception, so callers
                // see only that message and the details are in the log.
                if (Db.HasBegunTransaction) Db.RollbackTransaction();
                Log.Error(ex.Message + ex.StackTrace);
                throw new Exception("保存失败，原因：数据库异常！");
            }
        }

        /// <summary>
        /// Saves the whole settings page in one transaction. The steps run in this order: an
        /// optional payment-setup procedure, PluInUrl, bill-creation rows, all SysCfg keys, then
        /// the ERP-side copy for the active product. A failure in any step undoes all of them.
        /// </summary>
        public void SaveData(SysSetGridModel model)
        {
            if (model == null)
                return;
            try
            {
                Db.BeginTransaction();
                // When order uploading is switched on for XiaoWei or XiaoLong, the
                // p_hh_SetOtherPay procedure runs with SetType 3. Switching the flag off does not
                // run anything here.
                if (model.IsOrderUpLoading == 1)
                {
                    if (DefaultSetting.Product == ERPProduct.XiaoWei || DefaultSetting.Product == ERPProduct.XiaoLong)
                    {
                        Db.AddParameter("@SetType", 3);
                        Db.ExecuteOutputParameterProcedure("p_hh_SetOtherPay");
                    }
                }
                EnumDescription itemdescRes = EnumDescription.GetAllFields(typeof(SysSetGridModel), true).FirstOrDefault(a => a.EnumDisplayText == "PluInUrl");
                // Same trailing-slash normalization as in SaveOther. For example, "abc" is stored
                // as "abc/".
                model.PluInUrl = model.PluInUrl?.LastIndexOf("/") == model.PluInUrl?.Length - 1 ? model.PluInUrl : model.PluInUrl + "/";
                Db.AddParameter("@PluInUrl", model.PluInUrl ?? string.Empty);
                Db.AddParameter("@Remark", itemdescRes.EnumCaption);
                string sql = @"IF EXISTS (SELECT 1 FROM Plu_SS_SysInfo WHERE InfoName='PluInUrl')
                                        UPDATE Plu_SS_SysInfo SET InfoValue=@PluInUrl WHERE InfoName='PluInUrl'
                                    ELSE
                                        INSERT INTO Plu_SS_SysInfo(InfoName, InfoValue,Remark) VALUES('PluInUrl',@PluInUrl,@Remark) ";
                Db.ExecuteNonQuerySQL(sql);
                // Bill-creation rows and SysCfg rows are written for every product. Only the ERP
                // mirroring below depends on DefaultSetting.Product, and products other than the
                // three named ones get no ERP writes.
                SaveBillCreateConfig(model);
                SaveSysConfig(model);
                if (DefaultSetting.Product == ERPProduct.FenXiao)
                {
                    FenXiaoHandleERPConfig(model);
                    FenXiaoHandleBillSync(model);
                }
                else if (DefaultSetting.Product == ERPProduct.XiaoWei || DefaultSetting.Product == ERPProduct.XiaoLong)
                {
                    HandleERPConfig(model);
                    HandleBillSync(model);
                }
                Db.CommitTransaction();
            }
            catch (Exception ex)
            {
                if (Db.HasBegunTransaction) Db.RollbackTransaction();
                Log.Error(ex.Message + ex.StackTrace);
                throw new Exception("保存失败，原因：数据库异常！");
            }
        }

        /// <summary>
        /// Copies each bill-creation row into WdShopConfig, keyed by eshopid. Price type, customer,
        /// goods and finance account go to the ERP's per-shop configuration.
        /// </summary>
        private void FenXiaoHandleERPConfig(SysSetGridModel model)
        {
            if (model?.BillCreateConfig?.Count == 0)
                return;
            // For one row, the batch inserts the values into a table variable and updates any
            // WdShopConfig row with the same eshopid. It then removes the matched rows from the
            // table variable and inserts what remains. The result is an upsert: an existing shop
            // is updated and a new shop is added.
            string sql = @"DECLARE @temp TABLE
                (
                  [WdShopName] [VARCHAR](50) NOT NULL ,
                  [WdShopType] [VARCHAR](50) NOT NULL ,
                  [Btype] [VARCHAR](50) DEFAULT ( '' ) ,
                  [PtypeId] [VARCHAR](50) NULL DEFAULT ( '' ) ,
                  [PayitemId] [VARCHAR](50) NULL DEFAULT ( '' ) ,
                  [StypeId] [VARCHAR](200) NULL DEFAULT ( '' ) ,
                  [Flag] [BIT] NULL DEFAULT ( (0) ) ,
                  [PayitemFullname] [VARCHAR](200) NULL DEFAULT ( '' ) ,
                  [SummaryItem] [VARCHAR](MAX) NULL DEFAULT ( '' ) ,
                  [eshopid] [VARCHAR](50) NULL DEFAULT ( '' ) ,
                  [pricetype] [VARCHAR](50)
                ) 
            INSERT  INTO @temp
                    ( 
                      WdShopName ,
                      WdShopType ,
                      Btype ,
                      PtypeId ,
                      PayitemId ,
                      StypeId ,
                      Flag ,
                      PayitemFullname ,
                      SummaryItem ,
                      eshopid ,
                      pricetype
                    )
            VALUES  ({0})
            IF EXISTS ( SELECT  1
                        FROM    @temp A ,
                                WdShopConfig B
                        WHERE   A.eshopid = B.eshopid )
                BEGIN
                    UPDATE  B
                    SET     B.Btype = A.Btype ,
                            B.PtypeId = A.PtypeId ,
                            B.PayitemId = A.PayitemId ,
                            B.StypeId = A.StypeId ,
                            B.Flag = A.Flag ,
                            B.PayitemFullname = A.PayitemFullname ,
                            B.SummaryItem = A.SummaryItem ,
                            B.eshopid = A.eshopid ,
                            B.pricetype = A.pricetype
                    FROM    @temp A ,
                            WdShopConfig B
                    WHERE   A.eshopid = B.eshopid
                END
            DELETE  A
            FROM    @temp A
            WHERE   EXISTS ( SELECT 1
                             FROM   WdShopConfig
                             WHERE  eshopid = A.eshopid )
            INSERT  INTO WdShopConfig
                    ( 
                      WdShopName ,
                      WdShopType ,
                      Btype ,
                      PtypeId ,
                      PayitemId ,
                      StypeId ,
                      Flag ,
                      PayitemFullname ,
                      SummaryItem ,
                      eshopid ,
                      pricetype
                    )
                    SELECT  WdShopName ,
                            WdShopType ,
                            Btype ,
                            PtypeId ,
                            PayitemId ,
                            StypeId ,
                            Flag ,
                            PayitemFullname ,
                            SummaryItem ,
                            eshopid ,
                            pricetype
                    FROM    @temp";
            foreach (var con in model.BillCreateConfig)
            {
                Db.AddParameter("@WdShopName", con.EShopName);
                // The stored shop type number is cast to EShopType, and its display text is what
                // WdShopConfig receives.
                Db.AddParameter("@WdShopType", ((EShopType)con.EShopType.ToInt()).GetFieldDisplay());
                Db.AddParameter("@Btype", con.BTypeID);
                Db.AddParameter("@PtypeId", con.GoodsID);
                Db.AddParameter("@PayitemId", con.FinanceID);
                // StypeId, Flag and SummaryItem are written as fixed empty or zero values. The
                // settings model has no per-shop source for them.
                Db.AddParameter("@StypeId", string.Empty);
                Db.AddParameter("@Flag", 0);
                Db.AddParameter("@PayitemFullname", con.FinanceName);
                Db.AddParameter("@SummaryItem", string.Empty);
                Db.AddParameter("@eshopid", con.EShopID);
                Db.AddParameter("@pricetype", con.PRTypeID);
                // The {0} placeholder in the VALUES clause is replaced with the list of parameter
                // names just added, so the inserted row takes this shop's values.
                sql = string.Format(sql, "@WdShopName,@WdShopType,@Btype,@PtypeId,@PayitemId,@StypeId,@Flag,@PayitemFullname,@SummaryItem,@eshopid,@pricetype");
                Db.ExecuteNonQuerySQL(sql);
            }
        }

        /// <summary>
        /// Writes global sync switches into WdShopBaseInfo as Field/Value pairs, upserted by Field.
        /// Model properties, the handling-way, base-sync and stock-sync enum fields, and the
        /// combined summary list are all sent in a single multi-row batch.
        /// </summary>
        private void FenXiaoHandleBillSync(SysSetGridModel model)
        {
            // Same temp-table upsert pattern as for shops, but keyed on Field. Existing fields are
            // updated and new fields are inserted.
            string sql = @"DECLARE @temp TABLE
                (
                  [Field] [VARCHAR](50) NULL ,
                  [Value] [VARCHAR](MAX) NULL
                ) 
            INSERT  INTO @temp
                    ( Field, [Value] )
            VALUES  ({0})
            IF EXISTS ( SELECT  1
                        FROM    @temp A ,
                                WdShopBaseInfo B
                        WHERE   A.Field = B.Field )
                BEGIN
                    UPDATE  B
                    SET     B.Value = A.Value
                    FROM    @temp A ,
                            WdShopBaseInfo B
                    WHERE   A.Field = B.Field
                END
            DELETE  A
            FROM    @temp A
            WHERE   EXISTS ( SELECT 1
                             FROM   WdShopBaseInfo
                             WHERE  A.Field = Field )
            INSERT  INTO WdShopBaseInfo
                    ( Field, [Value] )
                    SELECT  Field ,
                            [Value]
                    FROM    @temp ";
            // The index is incremented before each use, so the first pair is named
            // @Field_2/@Value_2. Only the uniqueness of the names matters, not their numbering.
            int index = 1;
            List<string> userJoin = new List<string>();
            HashObject hash = new HashObject();
            ConvertUtils.EntityToHashObject(hash, model);
            string[] insertColumn = new string[]
            {
                "AlUploadCountUnit","AlShopName", "IsOrderUpLoading" ,"ReceiveAccount", "AlMarketCode", "AutoReadRule","SyncMinutes"
            };
            // Only the listed model properties are sent. The WdShopBaseInfo field name comes from
            // each property's EnumExtendText, and properties without one are skipped.
            foreach (var key in hash.Keys.Where(a => insertColumn.Contains(a)).ToList())
            {
                var item = EnumDescription.GetAllFields(typeof(SysSetGridModel), true).FirstOrDefault(a => a.EnumDisplayText == key);
                if (item != null)
                {
                    if (!string.IsNullOrEmpty(item?.EnumDisplayText))
                    {
                        if (!string.IsNullOrEmpty(item?.EnumExtendText))
                        {
                            index++;
                            Db.AddParameter("@Field_" + index.ToString(), item.EnumExtendText);
                            // A value for the autoSync property is sent as "True" or "False",
                            // depending on whether the value is "1". Every other property is sent
                            // as its string value, or as an empty string.
                            Db.AddParameter("@Value_" + index.ToString(),
                                item.EnumDisplayText == "autoSync" ? ((hash.GetValue<string>(key) ?? string.Empty) == "1").ToString() :
                                (hash.GetValue<string>(key) ?? string.Empty).ToString());
                            userJoin.Add($"@Field_{index},@Value_{index}");
                        }
                    }
                }
            }
            // One row is written for each BillCreateHandleWay field that has an extend text. The
            // row says whether that field is in the model's selection.
            var items = EnumDescription.GetAllFields(typeof(BillCreateHandleWay));
            for (int i = 0; i < items.Length; i++)
            {
                var row = items[i];
                // The index advances even for fields that are skipped, which leaves gaps in the
                // parameter names. This is harmless, because the names only need to be distinct.
                index++;
                if (!string.IsNullOrEmpty(row.EnumExtendText))
                {
                    Db.AddParameter("@Field_" + index.ToString(), row.EnumExtendText);
                    // bool.ToString gives "True" or "False", so this table receives those words,
                    // whereas ERPConfig in HandleBillSync receives "1" or "0".
                    Db.AddParameter("@Value_" + index.ToString(), model.BillCreateHandleWay.Exists(a => a.ToString() == row.FieldName).ToString());
                    userJoin.Add($"@Field_{index},@Value_{index}");
                }
            }
            items = EnumDescription.GetAllFields(typeof(BaseSyncWay));
            for (int i = 0; i < items.Length; i++)
            {
                var row = items[i];
                index++;
                if (!string.IsNullOrEmpty(row.EnumExtendText))
                {
                    Db.AddParameter("@Field_" + index.ToString(), row.EnumExtendText);
                    Db.AddParameter("@Value_" + index.ToString(), model.BaseSyncWay.Exists(a => a.ToString() == row.FieldName).ToString());
                    userJoin.Add($"@Field_{index},@Value_{index}");
                }
            }
            items = EnumDescription.GetAllFields(typeof(StockSyncWay));
            for (int i = 0; i < items.Length; i++)
            {
                var row = items[i];
                index++;
                if (!string.IsNullOrEmpty(row.EnumExtendText))
                {
                    Db.AddParameter("@Field_" + index.ToString(), row.EnumExtendText);
                    // A stock-sync field counts as on only when it is selected and StockType is
                    // not 1. So StockType 1 writes "False" for every stock-sync field, whatever
                    // the selection.
                    Db.AddParameter("@Value_" + index.ToString(), (model.StockSyncWay.Exists(a => a.ToString() == row.FieldName) && model.StockType != 1).ToString());
                    userJoin.Add($"@Field_{index},@Value_{index}");
                }
            }
            // Unlike the other groups, summary dimensions become one combined value. The extend
            // texts of the selected fields are joined with "|". For example, two selected fields
            // with extend texts "A" and "B" give "A|B".
            var sums = new List<string>();
            items = EnumDescription.GetAllFields(typeof(BillCreateSummary));
            for (int i = 0; i < items.Length; i++)
            {
                var row = items[i];
                if (!string.IsNullOrEmpty(row.EnumExtendText) && model.BillCreateSummary.Exists(a => a.ToString() == row.FieldName))
                {
                    sums.Add(row.EnumExtendText);
                }
            }
            // The SummaryItem row is always added, even when nothing is selected. In that case its
            // value is an empty string.
            index++;
            Db.AddParameter("@Field_" + index.ToString(), "SummaryItem");
            Db.AddParameter("@Value_" + index.ToString(), string.Join("|", sums));
            userJoin.Add($"@Field_{index},@Value_{index}");
            if (userJoin.Count == 0)
                return;
            // Joining with "),(" turns the pairs into a multi-row VALUES list. For example, two
            // pairs become "@Field_2,@Value_2),(@Field_3,@Value_3", placed inside the existing
            // parentheses.
            sql = string.Format(sql, string.Join("),(", userJoin));
            Db.ExecuteNonQuerySQL(sql);
            //商品库存同步方式为“自动”时写入ERP；商品库存同步方式为“手动”，删除ERP中商品库存实时更新的设置
            if (model.StockType == 2)
            {
                Db.AddParameter("@ERP_Name", StockSyncWay.StockRealTimeUpdate.GetFieldExtend());
                // Runs after the upsert, so the stock real-time update row that was just written
                // is removed again when StockType is 2.
                Db.ExecuteNonQuerySQL("DELETE FROM WdShopBaseInfo WHERE Field=@ERP_Name");
            }
        }

        /// <summary>
        /// For XiaoWei and XiaoLong, copies bill-creation settings into ERPConfig. Each described
        /// property of each shop's row becomes one ERPConfig entry, tagged with that shop's
        /// EShopID.
        /// </summary>
        private void HandleERPConfig(SysSetGridModel model)
        {
            if (model == null || model.BillCreateConfig?.Count == 0)
                return;
            // Rows are matched on ERP_Memo plus a non-empty ERP_ShopID. A row sent with an empty
            // shop id never matches, because the match requires the existing row's ERP_ShopID to
            // be non-empty, so such a row is inserted on every save.
            string sql = @"DECLARE @temp TABLE(ERP_Name VARCHAR(50),ERP_Value VARCHAR(50),ERP_Memo VARCHAR(256),ERP_ShopID VARCHAR(256),ERP_Number INT) 
                          INSERT INTO @temp(ERP_Name,ERP_Value,ERP_Memo,ERP_ShopID,ERP_Number) VALUES({0})
                          IF EXISTS (SELECT 1 FROM @temp A,ERPConfig B WHERE A.ERP_Memo=B.ERP_Memo AND A.ERP_ShopID=B.ERP_ShopID AND B.ERP_ShopID <> '' )
                          BEGIN
                            UPDATE B SET B.ERP_Value=A.ERP_Value FROM @temp A,ERPConfig B WHERE A.ERP_Memo=B.ERP_Memo AND A.ERP_ShopID=B.ERP_ShopID AND B.ERP_ShopID <> ''
                          END
                          DELETE A FROM @temp A WHERE EXISTS (SELECT 1 FROM ERPConfig WHERE A.ERP_Memo=ERP_Memo AND A.ERP_ShopID=ERP_ShopID AND ERP_ShopID <> '' )
                          INSERT INTO ERPConfig(ERP_Name,ERP_Value,ERP_Memo,ERP_ShopID,ERP_Number) SELECT ERP_Name,ERP_Value,ERP_Memo,ERP_ShopID,ERP_Number FROM @temp ";
            foreach (var obj in model.BillCreateConfig)
            {
                HashObject hash = new HashObject();
                ConvertUtils.EntityToHashObject<BillCreateConfig>(hash, obj);
                // Each property name is compared with the EnumCaption of BillCreateConfig's
                // described fields. Properties without a matching description are skipped.
                foreach (string key in hash.Keys)
                {
                    var item = EnumDescription.GetAllFields(typeof(BillCreateConfig), true).FirstOrDefault(a => a.EnumCaption == key);
                    if (item == null)
                        continue;
                    Db.AddParameter("@ERP_Name", obj.EShopName);
                    Db.AddParameter("@ERP_Value", hash.GetValue<string>(key));
                    // The memo stored is the field's EnumDisplayText, not the caption used for
                    // matching, so ERPConfig rows are told apart by display text per shop.
                    Db.AddParameter("@ERP_Memo", EnumDescription.GetAllFields(typeof(BillCreateConfig), true).FirstOrDefault(a => a.EnumCaption == key).EnumDisplayText);
                    Db.AddParameter("@ERP_ShopID", obj.EShopID);
                    Db.AddParameter("@ERP_Number", 0);
                    sql = string.Format(sql, "@ERP_Name,@ERP_Value,@ERP_Memo,@ERP_ShopID,@ERP_Number");
                    Db.ExecuteNonQuerySQL(sql);
                }
            }
        }

        /// <summary>
        /// Writes the ERP-wide sync switches into ERPConfig for XiaoWei and XiaoLong, matched by
        /// ERP_Name alone. The batch is a fixed pull-interval row, selected model properties, the
        /// enum group flags and the summary dimensions.
        /// </summary>
        private void HandleBillSync(SysSetGridModel model)
        {
            // Same upsert pattern as HandleERPConfig, but keyed only on ERP_Name. Each name
            // therefore has one ERPConfig value regardless of shop.
            string sql = @"DECLARE @temp TABLE(ERP_Name VARCHAR(50),ERP_Value VARCHAR(50),ERP_Memo VARCHAR(256),ERP_ShopID VARCHAR(256),ERP_Number INT) 
                          INSERT INTO @temp(ERP_Name,ERP_Value,ERP_Memo,ERP_ShopID,ERP_Number) VALUES({0})
                          IF EXISTS (SELECT 1 FROM @temp A,ERPConfig B WHERE A.ERP_Name=B.ERP_Name )
                          BEGIN
                            UPDATE B SET B.ERP_Value=A.ERP_Value FROM @temp A,ERPConfig B WHERE A.ERP_Name=B.ERP_Name
                          END
                          DELETE A FROM @temp A WHERE EXISTS (SELECT 1 FROM ERPConfig WHERE A.ERP_Name=ERP_Name )
                          INSERT INTO ERPConfig(ERP_Name,ERP_Value,ERP_Memo,ERP_ShopID,ERP_Number) SELECT ERP_Name,ERP_Value,ERP_Memo,ERP_ShopID,ERP_Number FROM @temp ";
            //拉取时间间隔配置写死
            int index = 1;
            List<string> userJoin = new List<string>();
            // The first row is fixed: "pointtime" with value "0" and ERP_Number 1. It is written
            // on every save, whatever the model holds.
            Db.AddParameter("@ERP_Name" + index.ToString(), "pointtime");
            Db.AddParameter("@ERP_Value" + index.ToString(), "0");
            Db.AddParameter("@ERP_Memo" + index.ToString(), "订单下载时间间隔");
            Db.AddParameter("@ERP_ShopID" + index.ToString(), string.Empty);
            Db.AddParameter("@ERP_Number" + index.ToString(), 1);
            userJoin.Add($"@ERP_Name{index},@ERP_Value{index},@ERP_Memo{index},@ERP_ShopID{index},@ERP_Number{index}");

            HashObject hash = new HashObject();
            ConvertUtils.EntityToHashObject(hash, model);
            string[] insertColumn = new string[]
            {
                "AlUploadCountUnit","AlShopName", "IsOrderUpLoading"
            };
            // The ERPConfig name comes from each property's EnumAssistText and the memo from its
            // caption. Unlike the FenXiao path, a property is sent even when that assist text is
            // empty.
            foreach (var key in hash.Keys.Where(a => insertColumn.Contains(a)).ToList())
            {
                var item = EnumDescription.GetAllFields(typeof(SysSetGridModel), true).FirstOrDefault(a => a.EnumDisplayText == key);
                if (item != null)
                {
                    if (!string.IsNullOrEmpty(item?.EnumDisplayText))
                    {
                        index++;
                        Db.AddParameter("@ERP_Name" + index.ToString(), item.EnumAssistText);
                        Db.AddParameter("@ERP_Value" + index.ToString(), hash.GetValue<string>(key) ?? string.Empty);
                        Db.AddParameter("@ERP_Memo" + index.ToString(), item.EnumCaption);
                        // Only the AlShopName row carries a shop id, taken from the model's
                        // AlShopID. The other rows get an empty shop id.
                        Db.AddParameter("@ERP_ShopID" + index.ToString(), item.EnumDisplayText == "AlShopName" ? hash.GetValue<string>("AlShopID") ?? string.Empty : string.Empty);
                        Db.AddParameter("@ERP_Number" + index.ToString(), 1);
                        userJoin.Add($"@ERP_Name{index},@ERP_Value{index},@ERP_Memo{index},@ERP_ShopID{index},@ERP_Number{index}");
                    }
                }
            }
            var items = EnumDescription.GetAllFields(typeof(BillCreateHandleWay));
            for (int i = 0; i < items.Length; i++)
            {
                var row = items[i];
                index++;
                if (!string.IsNullOrEmpty(row.EnumAssistText))
                {
                    // One enum field can map to several ERP names listed with commas in its assist
                    // text, and each name gets its own row with the same 0/1 value. For example,
                    // an assist text of "X,Y" on a selected field writes X=1 and Y=1.
                    var rowValue = row.EnumAssistText.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    int loopIndex = 0;
                    foreach (var cValue in rowValue)
                    {
                        loopIndex++;
                        // The parameter names combine the position within the split with the outer
                        // index, as in @ERP_Name_2_5. This keeps them apart from each other and
                        // from the plain @ERP_Name5 names used by the other rows.
                        Db.AddParameter($"@ERP_Name_{loopIndex}_" + index.ToString(), cValue);
                        Db.AddParameter($"@ERP_Value_{loopIndex}_" + index.ToString(), (model.BillCreateHandleWay.Exists(a => a.ToString() == row.FieldName) ? 1 : 0).ToString());
                        Db.AddParameter($"@ERP_Memo_{loopIndex}_" + index.ToString(), row.EnumCaption);
                        Db.AddParameter($"@ERP_ShopID_{loopIndex}_" + index.ToString(), string.Empty);
                        Db.AddParameter($"@ERP_Number_{loopIndex}_" + index.ToString(), 1);
                        userJoin.Add($"@ERP_Name_{loopIndex}_{index},@ERP_Value_{loopIndex}_{index},@ERP_Memo_{loopIndex}_{index},@ERP_ShopID_{loopIndex}_{index},@ERP_Number_{loopIndex}_{index}");
                    }
                }
            }
            items = EnumDescription.GetAllFields(typeof(BaseSyncWay));
            for (int i = 0; i < items.Length; i++)
            {
                var row = items[i];
                index++;
                if (!string.IsNullOrEmpty(row.EnumAssistText))
                {
                    var rowValue = row.EnumAssistText.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    int loopIndex = 0;
                    foreach (var cValue in rowValue)
                    {
                        loopIndex++;
                        Db.AddParameter($"@ERP_Name_{loopIndex}_" + index.ToString(), cValue);
                        Db.AddParameter($"@ERP_Value_{loopIndex}_" + index.ToString(), (model.BaseSyncWay.Exists(a => a.ToString() == row.FieldName) ? 1 : 0).ToString());
                        // The three names InfoUpdate, InfoStop and InfoDelete get their own fixed
                        // memo texts. Any other split name uses the enum field's caption.
                        Db.AddParameter($"@ERP_Memo_{loopIndex}_" + index.ToString(), cValue == "InfoUpdate" ? "修改同步" : cValue == "InfoStop" ? "停用同步" : cValue == "InfoDelete" ? "删除同步" : row.EnumCaption);
                        Db.AddParameter($"@ERP_ShopID_{loopIndex}_" + index.ToString(), string.Empty);
                        Db.AddParameter($"@ERP_Number_{loopIndex}_" + index.ToString(), 1);
                        userJoin.Add($"@ERP_Name_{loopIndex}_{index},@ERP_Value_{loopIndex}_{index},@ERP_Memo_{loopIndex}_{index},@ERP_ShopID_{loopIndex}_{index},@ERP_Number_{loopIndex}_{index}");
                    }
                }
            }
            items = EnumDescription.GetAllFields(typeof(StockSyncWay));
            for (int i = 0; i < items.Length; i++)
            {
                var row = items[i];
                index++;
                if (!string.IsNullOrEmpty(row.EnumAssistText))
                {
                    var rowValue = row.EnumAssistText.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    int loopIndex = 0;
                    foreach (var cValue in rowValue)
                    {
                        loopIndex++;
                        Db.AddParameter($"@ERP_Name_{loopIndex}_" + index.ToString(), cValue);
                        // As in the FenXiao path, StockType 1 forces "0" for every stock-sync
                        // name, even when the field is selected.
                        Db.AddParameter($"@ERP_Value_{loopIndex}_" + index.ToString(), ((model.StockSyncWay.Exists(a => a.ToString() == row.FieldName) && model.StockType != 1) ? 1 : 0).ToString());
                        Db.AddParameter($"@ERP_Memo_{loopIndex}_" + index.ToString(), "商品库存实时更新");
                        Db.AddParameter($"@ERP_ShopID_{loopIndex}_" + index.ToString(), string.Empty);
                        Db.AddParameter($"@ERP_Number_{loopIndex}_" + index.ToString(), 1);
                        userJoin.Add($"@ERP_Name_{loopIndex}_{index},@ERP_Value_{loopIndex}_{index},@ERP_Memo_{loopIndex}_{index},@ERP_ShopID_{loopIndex}_{index},@ERP_Number_{loopIndex}_{index}");
                    }
                }
            }
            // Summary dimensions are written here as one ERPConfig row per field with 1 or 0. The
            // FenXiao path instead writes a single "|"-joined list.
            items = EnumDescription.GetAllFields(typeof(BillCreateSummary));
            for (int i = 0; i < items.Length; i++)
            {
                var row = items[i];
                index++;
                if (!string.IsNullOrEmpty(row.EnumAssistText))
                {
                    Db.AddParameter("@ERP_Name" + index.ToString(), row.EnumAssistText);
                    Db.AddParameter("@ERP_Value" + index.ToString(), (model.BillCreateSummary.Exists(a => a.ToString() == row.FieldName) ? 1 : 0).ToString());
                    Db.AddParameter("@ERP_Memo" + index.ToString(), row.EnumCaption);
                    Db.AddParameter("@ERP_ShopID" + index.ToString(), string.Empty);
                    Db.AddParameter("@ERP_Number" + index.ToString(), 1);
                    userJoin.Add($"@ERP_Name{index},@ERP_Value{index},@ERP_Memo{index},@ERP_ShopID{index},@ERP_Number{index}");
                }
            }
            if (userJoin.Count == 0)
                return;
            // Builds the multi-row VALUES list in the same way as FenXiaoHandleBillSync. The fixed
            // pointtime row means the list is never empty here.
            sql = string.Format(sql, string.Join("),(", userJoin));
            Db.ExecuteNonQuerySQL(sql);

            //商品库存同步方式为“自动”时写入ERP；商品库存同步方式为“手动”，删除ERP中商品库存实时更新的设置
            if (model.StockType == 2)
            {
                // After the upsert, StockType 2 removes the ERPConfig row named by the stock
                // real-time update field's assist text.
                Db.AddParameter("@ERPName", StockSyncWay.StockRealTimeUpdate.GetFieldAssist());
                Db.ExecuteNonQuerySQL("DELETE FROM ERPConfig WHERE ERP_Name=@ERPName");
            }
        }

        /// <summary>
        /// Deletes from Plu_SS_BillCreateCfg using an empty BillCreateConfig as the model, then
        /// inserts the posted rows. The extra names passed to InsertList are BCCID plus display
        /// names; most of those display names are the columns GetQuerySql joins in from other
        /// tables.
        /// </summary>
        private void SaveBillCreateConfig(SysSetGridModel model)
        {
            DBUtils.Delete(this, "Plu_SS_BillCreateCfg", new BillCreateConfig());
            if (model?.BillCreateConfig?.Count > 0)
            {
                DBUtils.InsertList(this, "Plu_SS_BillCreateCfg", model.BillCreateConfig, "BCCID", "FinanceName", "GoodsName", "PRDisName", "BTypeName", "MTypeName");
            }
        }

        /// <summary>
        /// Writes every model property except the bill-creation list into Plu_SS_SysCfg. Flag
        /// groups get one 0/1 row per enum field and plain keys get one row each. It runs inside
        /// SaveData's transaction.
        /// </summary>
        private void SaveSysConfig(SysSetGridModel model)
        {
            var hash = new HashObject();
            ConvertUtils.EntityToHashObject(hash, model);
            // Each property name is used directly as the CfgName. This is what lets QueryListData
            // return plain settings under the same names the model uses.
            foreach (var key in hash.Keys.Where(a => a != "BillCreateConfig").ToList())
            {
                // Same per-field rebuild as in SaveOther. For example, with summary fields A and B
                // and a selection of [A], the rows end up as A=1 and B=0.
                if (key.Equals("BillCreateSummary"))
                {
                    EnumDescription[] descs = EnumDescription.GetAllFields(typeof(BillCreateSummary));
                    for (int i = 0; i < descs.Length; i++)
                    {
                        var row = descs[i];
                        var model1 = new SysConfigModel
                        {
                            CfgName = row.FieldName,
                            Remark = row.EnumCaption,
                            CfgValue = "0"
                        };
                        DBUtils.Delete(this, "Plu_SS_SysCfg", model1, "CfgName");
                        var list = hash[key] as List<BillCreateSummary>;
                        if (list == null || list.Count() == 0 || !list.Exists(a => a.ToString() == row.FieldName))
                        {
                            DBUtils.Insert(this, "Plu_SS_SysCfg", model1, "ID");
                        }
                    }
                    foreach (BillCreateSummary item in hash[key] as List<BillCreateSummary>)
                    {
                        SysConfigModel model1 = new SysConfigModel
                        {
                            CfgName = item.ToString(),
                            Remark = item.GetFieldCaption(),
                            CfgValue = "1"
                        };
                        DBUtils.Insert(this, "Plu_SS_SysCfg", model1, "ID");
                    }
                    continue;
                }
                if (key.Equals("BaseSyncWay"))
                {
                    EnumDescription[] descs = EnumDescription.GetAllFields(typeof(BaseSyncWay));
                    for (int i = 0; i < descs.Length; i++)
                    {
                        var row = descs[i];
                        var model1 = new SysConfigModel
                        {
                            CfgName = row.FieldName,
                            Remark = row.EnumCaption,
                            CfgValue = "0"
                        };
                        DBUtils.Delete(this, "Plu_SS_SysCfg", model1, "CfgName");
                        var list = hash[key] as List<BaseSyncWay>;
                        if (list == null || list.Count() == 0 || !list.Exists(a => a.ToString() == row.FieldName))
                        {
                            DBUtils.Insert(this, "Plu_SS_SysCfg", model1, "ID");
                        }
                    }
                    foreach (BaseSyncWay item in hash[key] as List<BaseSyncWay>)
                    {
                        SysConfigModel model1 = new SysConfigModel
                        {
                            CfgName = item.ToString(),
                            Remark = item.GetFieldCaption(),
                            CfgValue = "1"
                        };
                        DBUtils.Insert(this, "Plu_SS_SysCfg", model1, "ID");
                    }
                    continue;
                }
                if (key.Equals("StockSyncWay"))
                {
                    EnumDescription[] descs = EnumDescription.GetAllFields(typeof(StockSyncWay));
                    for (int i = 0; i < descs.Length; i++)
                    {
                        var row = descs[i];
                        var model1 = new SysConfigModel
                        {
                            CfgName = row.FieldName,
                            Remark = row.EnumCaption,
                            CfgValue = "0"
                        };
                        DBUtils.Delete(this, "Plu_SS_SysCfg", model1, "CfgName");
                        var list = hash[key] as List<StockSyncWay>;
                        if (list == null || list.Count() == 0 || !list.Exists(a => a.ToString() == row.FieldName))
                        {
                            DBUtils.Insert(this, "Plu_SS_SysCfg", model1, "ID");
                        }
                    }
                    foreach (StockSyncWay item in hash[key] as List<StockSyncWay>)
                    {
                        SysConfigModel model1 = new SysConfigModel
                        {
                            CfgName = item.ToString(),
                            Remark = item.GetFieldCaption(),
                            CfgValue = "1"
                        };
                        DBUtils.Insert(this, "Plu_SS_SysCfg", model1, "ID");
                    }
                    continue;
                }
                // In this group and the ones after it, each selected field is deleted again right
                // before its "1" insert. That second delete has no effect on the result, because
                // the first pass already removed the row.
                if (key.Equals("BillCreateHandleWay"))
                {
                    EnumDescription[] descs = EnumDescription.GetAllFields(typeof(BillCreateHandleWay));
                    for (int i = 0; i < descs.Length; i++)
                    {
                        var row = descs[i];
                        var model1 = new SysConfigModel
                        {
                            CfgName = row.FieldName,
                            Remark = row.EnumCaption,
                            CfgValue = "0"
                        };
                        DBUtils.Delete(this, "Plu_SS_SysCfg", model1, "CfgName");
                        if (!(hash[key] as List<BillCreateHandleWay>).Exists(a => a.ToString() == row.FieldName))
                        {
                            DBUtils.Insert(this, "Plu_SS_SysCfg", model1, "ID");
                        }
                    }
                    foreach (BillCreateHandleWay item in hash[key] as List<BillCreateHandleWay>)
                    {
                        SysConfigModel model1 = new SysConfigModel
                        {
                            CfgName = item.ToString(),
                            Remark = item.GetFieldCaption(),
                            CfgValue = "1"
                        };
                        DBUtils.Delete(this, "Plu_SS_SysCfg", model1, "CfgName");
                        DBUtils.Insert(this, "Plu_SS_SysCfg", model1, "ID");
                    }
                    continue;
                }
                if (key.Equals("WMSBuyerRemark"))
                {
                    EnumDescription[] descs = EnumDescription.GetAllFields(typeof(WMSBuyerRemark));
                    for (int i = 0; i < descs.Length; i++)
                    {
                        var row = descs[i];
                        var model1 = new SysConfigModel
                        {
                            CfgName = row.FieldName,
                            Remark = row.EnumCaption,
                            CfgValue = "0"
                        };
                        DBUtils.Delete(this, "Plu_SS_SysCfg", model1, "CfgName");
                        if (!(hash[key] as List<WMSBuyerRemark>).Exists(a => a.ToString() == row.FieldName))
                        {
                            DBUtils.Insert(this, "Plu_SS_SysCfg", model1, "ID");
                        }
                    }
                    foreach (WMSBuyerRemark item in hash[key] as List<WMSBuyerRemark>)
                    {
                        SysConfigModel model1 = new SysConfigModel
                        {
                            CfgName = item.ToString(),
                            Remark = item.GetFieldCaption(),
                            CfgValue = "1"
                        };
                        DBUtils.Delete(this, "Plu_SS_SysCfg", model1, "CfgName");
                        DBUtils.Insert(this, "Plu_SS_SysCfg", model1, "ID");
                    }
                    continue;
                }
                if (key.Equals("InStock"))
                {
                    EnumDescription[] descs = EnumDescription.GetAllFields(typeof(InStockRemark));
                    for (int i = 0; i < descs.Length; i++)
                    {
                        var row = descs[i];
                        var model1 = new SysConfigModel
                        {
                            CfgName = row.FieldName,
                            Remark = row.EnumCaption,
                            CfgValue = "0"
                        };
                        DBUtils.Delete(this, "Plu_SS_SysCfg", model1, "CfgName");
                        if (!(hash[key] as List<InStockRemark>).Exists(a => a.ToString() == row.FieldName))
                        {
                            DBUtils.Insert(this, "Plu_SS_SysCfg", model1, "ID");
                        }
                    }
                    foreach (InStockRemark item in hash[key] as List<InStockRemark>)
                    {
                        SysConfigModel model1 = new SysConfigModel
                        {
                            CfgName = item.ToString(),
                            Remark = item.GetFieldCaption(),
                            CfgValue = "1"
                        };
                        DBUtils.Delete(this, "Plu_SS_SysCfg", model1, "CfgName");
                        DBUtils.Insert(this, "Plu_SS_SysCfg", model1, "ID");
                    }
                    continue;
                }
                if (key.Equals("OutStock"))
                {
                    EnumDescription[] descs = EnumDescription.GetAllFields(typeof(OutStockRemark));
                    for (int i = 0; i < descs.Length; i++)
                    {
                        var row = descs[i];
                        var model1 = new SysConfigModel
                        {
                            CfgName = row.FieldName,
                            Remark = row.EnumCaption,
                            CfgValue = "0"
                        };
                        DBUtils.Delete(this, "Plu_SS_SysCfg", model1, "CfgName");
                        if (!(hash[key] as List<OutStockRemark>).Exists(a => a.ToString() == row.FieldName))
                        {
                            DBUtils.Insert(this, "Plu_SS_SysCfg", model1, "ID");
                        }
                    }
                    foreach (OutStockRemark item in hash[key] as List<OutStockRemark>)
                    {
                        SysConfigModel model1 = new SysConfigModel
                        {
                            CfgName = item.ToString(),
                            Remark = item.GetFieldCaption(),
                            CfgValue = "1"
                        };
                        DBUtils.Delete(this, "Plu_SS_SysCfg", model1, "CfgName");
                        DBUtils.Insert(this, "Plu_SS_SysCfg", model1, "ID");
                    }
                    continue;
                }
                if (key.Equals("WMSSalerRemark"))
                {
                    EnumDescription[] descs = EnumDescription.GetAllFields(typeof(WMSSalerRemark));
                    for (int i = 0; i < descs.Length; i++)
                    {
                        var row = descs[i];
                        var model1 = new SysConfigModel
                        {
                            CfgName = row.FieldName,
                            Remark = row.EnumCaption,
                            CfgValue = "0"
                        };
                        DBUtils.Delete(this, "Plu_SS_SysCfg", model1, "CfgName");
                        if (!(hash[key] as List<WMSSalerRemark>).Exists(a => a.ToString() == row.FieldName))
                        {
                            DBUtils.Insert(this, "Plu_SS_SysCfg", model1, "ID");
                        }
                    }
                    foreach (WMSSalerRemark item in hash[key] as List<WMSSalerRemark>)
                    {
                        SysConfigModel model1 = new SysConfigModel
                        {
                            CfgName = item.ToString(),
                            Remark = item.GetFieldCaption(),
                            CfgValue = "1"
                        };
                        DBUtils.Delete(this, "Plu_SS_SysCfg", model1, "CfgName");
                        DBUtils.Insert(this, "Plu_SS_SysCfg", model1, "ID");
                    }
                    continue;
                }
                // These three keys are not written as SysCfg rows here. PluInUrl goes to
                // Plu_SS_SysInfo, OpenWMS is written by SaveOther, and IsAlibaba is only read by
                // IsShowAl.
                if (key.Equals("IsAlibaba") || key.Equals("PluInUrl") || key.Equals("OpenWMS"))
                    continue;
                string[] logisticReturnTypes = new string[]
                        {
                        "LogisticReturn_SaleBill",
                        "LogisticReturn_SaleOrder"
                        };
                // A plain value that is missing is stored as an empty string, so the row still
                // exists and QueryListData returns the key with an empty value.
                string cfgValue = hash.GetValue<string>(key, string.Empty) ?? string.Empty;
                if (logisticReturnTypes.Any(x => x == key))
                {
                    if (hash[key] == null)
                        continue;
                    cfgValue = hash[key].ToJson();
                }
                // Remark falls back to null when the model does not describe the key. SaveOther
                // stores an empty string in the same case.
                var itemdes = EnumDescription.GetAllFields(typeof(SysSetGridModel), true).FirstOrDefault(a => a.EnumDisplayText == key);
                SysConfigModel configModel = new SysConfigModel
                {
                    CfgName = key,
                    Remark = itemdes?.EnumCaption,
                    CfgValue = cfgValue
                };
                // Delete by CfgName followed by insert leaves one current row per key, matching
                // how QueryListData reads them.
                DBUtils.Delete(this, "Plu_SS_SysCfg", configModel, "CfgName");
                DBUtils.Insert(this, "Plu_SS_SysCfg", configModel, "ID");
            }
        }

        #endregion
    }
}
