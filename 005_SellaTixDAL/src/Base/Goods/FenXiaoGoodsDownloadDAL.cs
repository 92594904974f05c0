/*
 * Saves downloaded goods into the goods tables through the stored procedure
 * Gp_AddWdDownLoadPtypeHasParID, one item per transaction, with each item's units and SKUs passed
 * as table parameters. Export takes an in-memory list and always files items under category
 * "00000"; it rethrows on the first failure. ReplaceToGoods reads staged rows from erp_ptype,
 * decodes their units and SKUs from JSON, and deletes each staged row once the procedure returns a
 * new id. Its failures go into the caller's errors list instead of being thrown. Both walk their
 * input in pages of 99 rows, and all database work goes through the shared Db helper, whose bound
 * parameters must be added before the command that uses them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using SellaTix.Utils;
using Carpa.Web.Script;
using Newtonsoft.Json;
using SellaTix.Model.Response.Goods;

namespace SellaTix.DAL.Base.Goods
{
    /// <summary>
    /// 分销（新）
    /// </summary>
    public class FenXiaoGoodsDownloadDAL : GoodsDownloadDAL
    {
        /// <summary>
        /// Does no setup of its own, so Db is whatever the base parameterless constructor leaves.
        /// </summary>
        public FenXiaoGoodsDownloadDAL()
        {

        }

        public FenXiaoGoodsDownloadDAL(string connectionString)
            : base(connectionString)
        {
            // After the base constructor runs with the same connection string, Db is replaced with
            // a new DbHelper built here.
            Db = new DbHelper(connectionString);
        }

        /// <summary>
        /// Hands the given DbHelper to the base constructor without creating another one.
        /// </summary>
        public FenXiaoGoodsDownloadDAL(DbHelper dbHelper)
            : base(dbHelper)
        {
        }

        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="list"></param>
        public void Export(IHashObjectList list, string userId)
        {
            // Export always uses the root category code "00000", so the parent-code prefix
            // computed below is empty.
            string noCodeCateGory = "00000";
            // A null or empty list returns before any database call.
            if (list == null || !list.Any())
                return;

            // @ParId is bound first because the scalar query below refers to it.
            Db.AddParameter("@ParId", noCodeCateGory);
            //获取分类最大编码
            int maxCate = ConvertExtension.ToInt(Db.ExecuteScalerSQL("SELECT sonnum FROM dbo.ptype WHERE ParId=@ParId "));
            // The root code "00000" maps to an empty prefix; any other parent code would be
            // prepended to child codes.
            string parCode = noCodeCateGory == "00000" ? string.Empty : noCodeCateGory;

            // Zero-pads the current sonnum to five digits, e.g. sonnum 7 gives "00007"; the
            // post-increment uses the value before adding one.
            string newCode = parCode + (maxCate++).ToString().PadLeft(5, '0');
            // Ceiling division into pages of 99: 250 items give 2 full pages plus 52 left over, so
            // 3 pages; 198 items give exactly 2.
            int pageCount = list.Count % 99 == 0 ? list.Count / 99 : (list.Count / 99) + 1;

            // The pageCount > 0 check adds nothing for a non-empty list, since every non-empty
            // count yields at least one page.
            for (int pageIndex = 1; pageIndex <= pageCount && pageCount > 0; pageIndex++)
            {
                //取出99行的数据
                var dtt = list.Skip((pageIndex - 1) * 99).Take(99).ToList();

                foreach (var item in dtt)
                {
                    try
                    {
                        // Each item gets its own transaction, so items committed earlier stay
                        // saved if a later one fails.
                        Db.BeginTransaction();
                        string ptypeid = string.Empty;
                        string errorMsg = string.Empty;
                        //多单位
                        DataTable dt_Units = new DataTable();
                        dt_Units.Columns.Add("UnitName");
                        dt_Units.Columns.Add("BarCode");
                        dt_Units.Columns.Add("Rate");
                        // Export sends a single unit row made from Unit1 and BarCode, with rate
                        // "0" and empty strings for missing values.
                        DataRow drUnits = dt_Units.NewRow();
                        drUnits["UnitName"] = item.GetValue<string>("Unit1", string.Empty);
                        drUnits["BarCode"] = item.GetValue<string>("BarCode", string.Empty);
                        drUnits["Rate"] = "0";
                        dt_Units.Rows.Add(drUnits);
                        //多规格
                        DataTable dt_FreeItems = new DataTable();
                        dt_FreeItems.Columns.Add("SkuCode");
                        dt_FreeItems.Columns.Add("SkuName");
                        dt_FreeItems.Columns.Add("BarCode");
                        dt_FreeItems.Columns.Add("Weight");
                        dt_FreeItems.Columns.Add("Size");
                        dt_FreeItems.Columns.Add("Price");
                        dt_FreeItems.Columns.Add("Price2");
                        dt_FreeItems.Columns.Add("Price3");
                        dt_FreeItems.Columns.Add("Price4");
                        dt_FreeItems.Columns.Add("Price5");
                        // Export sends a single SKU row mirroring the item: code and name are
                        // capped at 200 characters, weight and size are zero, and missing prices
                        // default to 0.
                        DataRow drFreeItems = dt_FreeItems.NewRow();
                        drFreeItems["SkuCode"] = StringHelper.SubString(item.GetValue<string>("UserCode", string.Empty), 200);
                        drFreeItems["SkuName"] = StringHelper.SubString(item.GetValue<string>("FullName", string.Empty), 200);
                        drFreeItems["BarCode"] = item.GetValue<string>("BarCode", string.Empty);
                        drFreeItems["Weight"] = 0;
                        drFreeItems["Size"] = 0;
                        drFreeItems["Price"] = item.GetValue<decimal>("Price", 0m);
                        drFreeItems["Price2"] = item.GetValue<decimal>("Price2", 0m);
                        drFreeItems["Price3"] = item.GetValue<decimal>("Price3", 0m);
                        drFreeItems["Price4"] = item.GetValue<decimal>("Price4", 0m);
                        drFreeItems["Price5"] = item.GetValue<decimal>("Price5", 0m);
                        dt_FreeItems.Rows.Add(drFreeItems);


                        Db.AddParameter("@ParId", noCodeCateGory);
                        // Code and name are capped at 200 characters and the comment at 250; the
                        // standard goes through uncut.
                        Db.AddParameter("@UserCode", StringHelper.SubString(item["UserCode"].ToString(), 200));
                        Db.AddParameter("@FullName", StringHelper.SubString(item["FullName"].ToString(), 200));
                        Db.AddParameter("@standard", item["Standard"].ToString());
                        Db.AddParameter("@Comment", StringHelper.SubString(item["Comment"].ToString(), 250));
                        string baseUnitFullName = item["Unit1"].ToString();
                        // An empty Unit1 falls back to the base unit name "pcs".
                        if (string.IsNullOrEmpty(baseUnitFullName))
                        {
                            baseUnitFullName = "pcs";
                        }
                        Db.AddParameter("@baseUnitFullName", baseUnitFullName);
                        // Export sends an empty entry code, while ReplaceToGoods sends the staged
                        // barcode.
                        Db.AddParameter("@EntryCode", string.Empty);

                        // Both output parameters start as empty strings; their values are read
                        // back by name from the result hash.
                        Db.AddOutputParameter("@ErrorMsg", errorMsg);
                        Db.AddOutputParameter("@PTypeID", ptypeid);
                        Db.AddParameter("@units", dt_Units);
                        Db.AddParameter("@FreeItems", dt_FreeItems);
                        Db.AddParameter("@OperatorID", userId);

                        IHashObject result = Db.ExecuteOutputParameterProcedure("Gp_AddWdDownLoadPtypeHasParID");
                        // An error message from the procedure is turned into an exception so that
                        // it takes the same rollback path as any other failure.
                        if (!string.IsNullOrEmpty(result.GetValue<string>("@ErrorMsg")))
                        {
                            throw new Exception("保存失败，原因：" + result.GetValue<string>("@ErrorMsg"));
                        }

                        Db.CommitTransaction();

                    }
                    catch (Exception ex)
                    {
                        // Rolls back only if a transaction is still open, then rethrows, so Export
                        // stops at the first failed item.
                        if (Db.HasBegunTransaction)
                        {
                            Db.RollbackTransaction();
                        }
                        throw ex;
                    }
                }

            }
        }


        /// <summary>
        /// 分页查询datatable 页码从1开始，0返回全部
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public DataTable GetPagedTable(DataTable dt, int pageIndex, int pageSize)
        {
            //如果是第0页 则返回所有
            if (pageIndex == 0)
                return dt;
            // Copy followed by Clear gives an empty table with the same columns to receive the
            // page rows.
            DataTable newdt = dt.Copy();
            newdt.Clear();
            //分页 定义起始 终止位置
            int rowbegin = (pageIndex - 1) * pageSize;
            // For pageIndex 2 and pageSize 99, rowbegin is 99 and rowend is 198 (exclusive), so
            // rows 99 to 197 are taken.
            int rowend = pageIndex * pageSize;

            // A page that starts past the last row returns the empty copy.
            if (rowbegin >= dt.Rows.Count)
                return newdt;

            // Clamps the last page: with 150 rows, page 2 ends at 150 and copies rows 99 to 149.
            if (rowend > dt.Rows.Count)
                rowend = dt.Rows.Count;
            for (int i = rowbegin; i <= rowend - 1; i++)
            {
                DataRow newdr = newdt.NewRow();
                DataRow dr = dt.Rows[i];
                foreach (DataColumn column in dt.Columns)
                {
                    // Values are copied by column name into rows owned by newdt rather than adding
                    // rows that belong to dt.
                    newdr[column.ColumnName] = dr[column.ColumnName];
                }
                newdt.Rows.Add(newdr);
            }
            return newdt;
        }
        /// <summary>
        /// 处理
        /// </summary>
        /// <param name="ptypeid"></param>
        /// <returns></returns>
        public override string ReplaceToGoods(string ptypeid, List<GoodsInfoResponse> errors, string parId, string userId)
        {
            // Collects the new goods ids returned by the procedure as a comma-separated list.
            string ptypeid1 = string.Empty;
            List<string> paramNames = GetParams(ptypeid, parId);
            // When no ids remain after splitting, returns an empty string without querying.
            if (paramNames.Count == 0)
            {
                return string.Empty;
            }

            // The IN list holds only generated names such as @ptypeid0,@ptypeid1; GetParams has
            // already bound their values on Db.
            string cmmdText = "SELECT * FROM erp_ptype WHERE PtypeID IN (" + string.Join(",", paramNames) + ")";
            DataTable dt = Db.ExecuteSQL(cmmdText);
            Db.AddParameter("@ParId", parId);
            //获取分类最大编码
            int maxCate = ConvertExtension.ToInt(Db.ExecuteScalerSQL("SELECT sonnum FROM dbo.ptype WHERE ParId=@ParId "));
            // A parent code of "00000" yields an empty prefix; any other parId becomes the prefix.
            string parCode = parId == "00000" ? string.Empty : parId;

            string newCode = parCode + (maxCate++).ToString().PadLeft(5, '0');
            // Same ceiling division as Export, applied to the staged rows found.
            int pageCount = dt.Rows.Count % 99 == 0 ? dt.Rows.Count / 99 : (dt.Rows.Count / 99) + 1;

            for (int pageIndex = 1; pageIndex <= pageCount && pageCount > 0; pageIndex++)
            {
                //取出99行的数据
                DataTable dtt = GetPagedTable(dt, pageIndex, 99);

                foreach (DataRow row in dtt.Rows)
                {
                    try
                    {
                        // One transaction per staged row, covering both the insert and the removal
                        // of the staged row.
                        Db.BeginTransaction();
                        string newPtypeId = string.Empty;
                        string errorMsg = string.Empty;
                        //多单位
                        DataTable dt_Units = new DataTable();
                        dt_Units.Columns.Add("UnitName");
                        dt_Units.Columns.Add("BarCode");
                        dt_Units.Columns.Add("Rate");
                        // An empty or DBNull units column (DBNull prints as an empty string)
                        // leaves the units table with no rows.
                        if (!string.IsNullOrEmpty((row["units"] ?? string.Empty).ToString()))
                        {
                            // Units are decoded from JSON; a null UnitName or BarCode is stored as
                            // an empty string.
                            var units = JsonConvert.DeserializeObject<List<UnitInfo>>((row["units"] ?? string.Empty).ToString());
                            foreach (var val in units)
                            {
                                DataRow drUnits = dt_Units.NewRow();
                                drUnits["UnitName"] = val.UnitName ?? string.Empty;
                                drUnits["BarCode"] = val.BarCode ?? string.Empty;
                                drUnits["Rate"] = val.Rate;
                                dt_Units.Rows.Add(drUnits);
                            }
                        }

                        //多规格
                        DataTable dt_FreeItems = new DataTable();
                        dt_FreeItems.Columns.Add("SkuCode");
                        dt_FreeItems.Columns.Add("SkuName");
                        dt_FreeItems.Columns.Add("BarCode");
                        dt_FreeItems.Columns.Add("Weight");
                        dt_FreeItems.Columns.Add("Size");
                        dt_FreeItems.Columns.Add("Price");
                        dt_FreeItems.Columns.Add("Price2");
                        dt_FreeItems.Columns.Add("Price3");
                        dt_FreeItems.Columns.Add("Price4");
                        dt_FreeItems.Columns.Add("Price5");
                        if (!string.IsNullOrEmpty((row["skus"] ?? string.Empty).ToString()))
                        {
                            // SKUs are decoded from JSON and their values copied as they stand,
                            // without truncation or defaults.
                            var skus = JsonConvert.DeserializeObject<List<SkuInfo>>((row["skus"] ?? string.Empty).ToString());
                            foreach (var val in skus)
                            {
                                DataRow drFreeItems = dt_FreeItems.NewRow();
                                drFreeItems["SkuCode"] = val.SkuCode;
                                drFreeItems["SkuName"] = val.SkuName;
                                drFreeItems["BarCode"] = val.BarCode;
                                drFreeItems["Weight"] = val.Weight;
                                drFreeItems["Size"] = val.Size;
                                drFreeItems["Price"] = val.Price;
                                drFreeItems["Price2"] = val.Price2;
                                drFreeItems["Price3"] = val.Price3;
                                drFreeItems["Price4"] = val.Price4;
                                drFreeItems["Price5"] = val.Price5;
                                dt_FreeItems.Rows.Add(drFreeItems);
                            }
                        }

                        Db.AddParameter("@ParId", parId);
                        // Staged columns use their own names (pusercode, pfullname, pcomment) and
                        // are passed without length caps.
                        Db.AddParameter("@UserCode", row["pusercode"].ToString());
                        Db.AddParameter("@FullName", row["pfullname"].ToString());
                        Db.AddParameter("@standard", row["Standard"].ToString());
                        Db.AddParameter("@Comment", row["pcomment"].ToString());
                        string baseUnitFullName = row["Unit1"].ToString();
                        if (string.IsNullOrEmpty(baseUnitFullName))
                        {
                            baseUnitFullName = "pcs";
                        }
                        Db.AddParameter("@baseUnitFullName", baseUnitFullName);
                        // The staged barcode is sent as the entry code.
                        Db.AddParameter("@EntryCode", row["barcode"].ToString());
                        Db.AddOutputParameter("@ErrorMsg", errorMsg);
                        Db.AddOutputParameter("@PTypeID", newPtypeId);
                        Db.AddParameter("@units", dt_Units);
                        Db.AddParameter("@FreeItems", dt_FreeItems);
                        Db.AddParameter("@OperatorID", userId);

                        IHashObject result = Db.ExecuteOutputParameterProcedure("Gp_AddWdDownLoadPtypeHasParID");
                        if (!string.IsNullOrEmpty(result.GetValue<string>("@ErrorMsg")))
                        {
                            throw new Exception("保存失败，原因：" + result.GetValue<string>("@ErrorMsg"));
                        }

                        // The staged row is deleted only when a new id comes back, inside the same
                        // transaction, so a rollback keeps it for a retry. Ids 12 and 15 build
                        // "12,15,".
                        if (!string.IsNullOrEmpty(result.GetValue<string>("@PTypeID")))
                        {
                            ptypeid1 = ptypeid1 + result.GetValue<string>("@PTypeID") + ",";
                            Db.AddParameter("@PtypeID", row["PtypeID"].ToString());
                            Db.ExecuteNonQuerySQL("DELETE FROM erp_ptype WHERE PtypeID = @PtypeID ");
                        }

                        Db.CommitTransaction();
                    }
                    catch (Exception ex)
                    {
                        if (Db.HasBegunTransaction)
                        {
                            Db.RollbackTransaction();
                        }
                        // Records the failing row's code, name and message, then carries on with
                        // the next row instead of rethrowing.
                        errors.Add(new GoodsInfoResponse
                        {
                            GoodsCode = row["pusercode"].ToString(),
                            GoodsName = row["pfullname"].ToString(),
                            Message = ex.Message
                        });
                    }
                }

            }

            // Drops the trailing comma, so "12,15," returns "12,15"; if nothing was saved, returns
            // an empty string.
            return ptypeid1.TrimEnd(',');
        }

        /// <summary>
        /// 组装参数
        /// </summary>
        /// <param name="ptypeid"></param>
        /// <returns></returns>
        private List<string> GetParams(string ptypeid, string parId)
        {
            // Empty pieces are dropped, so "3,,5," yields two values bound as @ptypeid0 and
            // @ptypeid1.
            string[] lval = ptypeid.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            List<string> paramNames = new List<string>();
            for (int i = 0; i < lval.Length; i++)
            {
                string val = lval[i];
                paramNames.Add("@ptypeid" + i);
                Db.AddParameter("@ptypeid" + i, val);
            }
            // Also binds @parId on Db before returning the generated names.
            Db.AddParameter("@parId", parId);
            return paramNames;
        }
    }
}
