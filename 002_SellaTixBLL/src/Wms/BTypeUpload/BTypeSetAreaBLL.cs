/*
 * Lists customer/organization records or warehouse records for a grid, adds an "地址解析录入" action
 * column to each row, and writes parsed area data back to the database. Both QueryListData
 * overloads pick a DAL query from queryParams.Type and DefaultSetting.Product, then pass the table
 * through CreateBaseHandle. AnalysisCustomInfo reads records for a list of IDs, runs each Address
 * through ReceiverAnalyzeBLL and saves the result through the same DAL save methods that
 * SaveAreaInfo uses. GetBtypeAutoUpdateIds keeps the highest btype updatetag in a text file
 * between calls, so each call returns only the IDs changed since the previous call.
 */
using Carpa.Web.Script;
using SellaTix.BLL.ExpressPrint;
using SellaTix.BLL.Report;
using SellaTix.DAL;
using SellaTix.DAL.Wms.BTypeUpload;
using SellaTix.Interface;
using SellaTix.Model.ExpressPrint;
using SellaTix.Model.Model;
using SellaTix.Model.WMS;
using SellaTix.Model.WMS.BTypeUpload;
using SellaTix.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace SellaTix.BLL.Wms.BTypeUpload
{
    /// <summary>
    /// 模块设置地区逻辑层
    /// </summary>
    [StructureMap.Pluggable("BTypeSetArea")]
    [AutoCreateDAL]
    public class BTypeSetAreaBLL : DbReportBLLParent<BTypeSetAreaDAL, BTypeQueryModel>, ITCBusiness
    {
        /// <summary>
        /// 获得组织树数据
        /// </summary>
        /// <returns></returns>
        public ITreeNode GetTreeData()
        {
            // Assigned inside the CreateDbHelper callback, so it stays null if the callback never
            // runs.
            ITreeNode returnTreeNode = null;
            CreateDbHelper<BTypeSetAreaBaseDAL>((DbHelper db, BTypeSetAreaBaseDAL dal) =>
            {
                DataTable queryTreeTable = new DataTable();
                //从数据表中获得数据
                queryTreeTable = dal.GetTreeData();
                // Builds the tree from the flat table by naming its BTypeName, BTypeID and ParID
                // columns.
                returnTreeNode = new DbTreeDataSource(queryTreeTable, "BTypeName", "BTypeID", "ParID", 0);
            }, () => DataAccessFactory.CreateDAL<BTypeSetAreaBaseDAL>());
            return returnTreeNode;
        }

        /// <summary>
        /// 加載數據列表
        /// </summary>
        public override void QueryListData(BTypeQueryModel queryParams, ResultData result)
        {
            DataTable queryTable = new DataTable();
            // Type 2 takes the stock queries and every other Type takes the BType queries. Unlike
            // the DbHelper overload, this overload has no separate branch for other types, and it
            // passes null instead of a DbHelper.
            if (queryParams.Type == 2)
            {
                // Products are tested in order. CaiMao and CMSaas share one query, and any product
                // not listed falls through to the HH query.
                if(DefaultSetting.Product == Model.Enumeration.ERPProduct.FenXiao)
                {
                    queryTable = DAL.QueryFXStockListData(queryParams, null);
                }
                else if(DefaultSetting.Product == Model.Enumeration.ERPProduct.ValviLixNet)
                {
                    queryTable = DAL.QueryFZNNETStockListData(queryParams, null);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.ValviLixS)
                {
                    queryTable = DAL.QueryFZSStockListData(queryParams, null);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.CaiMao || DefaultSetting.Product == Model.Enumeration.ERPProduct.CMSaas)
                {
                    queryTable = DAL.QueryCMStockListData(queryParams, null);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.QianFang)
                {
                    queryTable = DAL.QueryQFStockListData(queryParams, null);
                }
                else
                {
                    queryTable = DAL.QueryHHStockListData(queryParams, null);
                }
            }
            else
            {
                if (DefaultSetting.Product == Model.Enumeration.ERPProduct.FenXiao)
                {
                    queryTable = DAL.QueryFXBTypeListData(queryParams, null);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.ValviLixNet)
                {
                    queryTable = DAL.QueryFZNNETBTypeListData(queryParams, null);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.ValviLixS)
                {
                    queryTable = DAL.QueryFZSBTypeListData(queryParams, null);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.CaiMao || DefaultSetting.Product == Model.Enumeration.ERPProduct.CMSaas)
                {
                    queryTable = DAL.QueryCMBTypeListData(queryParams, null);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.QianFang)
                {
                    queryTable = DAL.QueryQFBTypeListData(queryParams, null);
                }
                else
                {
                    queryTable = DAL.QueryHHBTypeListData(queryParams, null);
                }
            }
            //增加地址解析录入
            CreateBaseHandle(queryTable);
            // By this point the table carries the extra BaseHandle column added by
            // CreateBaseHandle.
            result.Data = queryTable;
        }

        /// <summary>
        /// 產生分頁數據表
        /// </summary>
        public override IPagerDataSource PageDataSource(BTypeQueryModel queryParams)
        {
            // The pager calls back into QueryListData to load its rows.
            return new GridDbPagerSource<BTypeQueryModel>(queryParams, QueryListData);
        }

        /// <summary>
        /// 创建功能按钮
        /// </summary>
        public void CreateBaseHandle(DataTable dt)
        {
            // DataColumnCollection.Add throws if a BaseHandle column already exists, so each table
            // must pass through this method only once.
            dt.Columns.Add("BaseHandle", typeof(string));

            // An empty table still gets the column. Each row builds its own one-item list, so rows
            // share no list instance.
            foreach (DataRow row in dt.Rows)
            {
                List<DynamicColumnModel> listDynamic = new List<DynamicColumnModel>();
                //增加按钮
                AddDynamicItem(new DynamicColumnModel()
                {
                    Title = "地址解析录入"
                }, ref listDynamic);

                // The rendered string for the single "地址解析录入" item becomes the cell value.
                row["BaseHandle"] = PageUtils.CreateDynamicColumn(listDynamic);
            }
        }

        /// <summary>
        /// Returns btype IDs whose updatetag lies above the mark stored in the file and at or below
        /// the current database maximum, then stores that maximum as the new mark.
        /// </summary>
        public IEnumerable<string> GetBtypeAutoUpdateIds()
        {
            // The file holds only the last stored maximum, written as plain decimal text.
            var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data\\BtypeAutoUpdateMaxTag.bat");
            
            //数据源最大值
            long dbMax = 0;
            CreateDbHelper(db =>
            {
                // MAX over an empty table returns NULL (DBNull), so dbMax stays 0 in that case.
                var max = db.ExecuteScalerSQL("SELECT MAX(updatetag) FROM dbo.btype");
                if (max != null && max != DBNull.Value)
                {
                    dbMax = Convert.ToInt64(max);
                }
            });
            
            //文件最大值
            long lastMax = 0;
            // A missing file or unparsable content leaves lastMax at 0, so the first call returns
            // every row with updatetag from 1 up to dbMax.
            if (File.Exists(filePath))
            {
                long numberVal;
                var fileContent = File.ReadAllText(filePath);
                if (long.TryParse(fileContent, out numberVal))
                {
                    lastMax = numberVal;
                }
            }

            IEnumerable<string> result = null;
            CreateDbHelper(db => {
                db.AddParameter("@MIN", lastMax);
                db.AddParameter("@MAX", dbMax);
                // The range is lower-exclusive and upper-inclusive. For example, with lastMax 100
                // and dbMax 150, tags 101 through 150 are returned and tag 100 is not, because it
                // was returned last time.
                var dbResult = db.Select("SELECT btypeId FROM dbo.btype WHERE updatetag> @MIN AND updatetag<=@MAX");

                // When no rows match, result stays null rather than empty, so callers must check
                // for null.
                if (dbResult != null && dbResult.Count > 0)
                {
                    // The LINQ Select is deferred, so the IDs are read from dbResult only when the
                    // caller enumerates them.
                    result = dbResult.Select(x => x["btypeId"].ToString()); 
                }
            });

            // The mark is written even when nothing changed. Rows updated after the MAX query get
            // tags above dbMax and are picked up on the next call.
            File.WriteAllText(filePath, dbMax.ToString());

            return result;
        }

        public ResultData AnalysisCustomInfo(List<string> btypeIDList, string type)
        {
            // IsSuccess becomes true only when the callback runs to its end after every row has
            // been saved.
            ResultData re = new ResultData();

            CreateDbHelper(db =>
            {
                DataTable custTable = new DataTable();
                // Only "Custom" and "Org" read customer data. Any other value, including null,
                // reads warehouse data. The same test at the save step below chooses the matching
                // save method.
                if(type == "Custom" || type == "Org")
                {
                    custTable = DAL.GetCustomInfo(btypeIDList, db);
                }
                else
                {
                    custTable = DAL.GetWhsInfo(btypeIDList, db);
                }
                
                foreach (DataRow m in custTable.Rows)
                {
                    CustomNode[] newAddressList = null;

                    //地址解析获取数据
                    ResultData accountData = new ReceiverAnalyzeBLL().AnalyzeReceiver(m["Address"].ToString(), out newAddressList, false, false, false);
                    ReceiverAnalyzeModel accountModel = (ReceiverAnalyzeModel)accountData.Data;

                    // When analysis yields no model, a fallback with AreaID 0, empty AreaName and
                    // PostCode, and the original address is used, so the row is still saved.
                    if (accountModel == null)
                    {
                        accountModel = new ReceiverAnalyzeModel()
                        {
                            AreaID = 0,
                            AreaName = "",
                            PostCode = "",
                            Address = m["Address"].ToString()
                        };
                    }

                    // This branch chooses the customer save, while the else branch chooses the
                    // warehouse save. Both send the same fields, copied from the row and the
                    // analysis result.
                    if (type == "Custom" || type == "Org")
                    {
                        //客户信息
                        DAL.SaveAreaInfo(new BTypeAreaModel()
                        {
                            BTypeID = m["BTypeID"].ToString(),
                            LinkMan1 = m["LinkMan"].ToString(),
                            LinkTel1 = m["Tel"].ToString(),
                            LinkMobile1 = m["MTel"].ToString(),
                            AreaID = accountModel.AreaID.ToInt(),
                            AreaName = accountModel.AreaName,
                            PostCode = accountModel.PostCode,
                            TelAndAddress = accountModel.Address,
                            Type = m["Type"].ToString(),
                            Bank = m["Bank"].ToString(),
                            BankAndAcount = m["BankAndAcount"].ToString(),
                            BankName = m["BankName"].ToString(),
                            Comment = m["Comment"].ToString()
                        }, db);

                    }
                    else
                    {
                        //仓库信息
                        DAL.SaveWhsAreaInfo(new BTypeAreaModel()
                        {
                            BTypeID = m["BTypeID"].ToString(),
                            LinkMan1 = m["LinkMan"].ToString(),
                            LinkTel1 = m["Tel"].ToString(),
                            LinkMobile1 = m["MTel"].ToString(),
                            AreaID = accountModel.AreaID.ToInt(),
                            AreaName = accountModel.AreaName,
                            PostCode = accountModel.PostCode,
                            TelAndAddress = accountModel.Address,
                            Type = m["Type"].ToString(),
                            Bank = m["Bank"].ToString(),
                            BankAndAcount = m["BankAndAcount"].ToString(),
                            BankName = m["BankName"].ToString(),
                            Comment = m["Comment"].ToString(),
                        }, db);
                    }
                }

                // Reached only after every row in custTable has been processed.
                re.IsSuccess = true;
            });
            return re;
        }

        /// <summary>
        /// 增加动态添加项
        /// </summary>
        /// <param name="dynamicItem"></param>
        /// <param name="listDynamic"></param>
        public void AddDynamicItem(DynamicColumnModel dynamicItem, ref List<DynamicColumnModel> listDynamic)
        {
            // Appends the item to the caller's list. CreateBaseHandle builds its button list
            // through this method.
            listDynamic.Add(dynamicItem);
        }

        /// <summary>
        /// The DbHelper-based overload returns its table inside a new ResultData. Type 0 is
        /// customers, Type 2 is stock, and any other Type falls into the last block.
        /// </summary>
        public override ResultData QueryListData(BTypeQueryModel queryParams, DbHelper db)
        {
            ResultData result = new ResultData();
            DataTable queryTable = new DataTable();
            if (queryParams.Type == 2)
            {
                if (DefaultSetting.Product == Model.Enumeration.ERPProduct.FenXiao)
                {
                    queryTable = DAL.QueryFXStockListData(queryParams, db);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.ValviLixNet )
                {
                    queryTable = DAL.QueryFZNNETStockListData(queryParams, db);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.ValviLixS)
                {
                    queryTable = DAL.QueryFZSStockListData(queryParams, db);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.CaiMao || DefaultSetting.Product == Model.Enumeration.ERPProduct.CMSaas)
                {
                    queryTable = DAL.QueryCMStockListData(queryParams, db);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.QianFang)
                {
                    queryTable = DAL.QueryQFStockListData(queryParams, db);
                }
                else
                {
                    queryTable = DAL.QueryHHStockListData(queryParams, db);
                }
            }
            else if(queryParams.Type == 0)//客戶
            {
                if (DefaultSetting.Product == Model.Enumeration.ERPProduct.FenXiao)
                {
                    queryTable = DAL.QueryFXBTypeListData(queryParams, db);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.ValviLixNet)
                {
                    queryTable = DAL.QueryFZNNETBTypeListData(queryParams, db);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.ValviLixS)
                {
                    queryTable = DAL.QueryFZSBTypeListData(queryParams, db);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.CaiMao || DefaultSetting.Product == Model.Enumeration.ERPProduct.CMSaas)
                {
                    queryTable = DAL.QueryCMBTypeListData(queryParams, db);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.QianFang)
                {
                    queryTable = DAL.QueryQFBTypeListData(queryParams, db);
                }
                else
                {
                    queryTable = DAL.QueryHHBTypeListData(queryParams, db);
                }
            }
            else //仓庫等其他
            {
                if (DefaultSetting.Product == Model.Enumeration.ERPProduct.FenXiao)
                {
                    queryTable = DAL.QueryFXBTypeListData(queryParams, db);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.ValviLixNet)
                {
                    // This is the only product that uses a branch-specific query for non-customer,
                    // non-stock types.
                    queryTable = DAL.QueryFZNNETBranchListData(queryParams, db);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.ValviLixS)
                {
                    queryTable = DAL.QueryFZSBTypeListData(queryParams, db);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.CaiMao || DefaultSetting.Product == Model.Enumeration.ERPProduct.CMSaas)
                {
                    queryTable = DAL.QueryCMBTypeListData(queryParams, db);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.QianFang)
                {
                    queryTable = DAL.QueryQFBTypeListData(queryParams, db);
                }
                else
                {
                    queryTable = DAL.QueryHHBTypeListData(queryParams, db);
                }
            }
            
            //增加地址解析录入
            CreateBaseHandle(queryTable);
            // The table already carries the BaseHandle column, added the same way as in the other
            // overload.
            result.Data = queryTable;

            return result;
        }

        /// <summary>
        /// Applies the same rule as AnalysisCustomInfo: "Custom" or "Org" saves customer area data,
        /// and any other value saves warehouse area data. Both go through one DbHelper.
        /// </summary>
        public void SaveAreaInfo(BTypeAreaModel areaInfo, string type)
        {
            CreateDbHelper(db =>
            {
                if (type == "Custom" || type == "Org")
                {
                    DAL.SaveAreaInfo(areaInfo, db);
                }
                else
                {
                    DAL.SaveWhsAreaInfo(areaInfo, db);
                }
            });
        }
    }
}
