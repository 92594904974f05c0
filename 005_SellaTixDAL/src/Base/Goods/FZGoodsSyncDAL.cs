/*
 * Reads product records, their colors, sizes, barcodes and prices from the ERP's SQL tables and
 * turns them into goods and SKU objects for synchronization, and writes an upload flag back to the
 * product table. QuerySyncList and GetWMSGoodsList first call QueryGoods for the requested Rec
 * values, then QueryColor, QuerySize and QueryUnit for the same list. They pair every color row
 * with every size row of a product to form its SKUs, and take each SKU barcode from the matching
 * QueryUnit row. The query methods put numbered parameter placeholders into SQL templates and
 * register the values with Db.AddParameter before calling Db.ExecuteSQL. DoWhere turns the search
 * fields of the query model into WHERE fragments for QueryListData, and UpdateData sets
 * ptype.UpFlag, the column that the non-warehouse queries filter on.
 */
using Carpa.Logging;
using Carpa.Web.Script;
using SellaTix.Model.Entity.Goods;
using SellaTix.Utils;
using Newtonsoft.Json;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;


namespace SellaTix.DAL.Base.Goods
{
    /// <summary>
    /// 商品同步数据访问类
    /// </summary>
    [Pluggable("ValviLixNet")]
    public class FZGoodsSyncDAL : GoodsSyncDAL, Interface.Base.Goods.IGoodsSyncDAL
    {
        /// <summary>
        /// Builds the goods list for a normal (non-warehouse) sync. queryParams.PTypeID must hold
        /// the comma-separated Rec values to load, because QueryGoods, QueryColor, QuerySize and
        /// QueryUnit all build their IN lists from it.
        /// </summary>
        public override List<GoodsInfo> QuerySyncList(Model.Base.Goods.GoodsSyncModel queryParams)
        {
            List<GoodsInfo> goodslist = new List<GoodsInfo>();
            DataTable GoodsData = QueryGoods(queryParams);//查询商品档案            
            // Count limits the color, size and unit reload loop below to 10 passes. Each pass
            // decrements it, and the loop exits when it reaches 0, so there are at most 10 queries
            // of each kind and 9 one-second pauses between them.
            int Count = 10;//最大循环次数
            bool flag = true;
            //查询多条码档案,加载重试 
            DataTable colorData = null;
            DataTable sizeData = null;
            DataTable UnitData = null;

            // The loop stops early only when both the color and the size tables have rows.
            // UnitData is not checked. A product set with no colors or no sizes therefore goes
            // through all 10 passes, about 9 seconds, and then continues with empty tables.
            do
            {
                colorData = QueryColor(queryParams);
                sizeData = QuerySize(queryParams);
                UnitData = QueryUnit(queryParams);
                Count--;
                if (colorData != null && colorData.Rows?.Count > 0 && sizeData != null && sizeData.Rows?.Count > 0)
                    break;
                if (Count == 0)
                    break;
                System.Threading.Thread.Sleep(1000);
            } while (flag);

            foreach (DataRow dr in GoodsData.Rows)
            {
                GoodsInfo goodsInfo = new GoodsInfo()
                {
                    CategoryName = string.Empty,
                    ERPID = dr["Rec"].ToString(),
                    GoodsCode = dr["goodscode"].ToString(),
                    GoodsName = dr["goodsname"].ToString(),
                    IsValid = new string[] { "1", "2" }.Contains(dr["Stop"].ToString()) ? "N" : "Y",
                    IsService = dr["isservice"].ToInt(),
                    Remark = dr["Comment"].ToString(),
                    Spec = dr["Standard"].ToString(),
                    Model = dr["Type"].ToString(),
                    StockUnit = dr["Unit1"].ToString()
                };
                // Nested match over color rows and size rows: every color row whose rec equals
                // this product's rec is combined with every size row with the same rec. For
                // example, 2 colors and 3 sizes give 6 SKUs. A product with no color rows or no
                // size rows gets no SKUs.
                for (int j = 0; j < colorData.Rows.Count; j++) //颜色
                {
                    if (colorData.Rows[j]["rec"].ToString() == dr["rec"].ToString())
                    {
                        for (int z = 0; z < sizeData.Rows.Count; z++) //尺码
                        {
                            if (sizeData.Rows[z]["rec"].ToString() == dr["rec"].ToString())
                            {
                                SkuInfo skuInfo = null;
                                // With IsUploadPreSale set, Price1 is the retail price (saleprice)
                                // and Price2 to Price5 are preprice1 to preprice4 from the pivoted
                                // price columns of QueryGoods. QueryGoods wraps those columns in
                                // ISNULL(...,0), so a product with no price rows gives 0.
                                if (queryParams.IsUploadPreSale)
                                {
                                    // SkuCode takes the color barcode, or the color name when the
                                    // barcode is empty, then "-", then the size barcode or size
                                    // name in the same way. For example, a color with an empty
                                    // barcode and name "Red" plus a size with barcode "S01" gives
                                    // "Red-S01".
                                    skuInfo = new SkuInfo
                                    {
                                        SkuCode = (colorData.Rows[j]["barcode"].ToString() == "" ? colorData.Rows[j]["name"].ToString() : colorData.Rows[j]["barcode"].ToString()) + "-" +
                                       (sizeData.Rows[z]["barcode"].ToString() == "" ? sizeData.Rows[z]["name"].ToString() : sizeData.Rows[z]["barcode"].ToString()),
                                        SkuName = colorData.Rows[j]["name"] + "-" + sizeData.Rows[z]["name"],
                                        Price1 = Convert.ToSingle(dr["saleprice"].ToString()),
                                        Price2 = Convert.ToSingle(dr["preprice1"].ToString()),
                                        Price3 = Convert.ToSingle(dr["preprice2"].ToString()),
                                        Price4 = Convert.ToSingle(dr["preprice3"].ToString()),
                                        Price5 = Convert.ToSingle(dr["preprice4"].ToString()),
                                        Remark = string.Empty,
                                        BarCode = string.Empty,
                                        Weight = 0,
                                        Size = 0
                                    };
                                }
                                else
                                {
                                    skuInfo = new SkuInfo
                                    {
                                        SkuCode = (colorData.Rows[j]["barcode"].ToString() == "" ? colorData.Rows[j]["name"].ToString() : colorData.Rows[j]["barcode"].ToString()) + "-" +
                                       (sizeData.Rows[z]["barcode"].ToString() == "" ? sizeData.Rows[z]["name"].ToString() : sizeData.Rows[z]["barcode"].ToString()),
                                        SkuName = colorData.Rows[j]["name"] + "-" + sizeData.Rows[z]["name"],
                                        Remark = string.Empty,
                                        BarCode = string.Empty,
                                        Weight = 0,
                                        Size = 0
                                    };
                                }

                                //判断条码类型
                                if (!string.IsNullOrEmpty(queryParams.BarTypeId))
                                {
                                    foreach (DataRow row in UnitData.Rows)
                                    {
                                        if (row["rec"].ToString() == dr["rec"].ToString() && row["colorid"].ToString() == colorData.Rows[j]["colorid"].ToString() && row["sizeid"].ToString() == sizeData.Rows[z]["sizeid"].ToString())
                                        {
                                            skuInfo.BarCode = row["code"].ToString();
                                        }

                                    }
                                }
                                else
                                {
                                    skuInfo.BarCode = string.Empty;
                                }

                                // The SKU ERPID joins product rec, color id and size id with "-".
                                // For example, rec 15, colorid 3 and sizeid 7 give "15-3-7".
                                // GetWMSGoodsList uses the same format.
                                skuInfo.ERPID = dr["rec"].ToString() + "-" + colorData.Rows[j]["colorid"].ToString() + "-" + sizeData.Rows[z]["sizeid"].ToString();

                                goodsInfo.Skus.Add(skuInfo);
                            }
                        }
                    }
                }

                //商品计量单位                
                goodsInfo.SecondaryUnit = new List<Model.Entity.Goods.SecondaryUnit>();

                // Unit1 becomes the base unit with rate 1 and ERPID "0". Unit2, when present, is
                // added after it with ERPID "1" and UnitRate1 as its rate. The list order is
                // therefore base first, secondary second.
                if (!string.IsNullOrEmpty(dr["Unit1"].ToString()))
                {
                    Model.Entity.Goods.SecondaryUnit unit = new Model.Entity.Goods.SecondaryUnit
                    {
                        UnitName = dr["Unit1"].ToString(),
                        BarCode = string.Empty,
                        IsBase = "Y",
                        Rate = 1,
                        ERPID = "0",
                        Price1 = 0,
                        Price2 = 0,
                        Price3 = 0,
                        Price4 = 0,
                        Price5 = 0
                    };
                    goodsInfo.SecondaryUnit.Add(unit);
                }

                if (!string.IsNullOrEmpty(dr["Unit2"].ToString()))
                {
                    Model.Entity.Goods.SecondaryUnit unit = new Model.Entity.Goods.SecondaryUnit
                    {
                        UnitName = dr["Unit2"].ToString(),
                        BarCode = string.Empty,
                        IsBase = "N",
                        Rate = dr["UnitRate1"].ToFloat(),
                        ERPID = "1",
                        Price1 = 0,
                        Price2 = 0,
                        Price3 = 0,
                        Price4 = 0,
                        Price5 = 0
                    };
                    goodsInfo.SecondaryUnit.Add(unit);
                }

                goodslist.Add(goodsInfo);

            }
            // Writes the whole result, serialized to JSON, to the log before returning it.
            Log.ErrorFormat("同步的商品信息Json={0}", goodslist.ToJson());
            return goodslist;
        }


        /// <summary>
        /// Returns product categories: rows with children (SonNum &gt; 0 or SonCount &gt; 0) that
        /// are not deleted. A ParID of "00000", or an empty one, means no parent filter. Otherwise
        /// TypeID must start with ParID.
        /// </summary>
        public override DataTable QueryGoodsCategoryList(IHashObject pageParams)
        {
            string SQL = @"SELECT TypeID AS ptypeid,ParId,FullName AS pfullname FROM Ptype WHERE (SonNum >0 OR SonCount>0) and Deleted=0 {0} ";

            string WhereStr = string.Empty;
            if (!string.IsNullOrEmpty(pageParams.GetValue("ParID", string.Empty)) && pageParams.GetValue("ParID", string.Empty) != "00000")
            {
                // The prefix match works because ParID is sent with a trailing "%". For example,
                // "00001" matches TypeIDs "00001..." and so takes the whole subtree under that
                // code.
                WhereStr += " AND TypeID like @ParId ";
                Db.AddParameter("@ParID", pageParams.GetValue("ParID", string.Empty) + "%");
            }
            // SearchStr is wrapped in "%" on both sides, so it matches anywhere inside FullName.
            if (!string.IsNullOrEmpty(pageParams.GetValue("SearchStr", string.Empty)))
            {
                WhereStr += " AND FullName LIKE @SearchStr ";
                Db.AddParameter("@SearchStr", "%" + pageParams.GetValue("SearchStr", string.Empty) + "%");
            }

            return Db.ExecuteSQL(string.Format(SQL, WhereStr));
        }

        /// <summary>
        /// Builds the extra AND conditions for QueryListData from the query model and registers
        /// their parameters on Db as it goes. The returned string is empty when no filter is set.
        /// The method throws at once if Db is null, before any parameter is added.
        /// </summary>
        protected string DoWhere(Model.Base.Goods.GoodsSyncModel queryParams)
        {
            if (Db == null)
                throw new Exception("查询失败，原因：DbHelper不可用！");
            string WhereStr = string.Empty;
            if (!string.IsNullOrEmpty(queryParams.GoodsNo))
            {
                // GoodsNo is a comma-separated list of user codes with empty entries removed. For
                // example, "A1,,B2" yields @GoodsNo0=A1 and @GoodsNo1=B2 and the condition
                // p.UserCode IN (@GoodsNo0,@GoodsNo1).
                string[] GoodsNoList = queryParams.GoodsNo.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                List<string> GoodsNoParmList = new List<string>();
                for (int i = 0; i < GoodsNoList.Length; i++)
                {
                    string GoodsNo = GoodsNoList[i];
                    GoodsNoParmList.Add("@GoodsNo" + i);
                    Db.AddParameter("@GoodsNo" + i, GoodsNo);
                }
                WhereStr += " AND  p.UserCode IN (" + string.Join(",", GoodsNoParmList) + ") ";
            }
            // IsStop -1 means no filter. 1 selects stopped goods (p.Stop = 1), and any other value
            // selects p.Stop = 0.
            if (queryParams.IsStop != -1)
            {
                if (queryParams.IsStop == 1)
                {
                    WhereStr += " AND p.Stop = 1 ";
                }
                else
                {
                    WhereStr += " AND p.Stop = 0 ";
                }
            }
            // PTypeID here is compared with p.Rec, not with TypeID. It is the same comma-separated
            // Rec list that QueryGoods, QueryColor and QuerySize use.
            if (!string.IsNullOrEmpty(queryParams.PTypeID))
            {
                string[] types = queryParams.PTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                List<string> typesParams = new List<string>();
                for (int i = 0; i < types.Length; i++)
                {
                    string type = types[i];
                    typesParams.Add("@PTypeID" + i);
                    Db.AddParameter("@PTypeID" + i, type);
                }
                WhereStr += " AND  p.Rec IN (" + string.Join(",", typesParams) + ") ";
            }
            // Same prefix rule as QueryGoodsCategoryList: "00000" or empty means all categories,
            // and any other value matches TypeIDs starting with it.
            if (!string.IsNullOrEmpty(queryParams.ParID) && queryParams.ParID != "00000")
            {
                WhereStr += " AND p.TypeID like @ParId ";
                Db.AddParameter("@ParID", queryParams.ParID + "%");
            }
            // UpFlag -1 or below disables the upload-state filter. In warehouse mode the flag
            // comes from the Plu_WMSGoods row joined for the current account, and flag 0 also
            // accepts goods with no such row (UPFLAG NULL), so goods never sent to that account
            // count as not uploaded. Outside warehouse mode, p.UpFlag is used directly.
            if (queryParams.UpFlag > -1)
            {
                if (queryParams.IsWMS)
                {
                    if (queryParams.UpFlag == 0)
                    {
                        WhereStr += " AND (WG.UPFLAG=@flag OR WG.UPFLAG IS NULL) ";
                    }
                    else
                    {
                        WhereStr += " AND WG.UPFLAG=@flag ";
                    }
                }
                else
                {
                    WhereStr += " AND p.UpFlag=@flag ";
                }

                Db.AddParameter("@flag", queryParams.UpFlag);
            }
            //查询条件
            if (Enum.IsDefined(typeof(Model.Enumeration.FindColumns), queryParams.FindType)) //通过选择下拉框
            {
                string where = Model.Model.EnumDescription.GetField(queryParams.FindType)?.EnumAssistText;//EnumAssist

                if (!string.IsNullOrEmpty(where) && !string.IsNullOrEmpty(queryParams.FindText))
                {
                    // The pre-sale price columns are compared for equality. When FindText is not a
                    // number, "1=0" is added instead so that the query returns no rows, rather
                    // than comparing a price with text.
                    if (new string[] { "PrePrice4", "PrePrice3", "PrePrice2", "PrePrice1" }.Any(a => a == queryParams.FindType.ToString()))
                    {
                        float fPrice = 0;
                        if (float.TryParse(queryParams.FindText, out fPrice))
                        {
                            WhereStr += "AND (" + where + " = @FindText) ";
                        }
                        else
                        {
                            WhereStr += "AND 1=0 ";
                        }
                        Db.AddParameter("@FindText", queryParams.FindText);
                    }
                    else
                    {                        

                        // Barcode searches always use p.BarCode, whatever the assist text says.
                        // All other columns use a contains match, with FindText wrapped in "%" on
                        // both sides.
                        if (queryParams.FindType == Model.Enumeration.FindColumns.Barcode)
                            WhereStr += "AND p.BarCode LIKE @FindText ";
                        else
                        {
                            WhereStr += "AND " + where + " LIKE @FindText ";
                        }
                        Db.AddParameter("@FindText", "%" + queryParams.FindText + "%");
                    }
                }

            }

            return WhereStr;
        }

        /// <summary>
        /// Returns the list rows for product selection: leaf products only (SonNum=0), typeflag 0
        /// and StockType other than 3. Deleted products are excluded unless IsDeleted is set. The
        /// UpFlag column shown comes from the warehouse table when IsWMS is set and from the
        /// product otherwise, with NULL turned into 0.
        /// </summary>
        public override DataTable QueryListData(Model.Base.Goods.GoodsSyncModel queryParams)
        {
            string SQL = @"SELECT 0 AS Mult,p.Stop AS isStop,p.Rec,ISNULL(" + (queryParams.IsWMS ? "WG.UpFlag" : "p.UpFlag") + @",0) AS UpFlag,p.TypeID,p.Deleted,p.FullName AS pfullname,p.Name AS pname,p.BarCode AS barcode
                           ,p.UserCode AS pusercode,p.Standard,p.Type,ISNULL(pr.RetailPrice,0)saleprice,ISNULL(pr.PreSalePrice1,0)preprice1,
                           ISNULL(pr.PreSalePrice2,0)preprice2,ISNULL(pr.PreSalePrice3,0)preprice3,ISNULL(pr.PreSalePrice4,0)preprice4 FROM dbo.Ptype p
                           LEFT JOIN Plu_WMSGoods WG ON WG.GoodsERPID=CAST(p.Rec AS VARCHAR) AND WG.WMSAccountID = @WMSAccountID
                           LEFT JOIN (
                           SELECT pr.Ptypeid,MAX(CASE pr.PriceTypeid WHEN 'LSSJ1' THEN pr.Price ELSE 0 END) AS RetailPrice
                           ,MAX(CASE pr.PriceTypeid WHEN 'YSSJ1' THEN pr.Price ELSE 0 END) AS PreSalePrice1
                           ,MAX(CASE pr.PriceTypeid WHEN 'YSSJ2' THEN pr.Price ELSE 0 END) AS PreSalePrice2
                           ,MAX(CASE pr.PriceTypeid WHEN 'YSSJ3' THEN pr.Price ELSE 0 END) AS PreSalePrice3
                           ,MAX(CASE pr.PriceTypeid WHEN 'YSSJ4' THEN pr.Price ELSE 0 END) AS PreSalePrice4
                           FROM dbo.PtypePrice pr  GROUP BY pr.Ptypeid
                           ) pr ON pr.Ptypeid=p.TypeID WHERE " + (queryParams.IsDeleted ? string.Empty : "p.Deleted=0 AND") + " p.SonNum=0 AND typeflag=0 AND StockType <> 3 {0}";

            // DoWhere must run before the SQL is executed, because it registers the parameters
            // that its fragment refers to.
            string Where = DoWhere(queryParams);

            // @WMSAccountID is always needed, even outside warehouse mode, because the LEFT JOIN
            // to Plu_WMSGoods in the template uses it.
            Db.AddParameter("@WMSAccountID", queryParams.WMSAccountID);

            SQL = string.Format(SQL, Where);
            Utils.StringHelper.GetNoParameterSql(SQL, Db);
            return Db.ExecuteSQL(SQL);
        }

        /// <summary>
        /// Returns one row per product color (rec, ptypeid, colorid, name, barcode) for the Rec
        /// values in PTypeID, ordered by ptypeid. The sync methods read the rec, colorid, name and
        /// barcode columns by name.
        /// </summary>
        public virtual DataTable QueryColor(Model.Base.Goods.GoodsSyncModel queryParams)
        {
            string SQL = @"select
            c.rec,
            a.ptypeid,
            a.colorid,
            b.name,
            b.barcode
            from PtypeColor as a 
            left join color as b on a.colorid = b.colorid
            left join ptype as c on a.ptypeid = c.typeid
            where c.rec in({0})
            order by a.ptypeid";
            string[] PTypeIDList = queryParams.PTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            List<string> ptypeIDParmList = new List<string>();
            for (int i = 0; i < PTypeIDList.Length; i++)
            {
                string PTypeID = PTypeIDList[i];
                ptypeIDParmList.Add("@ptypeid" + i);
                Db.AddParameter("@ptypeid" + i, PTypeID);
            }
            return Db.ExecuteSQL(string.Format(SQL, string.Join(",", ptypeIDParmList)));
        }

        /// <summary>
        /// Lists barcode types from PtypeBarType ordered by BarTypeID. With no search text, all
        /// types are returned.
        /// </summary>
        public DataTable QueryBarType(Model.TCBase.TCBarTypeModel queryParams)
        {
            string SQL = @" SELECT * FROM dbo.PtypeBarType WHERE 1=1 {0} ORDER BY BarTypeID ";//查询所有条码类型，编辑时使用

            string Where = string.Empty;
            if (!string.IsNullOrEmpty(queryParams.SearchStr))
            {
                // The search text is wrapped in "%" on both sides, so it matches anywhere in
                // DisplayBarName.
                Where += " AND DisplayBarName LIKE @DisplayBarName ";
                Db.AddParameter("@DisplayBarName", "%" + queryParams.SearchStr + "%");
            }
            if (!string.IsNullOrEmpty(queryParams.ExactSearchStr))
            {
                Where += " AND DisplayBarName LIKE @DisplayBarName ";
                Db.AddParameter("@DisplayBarName", "%" + queryParams.ExactSearchStr + "%");
            }
            return Db.ExecuteSQL(string.Format(SQL, Where));

        }

        /// <summary>
        /// Loads the barcode rows that the sync methods match on rec, colorid and sizeid. Both
        /// branches alias the barcode as code so that callers can read row["code"] either way.
        /// </summary>
        public virtual DataTable QueryUnit(Model.Base.Goods.GoodsSyncModel queryParams)
        {
            string SQL = @"";
            // BarTypeId "1" reads fullbarcode from ptypebar with no type filter. Any other value
            // reads MultiBarList and keeps only the rows of that bar type. GetWMSGoodsList forces
            // "1".
            if (queryParams.BarTypeId == "1")
            {
                SQL += " select c.rec,a.fullbarcode as code,a.ptypeid,a.colorid,a.sizeid from ptypebar as a";
                SQL += " left join ptype as c on a.ptypeid = c.typeid";
                SQL += " where c.rec in ({0})";
            }
            else
            {
                SQL += " select c.rec,a.barcode as code,a.ptypeid,a.colorid,a.sizeid from MultiBarList as a";
                SQL += " left join ptype as c on a.ptypeid = c.typeid";
                SQL += " where c.rec in ({0})";
                SQL += " and a.bartypeid = @BarTypeID";
                Db.AddParameter("@BarTypeID", queryParams.BarTypeId);
            }

            string[] PTypeIDList = queryParams.PTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            List<string> ptypeIDParmList = new List<string>();
            for (int i = 0; i < PTypeIDList.Length; i++)
            {
                string PTypeID = PTypeIDList[i];
                ptypeIDParmList.Add("@ptypeid" + i);
                Db.AddParameter("@ptypeid" + i, PTypeID);
            }
            return Db.ExecuteSQL(string.Format(SQL, string.Join(",", ptypeIDParmList)));
        }

        /// <summary>
        /// Returns one row per product size (rec, ptypeid, sizeid, name, barcode) for the Rec
        /// values in PTypeID, ordered by ptypeid. It mirrors QueryColor so that the sync loops can
        /// match both tables on rec.
        /// </summary>
        public virtual DataTable QuerySize(Model.Base.Goods.GoodsSyncModel queryParams)
        {
            string SQL = @"SELECT
            c.rec,
            a.ptypeid,
            a.sizeid,
            b.name,
            b.barcode
            from PtypeSize as a 
            left join Size as b on a.sizeid = b.sizeid
            left join ptype as c on a.ptypeid = c.typeid
            where c.rec in({0})
            order by a.ptypeid";
            string[] PTypeIDList = queryParams.PTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            List<string> ptypeIDParmList = new List<string>();
            for (int i = 0; i < PTypeIDList.Length; i++)
            {
                string PTypeID = PTypeIDList[i];
                ptypeIDParmList.Add("@ptypeid" + i);
                Db.AddParameter("@ptypeid" + i, PTypeID);
            }
            return Db.ExecuteSQL(string.Format(SQL, string.Join(",", ptypeIDParmList)));
        }

        /// <summary>
        /// Returns size rows and color rows for the listed products in one result, filtered by the
        /// warehouse upload flag of the current account. In a UNION ALL, the column names come from
        /// the first SELECT, so the colorid values of the color half appear under the column name
        /// sizeid.
        /// </summary>
        public virtual DataTable QuerySkus(Model.Base.Goods.GoodsSyncModel queryParams)
        {
            string SQL = @"select
            c.rec,
            a.ptypeid,
            a.sizeid,
            b.name,
            b.barcode
            from PtypeSize as a 
            left join Size as b on a.sizeid = b.sizeid
            left join ptype as c on a.ptypeid = c.typeid
            LEFT JOIN Plu_WMSGoods WG ON WG.GoodsERPID=CAST(c.Rec AS VARCHAR) AND WG.WMSAccountID = @WMSAccountID
            where c.rec in({0}) {1}
            union all
            select
            c.rec,
            a.ptypeid,
            a.colorid,
            b.name,
            b.barcode
            from PtypeColor as a 
            left join color as b on a.colorid = b.colorid
            left join ptype as c on a.ptypeid = c.typeid
            LEFT JOIN Plu_WMSGoods WG ON WG.GoodsERPID=CAST(c.Rec AS VARCHAR) AND WG.WMSAccountID = @WMSAccountID
            where c.rec in({0}) {1}
            order by ptypeid";
            string UpWhere = string.Empty;
            // There is no -1 check here: any flag other than 0 becomes an equality test on
            // WG.UPFLAG. Flag 0 also accepts products with no warehouse row for the account.
            if (queryParams.UpFlag == 0)
            {
                UpWhere = " AND (WG.UPFLAG=@flag OR WG.UPFLAG IS NULL) ";
            }
            else
            {
                UpWhere = " AND WG.UPFLAG=@flag ";
            }

            Db.AddParameter("@flag", queryParams.UpFlag);

            string[] PTypeIDList = queryParams.PTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            List<string> ptypeIDParmList = new List<string>();
            for (int i = 0; i < PTypeIDList.Length; i++)
            {
                string PTypeID = PTypeIDList[i];
                ptypeIDParmList.Add("@ptypeid" + i);
                Db.AddParameter("@ptypeid" + i, PTypeID);
            }
            Db.AddParameter("@WMSAccountID", queryParams.WMSAccountID);
            return Db.ExecuteSQL(string.Format(SQL, string.Join(",", ptypeIDParmList), UpWhere));
        }

        /// <summary>
        /// Loads the product master rows for the Rec values in PTypeID, with retail and pre-sale
        /// prices taken from PtypePrice. DISTINCT together with the grouped price subquery yields
        /// at most one price set per TypeID.
        /// </summary>
        public virtual DataTable QueryGoods(Model.Base.Goods.GoodsSyncModel queryParams)
        {
            // For the ValviLixNetPro product, StockType 3 items are flagged as services, volume is
            // read from the product, and only audited products (ifaudit=1) are returned. For other
            // products these values are constant 0 and there is no audit filter.
            string SQL = @" SELECT DISTINCT p.Rec, p.Stop,p.BarCode,p.Comment,p.Unit1,p.Unit2,p.UnitRate1,p.UnitRate2,p.RetailPrice," + (Utils.DefaultSetting.Product == Model.Enumeration.ERPProduct.ValviLixNetPro ? "(CASE WHEN stocktype=3 THEN 1 ELSE 0 END)" : "0") + @" AS isservice,0 AS weight," + (Utils.DefaultSetting.Product == Model.Enumeration.ERPProduct.ValviLixNetPro ? "ISNULL(p.volume,0)" : "0") + @" AS volume,p.Deleted AS deleted
                            ,p.FullName AS goodsname,p.Name AS pname,p.UserCode AS goodscode,p.Unit2,
                            p.Standard,p.Type,ISNULL(pr.RetailPrice,0)saleprice,ISNULL(pr.price1,0)preprice1,
                            ISNULL(pr.price2,0)preprice2,ISNULL(pr.price3,0)preprice3,ISNULL(pr.price4,0)preprice4,ISNULL(pr.price5,0)preprice5 FROM dbo.Ptype p
                            LEFT JOIN Plu_WMSGoods WG ON WG.GoodsERPID=CAST(p.Rec AS VARCHAR) AND WG.WMSAccountID = @WMSAccountID
                            LEFT JOIN (
                            SELECT pr.Ptypeid,MAX(CASE pr.PriceTypeid WHEN 'LSSJ1' THEN pr.Price ELSE 0 END) AS RetailPrice
                            ,MAX(CASE pr.PriceTypeid WHEN 'YSSJ1' THEN pr.Price ELSE 0 END) AS price1
                            ,MAX(CASE pr.PriceTypeid WHEN 'YSSJ2' THEN pr.Price ELSE 0 END) AS price2
                            ,MAX(CASE pr.PriceTypeid WHEN 'YSSJ3' THEN pr.Price ELSE 0 END) AS price3
                            ,MAX(CASE pr.PriceTypeid WHEN 'YSSJ4' THEN pr.Price ELSE 0 END) AS price4
                            ,MAX(CASE pr.PriceTypeid WHEN 'YSSJ5' THEN pr.Price ELSE 0 END) AS price5
                            FROM dbo.PtypePrice pr  GROUP BY pr.Ptypeid
                            ) pr ON pr.Ptypeid=p.TypeID WHERE p.Rec IN ({0}) " + (Utils.DefaultSetting.Product == Model.Enumeration.ERPProduct.ValviLixNetPro ? "AND ifaudit=1" : "") + " ";
            // Same upload-flag rules as DoWhere: -1 means no filter, the non-warehouse mode uses
            // p.UpFlag, and in warehouse mode flag 0 also accepts goods with no warehouse row.
            if (queryParams.UpFlag > -1)
            {
                if (!queryParams.IsWMS)
                {
                    SQL += " AND p.UpFlag=@flag ";
                }
                else if (queryParams.UpFlag == 0)
                {
                    SQL += " AND (WG.UPFLAG=@flag OR WG.UPFLAG IS NULL) ";
                }
                else
                {
                    SQL += " AND WG.UPFLAG=@flag ";
                }
                Db.AddParameter("@flag", queryParams.UpFlag);
            }
            Db.AddParameter("@WMSAccountID", queryParams.WMSAccountID);
            // For example, PTypeID "12,15" produces @ptypeid0=12 and @ptypeid1=15, and {0} becomes
            // "@ptypeid0,@ptypeid1".
            string[] PTypeIDList = queryParams.PTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            List<string> ptypeIDParmList = new List<string>();

            for (int i = 0; i < PTypeIDList.Length; i++)
            {
                string PTypeID = PTypeIDList[i];
                ptypeIDParmList.Add("@ptypeid" + i);
                Db.AddParameter("@ptypeid" + i, PTypeID);
            }

            SQL = string.Format(SQL, string.Join(",", ptypeIDParmList));

            Utils.StringHelper.GetNoParameterSql(SQL, Db);

            return Db.ExecuteSQL(SQL);
        }
        /// <summary>
        /// 获取需要同步的商品列表
        /// </summary>
        public override List<Model.WMS.Goods.WMSGoodsInfo> GetWMSGoodsList(Model.Base.Goods.GoodsSyncModel queryParams, int flag, int accountId)
        {

            // Builds the goods list for a warehouse sync of one account. flag selects the upload
            // state to read, and accountId selects the Plu_WMSGoods rows that the joins and the
            // flag filter use.
            List<Model.WMS.Goods.WMSGoodsInfo> goodslist = new List<Model.WMS.Goods.WMSGoodsInfo>();
            // The flag, the account, the warehouse switch and BarTypeId are written back onto the
            // caller's queryParams object, so the caller sees these changes after this method returns.
            queryParams.IsWMS = true;
            queryParams.UpFlag = flag;
            queryParams.WMSAccountID = accountId;
            // QueryGoods reads IsWMS, UpFlag and WMSAccountID, so they must be set before this
            // call.
            DataTable GoodsData = QueryGoods(queryParams);//查询商品档案
                                                          //查询多条码档案
            queryParams.BarTypeId = "1";//多条码基础条码
            DataTable colorData = QueryColor(queryParams);
            DataTable sizeData = QuerySize(queryParams);
            DataTable UnitData = QueryUnit(queryParams);
            foreach (DataRow dr in GoodsData.Rows)
            {
                Model.WMS.Goods.WMSGoodsInfo goodsInfo = new Model.WMS.Goods.WMSGoodsInfo
                {
                    CategoryName = string.Empty,
                    ERPID = dr["Rec"].ToString(),
                    GoodsCode = dr["goodscode"].ToString(),
                    GoodsName = dr["goodsname"].ToString(),
                    IsValid = dr["Stop"].ToString() == "1" ? "N" : "Y",
                    IsService = dr["isservice"].ToInt(),
                    Remark = dr["Comment"].ToString(),
                    Spec = dr["Standard"].ToString(),
                    Model = dr["Type"].ToString(),
                    BarCode = dr["BarCode"].ToString(),    //条码
                    RetailPrice = dr["RetailPrice"].ToDecimal(),//零售价
                    StockUnit = dr["Unit1"].ToString()   //库存单位
                };
                for (int j = 0; j < colorData.Rows.Count; j++) //颜色
                {
                    if (colorData.Rows[j]["rec"].ToString() == dr["rec"].ToString())
                    {
                        for (int z = 0; z < sizeData.Rows.Count; z++) //尺码
                        {
                            if (sizeData.Rows[z]["rec"].ToString() == dr["rec"].ToString())
                            {
                                // SkuCode and SkuName follow the same barcode-or-name rule as
                                // QuerySyncList. All five prices are left at 0 for warehouse SKUs.
                                Model.WMS.Goods.WMSSkuInfo skuInfo = new Model.WMS.Goods.WMSSkuInfo
                                {
                                    SkuCode = (colorData.Rows[j]["barcode"].ToString() == "" ? colorData.Rows[j]["name"].ToString() : colorData.Rows[j]["barcode"].ToString()) + "-" +
                                   (sizeData.Rows[z]["barcode"].ToString() == "" ? sizeData.Rows[z]["name"].ToString() : sizeData.Rows[z]["barcode"].ToString()),
                                    SkuName = colorData.Rows[j]["name"] + "-" + sizeData.Rows[z]["name"],
                                    Price1 = 0,
                                    Price2 = 0,
                                    Price3 = 0,
                                    Price4 = 0,
                                    Price5 = 0,
                                    Remark = string.Empty,
                                    Weight = 0,
                                    Size = 0
                                };
                                //判断条码类型
                                if (!string.IsNullOrEmpty(queryParams.BarTypeId))
                                {
                                    foreach (DataRow row in UnitData.Rows)
                                    {
                                        if (row["rec"].ToString() == dr["rec"].ToString() && row["colorid"].ToString() == colorData.Rows[j]["colorid"].ToString() && row["sizeid"].ToString() == sizeData.Rows[z]["sizeid"].ToString())
                                        {
                                            skuInfo.BarCode = row["code"].ToString();
                                        }

                                    }
                                }
                                else
                                {
                                    skuInfo.BarCode = string.Empty;
                                }

                                skuInfo.ERPID = dr["rec"].ToString() + "-" + colorData.Rows[j]["colorid"].ToString() + "-" + sizeData.Rows[z]["sizeid"].ToString();

                                goodsInfo.Skus.Add(skuInfo);
                            }
                        }
                    }
                }


                goodsInfo.SecondaryUnit = new List<Model.Entity.Goods.SecondaryUnit>();

                // Warehouse units use the unit name itself as UnitName, BarCode and ERPID.
                // QuerySyncList instead uses the fixed ERPIDs "0" and "1" and an empty barcode.
                if (!string.IsNullOrEmpty(dr["Unit1"].ToString()))
                {
                    Model.Entity.Goods.SecondaryUnit unit = new Model.Entity.Goods.SecondaryUnit
                    {
                        UnitName = dr["Unit1"].ToString(),
                        BarCode = dr["Unit1"].ToString(),
                        IsBase = "Y",
                        Rate = 1,
                        ERPID = dr["Unit1"].ToString(),
                        Price1 = 0,
                        Price2 = 0,
                        Price3 = 0,
                        Price4 = 0,
                        Price5 = 0
                    };
                    goodsInfo.SecondaryUnit.Add(unit);
                }
                // The secondary unit rate is taken from UnitRate1 through ToInt, while
                // QuerySyncList reads the same column with ToFloat.
                if (!string.IsNullOrEmpty(dr["Unit2"].ToString()))
                {
                    Model.Entity.Goods.SecondaryUnit unit = new Model.Entity.Goods.SecondaryUnit
                    {
                        UnitName = dr["Unit2"].ToString(),
                        BarCode = dr["Unit2"].ToString(),
                        IsBase = "N",
                        Rate = dr["UnitRate1"].ToInt(),
                        ERPID = dr["Unit2"].ToString(),
                        Price1 = 0,
                        Price2 = 0,
                        Price3 = 0,
                        Price4 = 0,
                        Price5 = 0
                    };
                    goodsInfo.SecondaryUnit.Add(unit);
                }
                goodslist.Add(goodsInfo);
            }
            return goodslist;
        }
        /// <summary>
        /// Sets ptype.UpFlag to tag for the goods whose ERPID is in the list. That is the column
        /// the non-warehouse filters in DoWhere and QueryGoods read. An empty list returns without
        /// touching the database, since it would otherwise produce an empty IN ().
        /// </summary>
        public override void UpdateData(List<Model.Entity.Goods.GoodsInfo> list, int tag)
        {
            if (list.Count == 0)
            {
                return;
            }
            // {0} receives the Rec condition and {1} receives tag. tag is an int, so it is
            // formatted straight into the SQL text instead of being added as a parameter.
            string SQL = " UPDATE dbo.ptype SET UpFlag = {1} WHERE {0} ;";
            string WhereStr = string.Empty;
            System.Text.StringBuilder idStr = new System.Text.StringBuilder();
            // Parameter numbering starts at 1. For example, three goods give "Rec IN
            // (@Rec1,@Rec2,@Rec3)", and TrimEnd removes the trailing comma left by the loop.
            int i = 0;
            foreach (Model.Entity.Goods.GoodsInfo info in list)
            {
                i++;
                Db.AddParameter(string.Format("@Rec{0}", i), info.ERPID);
                idStr.AppendFormat("@Rec{0},", i);
            }
            WhereStr += string.Format(" Rec IN ({0}) ", idStr.ToString().TrimEnd(','));
            Db.ExecuteNonQuerySQL(string.Format(SQL, WhereStr, tag));
        }
    }
}
