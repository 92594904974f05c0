/*
 * Loads goods rows, their SKU rows and their enabled unit rows from the ERP tables through the
 * inherited Db helper, then joins them in memory by typeId into GoodsInfo or WMSGoodsInfo objects
 * for sync. DoWhere, GetSql and GetWmsSql build the filtered goods listing: every DoWhere fragment
 * begins with AND, so it fits the {0} slot after the fixed conditions of those statements.
 * UpdateData writes the sync flag back to ptype, and QueryGoodsUpFlag reads it. Several methods
 * add parameters to the same Db object before running their SQL. GetWMSGoodsList stores its flag
 * in queryParams.UpFlag before querying, because GetGoodsList and GetSkuList read it from there.
 */
namespace SellaTix.DAL.Base.Goods
{
    using SellaTix.Interface.Base.Goods;
    using SellaTix.Model.Base.Goods;
    using SellaTix.Model.Entity.Goods;
    using SellaTix.Model.Enumeration;
    using SellaTix.Model.Model;
    using SellaTix.Model.WMS.Goods;
    using SellaTix.Utils;
    using Carpa.Web.Script;
    using Newtonsoft.Json.Linq;
    using StructureMap;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using System.Text;

    /// <summary>
    /// StructureMap registers this class under the instance name "FenXiao", so a container can
    /// select this IGoodsSyncDAL implementation by that name.
    /// </summary>
    [Pluggable("FenXiao")]
    public class FenXiaoGoodsSyncDAL : GoodsSyncDAL, IGoodsSyncDAL
    {
        /// <summary>
        /// 获取自定义列的值
        /// </summary>
        /// <param name="goods"></param>
        public void GetCustomColumn(List<WMSGoodsInfo> goods, string columnName, string propertyName)
        {
            // Copies one custom column into every item. It finds the column whose Label equals
            // columnName, reads that column for each item's TypeID, and writes the result into the
            // property named propertyName. A null or empty list, a missing definition row or an
            // unmatched label leaves the items unchanged.
            if (goods == null || !goods.Any())
            {
                return;
            }
            var dataField = string.Empty;
            var typeName = string.Empty;
            //获取自定义列的DataField属性，也就是返回值的字段名
            var sql = "SELECT TOP 1 [content]  FROM dbo.CustomFieldData WHERE elementId='ptype'";
            // Only the first CustomFieldData row for element 'ptype' is read. Its content is a
            // JSON object, and each property value holds one column definition with Label,
            // DataField and TypeName.
            var contentJson = Db.ExecuteScalerSQL(sql)?.ToString();
            if (string.IsNullOrEmpty(contentJson))
            {
                return;
            }
            // JObject.Parse throws on text that is not a JSON object. The loop stops at the first
            // definition whose Label matches, so later definitions with the same label are
            // ignored.
            var contentObj = JObject.Parse(contentJson);
            foreach (var item in contentObj)
            {
                var timeValue = item.Value;
                if (timeValue["Label"].Value<string>() == columnName)
                {
                    dataField = timeValue["DataField"].Value<string>();
                    typeName = timeValue["TypeName"].Value<string>();
                    break;
                }
            }
            // An empty DataField means no definition matched. Every item would then query nothing,
            // so the method returns here.
            if (string.IsNullOrEmpty(dataField))
            {
                return;
            }
            // Each item runs its own scalar query keyed by TypeID. DataField is placed into the
            // SELECT list as text because it names a column; for example, "Field3" gives "SELECT
            // Field3 FROM dbo.Ptype_CustomColumns WHERE typeid=@TypeID".
            foreach (var item in goods)
            {
                Db.AddParameter("@TypeID", item.TypeID);
                sql = "SELECT " + dataField + " FROM dbo.Ptype_CustomColumns WHERE typeid=@TypeID ";
                var val = Db.ExecuteScalerSQL(sql)?.ToString();
                // A non-empty TypeName marks a field backed by a self-defined data type. The value
                // read from Ptype_CustomColumns is then the item's entry of that type, and is
                // replaced by that entry's UserCode.
                if (!string.IsNullOrEmpty(typeName))
                {
                    // Removing the suffix leaves the data type id. For example, a TypeName of
                    // "T1__SelfDataType" gives "T1", which is bound as @Id.
                    var DataTypeId = typeName.Replace("__SelfDataType", string.Empty);
                    Db.AddParameter("@Id", DataTypeId);
                    Db.AddParameter("@Val", val);
                    // Only rows that are not deleted in both xw_SelfData and xw_SelfDataType
                    // count, and partypeid must be '00000'. If nothing matches, the scalar result
                    // is null, val becomes null, and the item is skipped below.
                    sql = @"SELECT TOP 1 a.UserCode from xw_SelfData a JOIN xw_SelfDataType  b ON a.DataTypeId = b._id  WHERE  partypeid='00000' AND b.Deleted=0 AND a.Deleted = 0 And b._Id=@Id AND a._Id=@Val ";
                    val = Db.ExecuteScalerSQL(sql)?.ToString();
                }
                // Empty values never overwrite a property. propertyName must name a public
                // instance property of the item's runtime type; otherwise GetProperty returns null
                // and the SetValue call throws.
                if (!string.IsNullOrEmpty(val))
                {
                    item.GetType().GetProperty(propertyName).SetValue(item, val, null);
                }
            }
        }

        /// <summary>
        /// 商品列表
        /// </summary>
        /// <param name="queryParams">查询参数</param>
        /// <returns>列表</returns>
        public override List<GoodsInfo> QuerySyncList(GoodsSyncModel queryParams)
        {
            // All three tables are loaded once for the whole typeId list and then matched in
            // memory. The cost is one scan of the SKU rows and one scan of the unit rows for each
            // goods row.
            var goods = new List<GoodsInfo>();
            var dtGoods = this.GetGoodsList(queryParams);
            var dtSku = this.GetSkuList(queryParams);
            var dtUnits = GetUnintList(queryParams);
            foreach (DataRow goodsRow in dtGoods.Rows)
            {
                // IsService is 1 only when the column text is "1". IsValid is inverted from
                // deleted: a bit value of true prints as "True" and gives "N"; anything else gives
                // "Y".
                var goodsInfo = new GoodsInfo
                {
                    CategoryName = string.Empty,//四方老版本无此字段
                    ERPID = goodsRow["erpid"].ToString(),
                    GoodsCode = goodsRow["goodscode"].ToString(),
                    GoodsName = goodsRow["goodsname"].ToString(),
                    IsService = goodsRow["IsService"].ToString() == "1" ? 1 : 0,
                    IsValid = goodsRow["deleted"].ToString() == "True" ? YN.N.ToString() : YN.Y.ToString(),
                    Remark = goodsRow["remark"].ToString(),
                    Spec = goodsRow["Standard"].ToString(),
                    Model = goodsRow["Type"].ToString(),
                    XiWaMaxNumber = goodsRow["XiWaMaxNumber"].ToLong(),
                    StockUnit = goodsRow["stockunit"].ToString(),
                };
                // SKU rows are attached by comparing typeId as strings. A goods with no matching
                // SKU row keeps an empty Skus list.
                foreach (DataRow skuRow in dtSku.Rows)
                {
                    if (skuRow["typeId"].ToString() == goodsRow["typeId"].ToString())
                    {
                        // When IsUploadPreSale is set, each SKU carries five price tiers. Price1
                        // comes from saleprice (RetailPrice), and Price2 to Price5 come from
                        // PreSalePrice1 to PreSalePrice4. Weight, size and barcode come from the
                        // goods row, so every SKU of one goods shares them.
                        if (queryParams.IsUploadPreSale)
                        {
                            SkuInfo skuInfo = new SkuInfo
                            {
                                ERPID = skuRow["erpid"].ToString(),
                                Price1 = Convert.ToSingle(goodsRow["saleprice"]?.ToString() ?? "0"),
                                Price2 = Convert.ToSingle(goodsRow["price1"]?.ToString() ?? "0"),
                                Price3 = Convert.ToSingle(goodsRow["price2"]?.ToString() ?? "0"),
                                Price4 = Convert.ToSingle(goodsRow["price3"]?.ToString() ?? "0"),
                                Price5 = Convert.ToSingle(goodsRow["price4"]?.ToString() ?? "0"),
                                SkuCode = skuRow["skucode"].ToString(),
                                SkuName = skuRow["skuname"].ToString(),
                                Weight = Convert.ToSingle(goodsRow["weight"]?.ToString() ?? "0"),
                                Size = Convert.ToSingle(goodsRow["size"]?.ToString() ?? "0"),
                                BarCode = string.IsNullOrEmpty(goodsRow["barcode"].ToString()) ? "" : goodsRow["barcode"].ToString()
                            };
                            goodsInfo.Skus.Add(skuInfo);
                        }
                        else
                        {
                            // Without IsUploadPreSale the prices are left unset, and only
                            // identity, weight, size and barcode are filled.
                            SkuInfo skuInfo = new SkuInfo
                            {
                                ERPID = skuRow["erpid"].ToString(),
                                SkuCode = skuRow["skucode"].ToString(),
                                SkuName = skuRow["skuname"].ToString(),
                                Weight = Convert.ToSingle(goodsRow["weight"]?.ToString() ?? "0"),
                                Size = Convert.ToSingle(goodsRow["size"]?.ToString() ?? "0"),
                                BarCode = string.IsNullOrEmpty(goodsRow["barcode"].ToString()) ? "" : goodsRow["barcode"].ToString()
                            };
                            goodsInfo.Skus.Add(skuInfo);
                        }
                    }
                }

                // Each enabled unit row with the same typeId becomes a SecondaryUnit. IsBase is
                // "Y" only when the isbase column prints as "1".
                foreach (DataRow dr in dtUnits.Rows)
                {
                    if (goodsRow["typeId"].ToString() == dr["typeId"].ToString())
                    {
                        var unit = new SecondaryUnit
                        {
                            BarCode = string.IsNullOrEmpty(dr["barcode"].ToString()) ? "" : dr["barcode"].ToString(),
                            ERPID = dr["erpid"].ToString(),
                            Rate = Convert.ToSingle(dr["rate"]?.ToString() ?? "0"),
                            UnitName = dr["unitName"].ToString(),
                            IsBase = dr["isbase"].ToString() == "1" ? YN.Y.ToString() : YN.N.ToString()
                        };

                        goodsInfo.SecondaryUnit.Add(unit);
                    }
                }

                goods.Add(goodsInfo);
            }

            return goods;
        }

        /// <summary>
        /// 获取WMS商品信息
        /// </summary>
        /// <param name="queryParams">查询参数</param>
        /// <returns>商品信息列表</returns>
        public override List<WMSGoodsInfo> GetWMSGoodsList(GoodsSyncModel queryParams, int flag, int accountId)
        {
            var goods = new List<WMSGoodsInfo>();
            // The flag is stored on the caller's queryParams because GetGoodsList and GetSkuList
            // read UpFlag from there to filter on the per-account row in Plu_WMSGoods. The
            // caller's object therefore keeps this value afterwards.
            queryParams.UpFlag = flag;
            var dtGoods = this.GetGoodsList(queryParams, true, accountId);
            var dtSku = this.GetSkuList(queryParams, true, accountId);

            foreach (DataRow goodsRow in dtGoods.Rows)
            {
                // TypeID is kept on each item because GetCustomColumn keys its per-item lookups on
                // it.
                var goodsInfo = new WMSGoodsInfo
                {
                    TypeID = goodsRow["typeId"].ToString(),
                    CategoryName = string.Empty,//四方老版本无此字段
                    ERPID = goodsRow["erpid"].ToString(),
                    GoodsCode = goodsRow["goodscode"].ToString(),
                    GoodsName = goodsRow["goodsname"].ToString(),
                    IsService = goodsRow["IsService"].ToString() == "1" ? 1 : 0,
                    IsValid = goodsRow["deleted"].ToString() == "True" ? YN.N.ToString() : YN.Y.ToString(),
                    Remark = goodsRow["remark"].ToString(),
                    Spec = goodsRow["Standard"].ToString(),
                    Model = goodsRow["Type"].ToString(),
                    BarCode = goodsRow["BarCode"].ToString(),
                    RetailPrice = goodsRow["RetailPrice"].ToDecimal(),
                    StockUnit = goodsRow["stockunit"].ToString()
                };
                foreach (DataRow skuRow in dtSku.Rows)
                {
                    if (skuRow["typeId"].ToString() == goodsRow["typeId"].ToString())
                    {
                        // Unlike QuerySyncList, prices are always filled here. Def1 and ShelfLife
                        // read Costom1 and UsefulLifeDay, which GetGoodsList selects only in WMS
                        // mode, as it is here. NoneSku is true for the third branch of the SKU
                        // query, where itemid is 0 and the SKU stands for the goods itself.
                        WMSSkuInfo skuInfo = new WMSSkuInfo()
                        {
                            ERPID = skuRow["erpid"].ToString(),
                            Price1 = Convert.ToSingle(goodsRow["saleprice"].ToString()),
                            Price2 = Convert.ToSingle(goodsRow["price1"].ToString()),
                            Price3 = Convert.ToSingle(goodsRow["price2"].ToString()),
                            Price4 = Convert.ToSingle(goodsRow["price3"].ToString()),
                            Price5 = Convert.ToSingle(goodsRow["price4"].ToString()),
                            SkuCode = skuRow["skucode"].ToString(),
                            SkuName = skuRow["skuname"].ToString(),
                            Weight = Convert.ToSingle(goodsRow["weight"].ToString()),
                            Size = Convert.ToSingle(goodsRow["size"].ToString()),
                            BarCode = string.IsNullOrEmpty(goodsRow["barcode"].ToString()) ? "" : goodsRow["barcode"].ToString(),
                            Def1 = goodsRow["Costom1"]?.ToString() ?? string.Empty,
                            ShelfLife = goodsRow["UsefulLifeDay"]?.ToInt() ?? 0,
                            NoneSku = Convert.ToInt32(skuRow["itemid"]) == 0
                        };
                        goodsInfo.Skus.Add(skuInfo);
                    }
                }

                goods.Add(goodsInfo);
            }
            return goods;
        }

        /// <summary>
        /// 查询条件
        /// </summary>
        protected override string DoWhere(GoodsSyncModel queryParams, bool isWms = false)
        {
            // All filters below add parameters to Db, so a missing helper is reported before any
            // text is built.
            if (Db == null)
            {
                throw new Exception("查询失败，原因：DbHelper不可用！");
            }

            string where = string.Empty;

            #region 查询条件
            // Goods requested for e-shop upload are those with a non-empty Qqdid that are not
            // deleted. The sys.columns check guards against databases whose ptype table lacks
            // Qqdid; there, "0=1" returns no rows instead of failing on an unknown column.
            if (queryParams.IsEShopGoods == 1)
            {
                // 有分销信息的就为申请上传商品
                var sqlCheck = "SELECT 1 FROM sys.objects a inner JOIN sys.columns b ON a.object_id=b.object_id WHERE a.name='ptype' AND b.name='Qqdid'";
                var checkResult = Db.ExecuteScalerSQL(sqlCheck);
                if (checkResult != null && checkResult.ToInt() != 0)
                {
                    where += " AND  ( (p.Qqdid <>'' AND NOT p.Qqdid IS NULL ) AND p.deleted=0 ) ";
                }
                else
                {
                    where += " AND 0=1 ";
                }
            }
            // IsStop -1 applies no filter, and 1 selects stopped goods (deleted=1). Any other
            // value selects active goods.
            if (queryParams.IsStop != -1)
            {
                if (queryParams.IsStop == 1)
                {
                    where += " AND p.deleted=1 ";
                }
                else
                {
                    where += " AND p.deleted=0 ";
                }
            }
            // Each comma-separated code gets its own parameter. For example, "A01,,B02" splits
            // into two entries and gives "p.UserCode IN (@GoodsNo0,@GoodsNo1)". Entries are not
            // trimmed, so "A01, B02" keeps the leading space in " B02".
            if (!string.IsNullOrEmpty(queryParams.GoodsNo))
            {
                string[] goodsArray = queryParams.GoodsNo.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                List<string> goodsList = new List<string>();
                for (int i = 0; i < goodsArray.Length; i++)
                {
                    string strIn = goodsArray[i];
                    goodsList.Add("@GoodsNo" + i);
                    Db.AddParameter("@GoodsNo" + i, strIn);
                }
                where += " AND  p.UserCode IN (" + string.Join(",", goodsList) + ") ";
            }

            // Same expansion for typeIds: "t1,t2" binds @PTypeID0 and @PTypeID1.
            if (!string.IsNullOrEmpty(queryParams.PTypeID))
            {
                string[] typeArray = queryParams.PTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                List<string> typeList = new List<string>();
                for (int i = 0; i < typeArray.Length; i++)
                {
                    string strIn = typeArray[i];
                    typeList.Add("@PTypeID" + i);
                    Db.AddParameter("@PTypeID" + i, strIn);
                }
                where += " AND  p.typeId IN (" + string.Join(",", typeList) + ") ";
            }

            // A ParID selects every goods whose typeId starts with it; for example, "00012" binds
            // "00012%". The value "00000" and an empty value add no condition.
            if (!string.IsNullOrEmpty(queryParams.ParID) && queryParams.ParID != "00000")
            {

                where += " AND p.typeId like @ParId ";
                Db.AddParameter("@ParID", queryParams.ParID + "%");
            }

            // Only rows with XiWaMaxNumber strictly greater than the given value pass, and 0 or
            // less disables the filter. QuerySyncList returns this number on each GoodsInfo.
            if (queryParams.XiWaMaxNumber > 0)
            {
                where += " AND p.XiWaMaxNumber > @XiWaMaxNumber ";
                Db.AddParameter("@XiWaMaxNumber", queryParams.XiWaMaxNumber);
            }

            // 增加Upflag判断条件
            if (queryParams.UpFlag > -1)
            {
                // UpFlag -1 disables the filter. In WMS mode the flag comes from alias WG, which
                // GetWmsSql's statement joins per account; flag 0 also matches goods with no WG
                // row at all. Otherwise the flag is ptype.WdSyncFlag, the column UpdateData sets.
                if (isWms)
                {
                    if (queryParams.UpFlag == 0)
                    {
                        where += " AND (WG.UPFLAG=@flag OR WG.UPFLAG IS NULL) ";
                    }
                    else
                    {
                        where += " AND WG.UPFLAG=@flag ";
                    }
                    Db.AddParameter("@flag", queryParams.UpFlag);
                }
                else
                {
                    where += " AND p.WdSyncFlag=@UpFlag ";
                    Db.AddParameter("@UpFlag", queryParams.UpFlag);
                }
            }
            // 增加查询条件
            // 检查是否属于指定的查询列
            // 检查查询类型,是否需要添加到额外的查询条件
            if (Enum.IsDefined(typeof(FindColumns), queryParams.FindType))
            {
                // FindType must be a defined FindColumns value. Its EnumAssistText is inserted as
                // SQL text, naming the column to search, and an empty text or search string adds
                // nothing.
                var attr = EnumDescription.GetField(queryParams.FindType)?.EnumAssistText;
                if (!string.IsNullOrEmpty(attr) && !string.IsNullOrEmpty(queryParams.FindText))
                {
                    // The four PrePrice search types compare for exact equality, and only when
                    // FindText parses as a float. Text such as "abc" adds "1=0" and returns no
                    // rows. The parameter is bound as the raw text in both branches.
                    if (new string[]{
                        "PrePrice4",
                        "PrePrice3",
                        "PrePrice2",
                        "PrePrice1"
                }.Any(a => a == queryParams.FindType.ToString()))
                    {
                        var value = 0F;
                        if (float.TryParse(queryParams.FindText, out value))
                        {
                            where += "AND (" + attr + " = @FindText) ";
                        }
                        else
                        {
                            where += "AND 1=0 ";
                        }
                        Db.AddParameter("@FindText", queryParams.FindText);
                    }
                    else
                    {
                        where += "AND " + attr + " LIKE @FindText ";
                        Db.AddParameter("@FindText", "%" + queryParams.FindText + "%");
                    }
                }
            }
            #endregion

            return where;
        }

        /// <summary>
        /// 获取商品列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetGoodsList(GoodsSyncModel queryParams, bool isWms = false, int accountId = 0)
        {
            // Returns one row per leaf goods (sonnum = 0) that is not a combination product and
            // has a default-unit price row. Only typeIds listed in the comma-separated PTypeID
            // pass, through the join with dbo.f_split on its column a. DoWhere is not applied
            // here, so only the typeId list and the WMS flag filter rows. In WMS mode the query
            // adds UsefulLifeDay and Costom1 and left-joins Plu_WMSGoods for accountId, written
            // into the text as an integer. DISTINCT drops identical rows the joins may repeat.
            string where = @" SELECT DISTINCT
                p.typeId ,
                p.XiWaMaxNumber,
                p.IsService ,
                p.baseUnitId AS skucode ,
                pu.FullName AS stockunit ,
                p.FullName AS goodsname ,
                p.UserCode AS goodscode ,
                p.Standard ,
                p.Type ,
                p.Pid AS erpid ,
                ISNULL(p.weight,0) AS weight ,
                ISNULL(p.volume,0) AS size ,
                p.Comment AS remark ,
                PR.RetailPrice AS saleprice,
                PR.PreSalePrice1 AS price1 ,
                PR.PreSalePrice2 AS price2 ,
                PR.PreSalePrice3 AS price3 ,
                PR.PreSalePrice4 AS price4 ,
                PR.PreSalePrice5 AS price5 ,
                p.EntryCode AS barcode ,
                " + (isWms ? "UsefulLifeDay,Costom1," : string.Empty) + @"
                p.RecPrice as RetailPrice,
                deleted
        FROM    ptype p
                INNER JOIN dbo.f_split(@ptypeid, ',') f ON p.typeId = f.a
                " + (isWms ? string.Format(@"LEFT JOIN Plu_WMSGoods WG ON CAST(P.PID AS VARCHAR)=WG.GOODSERPID AND WG.WMSAccountID={0} 
                LEFT JOIN Ptype_CustomColumns pc ON pc.typeid = p.typeId", accountId) : string.Empty) + @"
                INNER JOIN PType_Units pu ON pu.UnitsId = p.baseUnitId
                INNER JOIN dbo.PType_Price PR ON p.typeId = PR.PTypeID
        WHERE   iscombinationproduct = 0
                AND PR.IsDefaultUnit = 1
                AND p.sonnum = 0  ";
            // Same flag rule as DoWhere's WMS branch: flag 0 also matches goods never recorded in
            // Plu_WMSGoods for this account. Outside WMS mode, or with UpFlag -1, no flag filter
            // is added.
            if (isWms && queryParams.UpFlag > -1)
            {
                if (queryParams.UpFlag == 0)
                {
                    where += " AND (WG.UPFLAG=@flag OR WG.UPFLAG IS NULL) ";
                }
                else
                {
                    where += " AND WG.UPFLAG=@flag ";
                }
                Db.AddParameter("@flag", queryParams.UpFlag);
            }
            // The whole comma-separated list is bound as one parameter and split on the database
            // side.
            Db.AddParameter("@ptypeid", queryParams.PTypeID);

            return Db.ExecuteSQL(where);
        }

        /// <summary>
        /// Builds SKU rows in three UNION ALL branches. The first gives one SKU per
        /// CustomReferenceValue item for goods with customitemfrom 1. The second gives one SKU per
        /// xw_SelfData row for goods with customitemfrom 0, leaving out 'root' parents and TypeId
        /// '00000'. The third gives one SKU, the goods itself with itemid 0, for goods whose
        /// customitemid matches no xw_SelfData row.
        /// </summary>
        public DataTable GetSkuList(GoodsSyncModel queryParams, bool isWms = false, int accountId = 0)
        {
            // erpid joins Pid, customitemfrom, item id and base unit with underscores. For
            // example, Pid 15, customitemfrom 1, item 7 and unit 3 give "15_1_7_3", with skucode
            // "7_3". In the third branch erpid is just "15" and skucode "3". Any 'я' in the names
            // becomes '_'.
            string sql = @"SELECT  CAST(p.Pid AS VARCHAR) + '_'+CONVERT(VARCHAR,customitemfrom)+'_' + CAST(c.id AS VARCHAR) + '_'
                + CAST(p.baseUnitId AS VARCHAR) AS erpid ,
                CAST(c.id AS VARCHAR) + '_' + CAST(p.baseUnitId AS VARCHAR) AS skucode ,
                REPLACE(c.Fullname,'я','_') + '_' + REPLACE(pu.FullName,'я','_') AS skuname ,
                p.typeId ,
                c.Fullname ,
                c.id AS itemid ,
                1 AS isCombined
        FROM    CustomReferenceValue AS c
                INNER JOIN ptype AS p ON p.customitemid = c.itemsid
                " + (isWms ? string.Format(@"LEFT JOIN Plu_WMSGoods WG ON CAST(p.Pid AS VARCHAR) + '_'+CONVERT(VARCHAR,customitemfrom)+'_' + CAST(c.id AS VARCHAR) + '_'+ CAST(p.baseUnitId AS VARCHAR) = WG.GOODSERPID AND WG.WMSAccountID={0} ", accountId) : string.Empty) + @"
                INNER JOIN PType_Units pu ON pu.UnitsId = p.baseUnitId
        WHERE   p.customitemfrom = 1 AND 
                p.typeId IN ({0}) {1}
        UNION ALL
        SELECT  CAST(p.Pid AS VARCHAR) + '_'+CONVERT(VARCHAR,customitemfrom)+'_' + CAST(_Id AS VARCHAR) + '_'
                + CAST(p.baseUnitId AS VARCHAR) AS erpid ,
                CAST(_Id AS VARCHAR) + '_' + CAST(p.baseUnitId AS VARCHAR) AS skucode ,
                REPLACE(x.Fullname,'я','_') + '_' + REPLACE(pu.FullName,'я','_') AS skuname ,
                p.typeId ,
                x.FullName ,
                x._Id AS itemid ,
                0 AS isCombined
        FROM    xw_SelfData x
                INNER JOIN ptype AS p ON p.customitemid = x.DataTypeId AND x.ParTypeId <> 'root'
                " + (isWms ? string.Format(@"LEFT JOIN Plu_WMSGoods WG ON CAST(p.Pid AS VARCHAR) + '_'+CONVERT(VARCHAR,customitemfrom)+'_' + CAST(_Id AS VARCHAR) + '_'+ CAST(p.baseUnitId AS VARCHAR) = WG.GOODSERPID AND WG.WMSAccountID={0}", accountId) : string.Empty) + @"
                INNER JOIN PType_Units pu ON pu.UnitsId = p.baseUnitId
        WHERE   p.customitemfrom = 0 AND 
                p.typeId IN ({0})
                AND x.TypeId <> '00000' {1}
        UNION ALL
        SELECT  CAST(p.Pid AS VARCHAR) AS erpid ,
                CAST(p.baseUnitId AS VARCHAR) AS skucode ,
                pu.FullName AS skuname ,
                p.typeId ,
                p.FullName ,
                0 AS itemid ,
                0 AS isCombined
                FROM ptype p
                INNER JOIN PType_Units pu ON pu.UnitsId = p.baseUnitId
                " + (isWms ? string.Format(@"LEFT JOIN Plu_WMSGoods WG ON CAST(p.Pid AS VARCHAR) = WG.GOODSERPID AND WG.WMSAccountID={0} ", accountId) : string.Empty) + @"
		        WHERE   p.typeId IN ({0})
                        AND p.typeId <> '00000' AND NOT EXISTS ( SELECT 1 FROM xw_SelfData x WHERE p.customitemid = x.DataTypeId ) {1}";
            // tempWhere stays empty, so the {1} slots in all three branches format to nothing.
            string tempWhere = string.Empty;
            if (isWms)
            {
                // The flag condition is appended after the whole UNION text, so it lands in the
                // WHERE of the third branch only. In WMS mode it is added even when UpFlag is -1.
                if (queryParams.UpFlag == 0)
                {
                    sql += " AND (WG.UPFLAG=@flag OR WG.UPFLAG IS NULL) ";
                }
                else
                {
                    sql += " AND WG.UPFLAG=@flag ";
                }
                Db.AddParameter("@flag", queryParams.UpFlag);
            }

            // Each typeId gets its own parameter (@ptypeid0, @ptypeid1, …), and the names are
            // formatted into every {0} slot, so all three branches share the same bindings.
            string[] typeArray = queryParams.PTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            List<string> typeList = new List<string>();
            for (int i = 0; i < typeArray.Length; i++)
            {
                string strIn = typeArray[i];
                typeList.Add("@ptypeid" + i);
                Db.AddParameter("@ptypeid" + i, strIn);
            }

            return Db.ExecuteSQL(string.Format(sql, string.Join(",", typeList), tempWhere));
        }

        /// <summary>
        /// 商品的辅单位
        /// </summary>
        public DataTable GetUnintList(GoodsSyncModel queryParams)
        {
            // Lists every unit marked IsUse = 1 in PType_Units_Ext for the listed goods, with its
            // rate, barcode and default-unit flag and its name from PType_Units.
            string sql = @"SELECT
		                        pe.UnitsId erpid ,
                                pu.FullName AS unitname ,
                                pe.IsDefaultUnit AS isbase ,
                                pe.Rate AS rate ,
                                pe.EntryCode AS barcode,
                                p.typeId
                        FROM    ptype p
                                INNER JOIN f_split(@ptypeid, ',') f ON f.a = p.typeId
                                INNER JOIN dbo.PType_Units_Ext pe ON p.typeId = pe.PtypeID
                                INNER JOIN PType_Units pu ON pe.UnitsId = pu.UnitsId
                                WHERE pe.IsUse = 1; ";
            Db.AddParameter("@ptypeid", queryParams.PTypeID);

            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 查询不带老的多条码 Mult = 0  带老的多条码 Mult = 1
        /// </summary>
        /// <returns></returns>
        protected override string GetSql(string userId)
        {
            // When @Oper is empty, the statement falls back to the etypeid of the loginuser row
            // with sysid 1. Rows are limited to typeIds returned by F_GetAllManagerBaseTypeId for
            // that operator. UpFlag here is ptype.WdSyncFlag, matching DoWhere's non-WMS filter,
            // and the DoWhere fragment fills {0}.
            return @"
                        IF @Oper =''
                            SELECT @Oper= etypeid FROM dbo.loginuser WHERE sysid=1

                        SELECT   0 AS Mult,p.Pid AS ptypeid ,
                        p.typeId ,
                        p.deleted ,
                        p.weight ,
                        p.volume ,
                        p.typeId ,
                        p.FullName AS pfullname,
                        p.Name AS pname,
                        p.UserCode AS pusercode,
                        p.EntryCode AS barcode,
                        p.Standard ,
                        p.Type ,
                        p.Area ,
                        p.Comment AS pcomment,
                        pr.RetailPrice AS saleprice,
                        pr.PreSalePrice1 AS preprice1,
                        pr.PreSalePrice2 AS preprice2,
                        pr.PreSalePrice3 AS preprice3,
                        pr.PreSalePrice4 AS preprice4,
                        pr.PreSalePrice5 AS preprice5,
                        pr.PreSalePrice6 AS preprice6,
                        pr.PreSalePrice7 AS preprice7,
                        pr.PreSalePrice8 AS preprice8,
                        pr.PreSalePrice9 AS preprice9,
                        pr.PreSalePrice10 AS preprice10,
                        p.WdSyncFlag AS UpFlag
                FROM    ptype AS p
                        INNER JOIN PType_Price AS pr ON p.typeId = pr.PTypeID AND p.sonnum = 0
                        INNER JOIN F_GetAllManagerBaseTypeId('',1,@Oper) ON F_GetAllManagerBaseTypeId.TypeId = p.typeId
                        WHERE pr.IsDefaultUnit = 1  AND p.iscombinationproduct =0 {0}
                        ORDER BY p.UserCode; ";
        }

        /// <summary>
        /// 查询不带老的多条码 Mult = 0  带老的多条码 Mult = 1
        /// </summary>
        /// <returns></returns>
        protected override string GetWmsSql(string userId, int accountId)
        {
            // This differs from GetSql by reading UpFlag from the per-account Plu_WMSGoods row,
            // with a missing row counted as 0. With accountId 0 the join covers every account, so
            // a goods can appear once per distinct flag. It also returns deleted as isStop.
            return @"
                        IF @Oper =''
                            SELECT @Oper= etypeid FROM dbo.loginuser WHERE sysid=1
                        SELECT  DISTINCT p.Pid AS ptypeid, 0 AS Mult,
                        p.deleted ,
                        p.weight ,
                        p.volume ,
                        p.typeId ,
                        p.FullName AS pfullname,
                        p.Name AS pname,
                        p.UserCode AS pusercode,
                        p.EntryCode AS barcode,
                        p.Standard ,
                        p.Type ,
                        p.Area ,
                        p.deleted AS isStop,
                        p.Comment AS pcomment,
                        pr.RetailPrice AS saleprice,
                        pr.PreSalePrice1 AS preprice1,
                        pr.PreSalePrice2 AS preprice2,
                        pr.PreSalePrice3 AS preprice3,
                        pr.PreSalePrice4 AS preprice4,
                        pr.PreSalePrice5 AS preprice5,
                        pr.PreSalePrice6 AS preprice6,
                        pr.PreSalePrice7 AS preprice7,
                        pr.PreSalePrice8 AS preprice8,
                        pr.PreSalePrice9 AS preprice9,
                        pr.PreSalePrice10 AS preprice10,
                        ISNULL(WG.UPFlag,0) AS UpFlag
                FROM    ptype AS p
                        INNER JOIN PType_Price AS pr ON p.typeId = pr.PTypeID AND p.sonnum = 0
                        INNER JOIN F_GetAllManagerBaseTypeId('',1,@Oper) ON F_GetAllManagerBaseTypeId.TypeId = p.typeId
                        LEFT JOIN Plu_WMSGoods WG ON WG.GoodsERPID=CAST(P.Pid AS VARCHAR) " + (accountId != 0 ? string.Format(" AND WG.WMSAccountID={0}", accountId) : string.Empty) + @"
                        WHERE pr.IsDefaultUnit = 1  AND p.iscombinationproduct =0 {0}
                        ORDER BY p.UserCode; ";
        }

        /// <summary>
        /// Marks the given goods in ptype with WdSyncFlag = tag; ERPID is expected to hold the Pid
        /// that GetGoodsList returns as erpid.
        /// </summary>
        public override void UpdateData(List<GoodsInfo> list, int tag)
        {
            // An empty list returns here, since it would otherwise produce "Pid IN ()".
            if (list.Count == 0)
            {
                return;
            }
            //更新商品表，将商品信息更新为同步完成状态
            string sqlGoods = @" UPDATE dbo.ptype SET WdSyncFlag = {1} WHERE {0} ;";
            string whereGoodsUpdate = string.Empty;
            StringBuilder sbRows = new StringBuilder();
            // The counter starts parameters at 1. For example, two items bind @Pid1 and @Pid2 and
            // give "Pid IN (@Pid1,@Pid2)". The tag is formatted into the SET clause as text, and
            // all rows are updated in one statement.
            var conditions = 0;
            foreach (var item in list)
            {
                conditions++;
                Db.AddParameter(string.Format("@Pid{0}", conditions), item.ERPID);
                sbRows.AppendFormat("@Pid{0},", conditions);
            }

            whereGoodsUpdate += string.Format(" Pid IN ({0}) ", sbRows.ToString().TrimEnd(','));
            Db.ExecuteNonQuerySQL(string.Format(sqlGoods, whereGoodsUpdate, tag));
        }

        /// <summary>
        /// 商品类别
        /// </summary>
        public DataTable GetCategory(string userId)
        {
            // Fetches the goods category tree for the operator and copies typeid and fullname into
            // the added ptypeid and pfullname columns. Parid "root" becomes 0, so top-level nodes
            // carry parent 0.
            string sql = "exec Web_GetTreeViewData @operaterid=@Oper,@dbname=N'ptype',@parid=N''";
            Db.AddParameter("@Oper", userId);
            var dt = Db.ExecuteSQL(sql);
            dt.Columns.Add("ptypeid");
            dt.Columns.Add("pfullname");
            foreach (System.Data.DataRow row in dt.Rows)
            {
                if (row["Parid"].ToString() == "root")
                {
                    row["Parid"] = 0;
                }
                row["ptypeid"] = row["typeid"];
                row["pfullname"] = row["fullname"];
            }
            return dt; ;
        }

        /// <summary>
        /// 商品类别
        /// </summary>
        public override DataTable QueryGoodsCategoryList(IHashObject pageParams)
        {
            // Same tree call as GetCategory, with the operator taken from the "UserId" entry of
            // pageParams (empty if absent). Unlike GetCategory, it leaves Parid "root" unchanged.
            string userId = pageParams.GetValue<string>("UserId", string.Empty);
            string sql = "exec Web_GetTreeViewData @operaterid=@Oper,@dbname=N'ptype',@parid=N''";
            Db.AddParameter("@Oper", userId);
            var dt = Db.ExecuteSQL(sql);
            dt.Columns.Add("ptypeid");
            dt.Columns.Add("pfullname");
            foreach (System.Data.DataRow row in dt.Rows)
            {
                row["ptypeid"] = row["typeid"];
                row["pfullname"] = row["fullname"];
            }
            return dt;
        }


        public override DataTable QueryGoodsUpFlag(List<string> erpId)
        {
            string sql = @" SELECT   
                        p.typeId AS ErpID,
                        p.WdSyncFlag AS UpFlag
                FROM    ptype AS p
                        INNER JOIN PType_Price AS pr ON p.typeId = pr.PTypeID AND p.sonnum = 0
                        INNER JOIN F_GetAllManagerBaseTypeId('',1,@Oper) ON F_GetAllManagerBaseTypeId.TypeId = p.typeId
                        WHERE pr.IsDefaultUnit = 1  AND p.iscombinationproduct =0 AND p.typeId IN({0})
                        ORDER BY p.UserCode;  ";

            List<string> erpList = new List<string>();
            for (int i = 0; i < erpId.Count; i++)
            {
                string strIn = erpId[i];
                erpList.Add("@PTypeId" + i);
                Db.AddParameter("@PTypeId" + i, strIn);
            }
            return Db.ExecuteSQL(string.Format(sql, string.Join(",", erpList)));
        }
    }
}
