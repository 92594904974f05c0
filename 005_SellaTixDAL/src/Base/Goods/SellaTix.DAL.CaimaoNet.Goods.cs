/*
 * Reads goods records from ptype, T_Jxc_PtypeUnit and related lookup tables for synchronisation,
 * and writes back their upload flag; the class is the implementation registered under the
 * StructureMap key "CaiMaoNet". Query methods build SQL text with a {0} slot. They fill that slot
 * with a WHERE fragment or an IN list whose values are registered one by one through
 * Db.AddParameter, then run it on the shared Db helper, so every parameter must be added before
 * the matching ExecuteSQL call. QuerySyncList turns the rows from QuerySyncListData into GoodsInfo
 * objects, with one base-unit SKU from GetSkus and a unit list from GetGoodsUnit for each row. The
 * WMS variants join Plu_WMSGoods and read its UpFlag in place of ptype.UpFlag, and GetWmsSql
 * expects an @Oper parameter, which QueryListDataAgain adds before the query is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using StructureMap;

using Carpa.Web.Script;
using SellaTix.Model.Entity.Goods;
using SellaTix.Interface;
using SellaTix.Interface.Base.Goods;

using Carpa.Logging;
using SellaTix.Model.Base.Goods;
using System.Data;
using SellaTix.Utils;
using SellaTix.Model.Model;
using SellaTix.Model.Enumeration;


namespace SellaTix.DAL.Base.Goods
{
    /// <summary>
    /// 采芽商品同步数据访问类
    /// </summary>
    [Pluggable("CaiMaoNet")]
    public class CaimaoNetGoodsSyncDAL : GoodsSyncDAL, IGoodsSyncDAL, IDataAccessDAL
    {
        /// <summary>
        /// 商品同步信息列表
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public override List<GoodsInfo> QuerySyncList(GoodsSyncModel queryParams)
        {
            List<GoodsInfo> list = new List<GoodsInfo>();
            // Rows are already limited to the Rec values in queryParams.PTypeID and, when UpFlag >
            // -1, to that upload flag; the whole table is logged as JSON before mapping.
            DataTable dt = QuerySyncListData(queryParams);
            Log.InfoFormat("查询到的同步商品信息：{0}", dt.ToJson());
            foreach (DataRow dr in dt.Rows)
            {
                // The Stop column is 1 for deleted goods, so IsValid becomes "N" for deleted goods
                // and "Y" otherwise; CategoryName is always left empty and StockUnit takes
                // ptype.Unit1.
                GoodsInfo goods = new GoodsInfo()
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
                    StockUnit=dr["Unit1"].ToString(),
                };

                SkuInfo sku = null;
                // GetSkus selects only nUnit = 1 rows, the base unit, and only the first is used;
                // when none exists drSku stays null and the ?. chains below leave SkuCode, SkuName
                // and BarCode null instead of throwing.
                DataTable dtSkus = GetSkus(dr["typeId"].ToString());//主单位
                DataRow drSku=null;
                if (dtSkus!=null && dtSkus.Rows.Count>0)
                {
                    drSku = dtSkus.Rows[0];
                }
                // With pre-sale upload on, prices come from the goods row, not the unit row:
                // Price1 is the retail price (saleprice) and Price2 to Price5 are TradePrice1 to
                // TradePrice4 (preprice1 to preprice4). The ISNULL wrappers in QuerySyncListData
                // turn missing prices into 0, which Convert.ToSingle accepts, whereas an empty
                // string would throw a FormatException.
                if (queryParams.IsUploadPreSale)//是否开启上传预售价
                {
                    sku = new SkuInfo()
                    {
                        ERPID = dr["Rec"].ToString(),
                        SkuCode = drSku?["nUnit"].ToString(),
                        SkuName = drSku?["UnitName"].ToString(),
                        Price1 = Convert.ToSingle(dr["saleprice"].ToString()),
                        Price2 = Convert.ToSingle(dr["preprice1"].ToString()),
                        Price3 = Convert.ToSingle(dr["preprice2"].ToString()),
                        Price4 = Convert.ToSingle(dr["preprice3"].ToString()),
                        Price5 = Convert.ToSingle(dr["preprice4"].ToString()),
                        Remark = string.Empty,
                        BarCode = drSku?["BarCode"].ToString(),
                        Weight = 0,
                        Size = 0,
                    };
                }
                else
                {
                    // Without pre-sale upload the SKU carries only its id, unit and barcode; no
                    // Price field is set here.
                    sku = new SkuInfo()
                    {
                        ERPID = dr["Rec"].ToString(),
                        SkuCode = drSku?["nUnit"].ToString(),
                        SkuName = drSku?["UnitName"].ToString(),
                        Remark = string.Empty,
                        BarCode = drSku?["BarCode"].ToString(),
                        Weight = 0,
                        Size = 0,
                    };
                }
                // Exactly one SKU is added per goods row, whether or not a base-unit row was
                // found.
                goods.Skus.Add(sku);

                // Every unit row with a non-empty name, plus the base row, goes into
                // SecondaryUnit, so the base unit appears here as well and is marked by IsBase.
                DataTable dtUnits = GetGoodsUnit(dr["typeId"].ToString());
                goods.SecondaryUnit = new List<SecondaryUnit>();
                foreach (DataRow item in dtUnits.Rows)
                {
                    // ISNULL in GetGoodsUnit keeps UnitRate and TradePrice1-5 numeric for
                    // Convert.ToSingle; BarCode has no ISNULL, and a DBNull value gives an empty
                    // string through ToString. For example, a row with nUnit 2 and UnitRate 12
                    // yields ERPID "2", Rate 12 and IsBase "N".
                    var entity = new SecondaryUnit()
                    {
                        BarCode = string.IsNullOrEmpty(item["BarCode"].ToString()) ? "" : item["BarCode"].ToString(),
                        ERPID = item["nUnit"]?.ToString() ?? string.Empty,
                        Rate = Convert.ToSingle(item["UnitRate"].ToString()),
                        UnitName = item["UnitName"].ToString(),
                        IsBase = item["nUnit"].ToString() == "1" ? "Y" : "N",
                        Price1 = Convert.ToSingle(item["TradePrice1"].ToString()),
                        Price2 = Convert.ToSingle(item["TradePrice2"].ToString()),
                        Price3 = Convert.ToSingle(item["TradePrice3"].ToString()),
                        Price4 = Convert.ToSingle(item["TradePrice4"].ToString()),
                        Price5 = Convert.ToSingle(item["TradePrice5"].ToString()),
                    };
                    goods.SecondaryUnit.Add(entity);
                }
         
                list.Add(goods);
            }

            return list;
        }

        /// <summary>
        /// 获取sql
        /// </summary>
        /// <returns></returns>
        protected override string GetSql(string userId)
        {
            // Template for the non-WMS list query. {0} receives the AND clauses from DoWhere, and
            // rows come from dbo.GetUserHasRightsP, so only goods that function returns for
            // @UserId appear. sonnum = 0 keeps the rows that are the complement of the sonnum <> 0
            // rows QueryGoodsCategoryList returns as categories. Prices come from the base-unit
            // row (nUnit = 1) and default to 0 when it is missing. isStop and UpFlag are read
            // through alias pp, which DoWhere's non-WMS UpFlag filter also uses.
            string Sql = @"
                           SELECT 0 AS Mult,(CASE WHEN pp.deleted = 1 THEN 1 ELSE 0 END) AS isStop,pp.UpFlag,p.typeId AS ptypeid,p.Rec,p.FullName AS pfullname,p.Name AS pname,
                           p.UserCode AS pusercode,p.Standard,p.Type,p.Area,p.Comment AS pcomment,
                           ISNULL(pu.RetailPrice,0) saleprice,ISNULL(pu.TradePrice1,0) preprice1,ISNULL(pu.TradePrice2,0) preprice2,ISNULL(pu.TradePrice3,0) preprice3 ,ISNULL(pu.TradePrice4,0)preprice4,ISNULL(pu.TradePrice5,0)preprice5,ISNULL(p.barcode,'') barcode 
                           FROM dbo.GetUserHasRightsP(@UserId) p LEFT JOIN Btype b ON p.btypeid = b.typeid  
	                       LEFT JOIN dbo.ptype pp ON p.typeId=pp.typeId
                           LEFT JOIN dbo.T_Jxc_PtypeUnit pu ON p.typeId=pu.PtypeId AND pu.nUnit=1
                           LEFT JOIN Stock s ON p.KTypeID = s.TypeId  
                           LEFT JOIN brandtype br ON p.brandtypeid = br.TypeId  
                           LEFT JOIN WorkShop ws ON p.Workshop = ws.TypeId  
                           LEFT JOIN t_goodsprop gp ON p.goodsprop = gp.typeid  
                           LEFT JOIN Custom1 c1 ON p.Custom1 = c1.TypeId  
                           LEFT JOIN Custom2 c2 ON p.Custom2 = c2.TypeId 
                           LEFT JOIN Custom3 AS c3 ON p.Custom3 = c3.TypeId 
                           LEFT JOIN Custom4 AS c4 ON p.Custom4 = c4.TypeId 
                           LEFT JOIN workplan gj ON vchcode = p.WorkPlanVchCode 
                           LEFT JOIN T_SC_BOM_Ndx bom ON p.typeid = bom.ptypeid  WHERE p.sonnum=0 {0}";
            // The parameter is registered on the shared Db helper here, before DoWhere adds its
            // own and before QueryListData runs the query.
            Db.AddParameter("@UserId", userId);
            return Sql;
        }

        /// <summary>
        /// 获取某商品的规格信息
        /// </summary>
        /// <param name="ptypeid"></param>
        /// <returns></returns>
        public override DataTable GetSkus(string ptypeid)
        {
            // Only nUnit = 1 rows, the base unit, are selected; prices here are not
            // ISNULL-wrapped, and QuerySyncList reads only nUnit, UnitName and BarCode from this
            // result.
            string sql = @" SELECT PtypeId,nUnit,UnitName,UnitRate,BarCode,TradePrice1,TradePrice2,TradePrice3,TradePrice4,TradePrice5 FROM T_Jxc_PtypeUnit WHERE PtypeId = @ptypeid AND nUnit = 1";
            Db.AddParameter("@ptypeid", ptypeid);
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 获取某商品的辅助单位数据
        /// </summary>
        public override DataTable GetGoodsUnit(string ptypeid)
        {
            // A unit row is kept when it has a non-empty name or is the base unit, so unnamed
            // extra units drop out. A NULL UnitName also fails the <> test, so such a row appears
            // only if nUnit = 1. Numeric columns are wrapped to 0 because QuerySyncList converts
            // them with Convert.ToSingle.
            string sql = @" SELECT PtypeId,nUnit,UnitName,ISNULL(UnitRate,0) UnitRate,BarCode,ISNULL(TradePrice1,0) TradePrice1,ISNULL(TradePrice2,0) TradePrice2,ISNULL(TradePrice3,0) TradePrice3,ISNULL(TradePrice4,0) TradePrice4,ISNULL(TradePrice5,0) TradePrice5 FROM T_Jxc_PtypeUnit WHERE PtypeId = @ptypeid AND (UnitName <> '' OR nUnit = 1 )";
            Db.AddParameter("@ptypeid", ptypeid);
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 处理商品同步数据查询条件
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="isWms">是否是Wms接口查询</param>
        /// <returns></returns>
        protected override string DoWhere(GoodsSyncModel queryParams, bool isWms = false)
        {
            // Every clause below registers parameters on Db, so a missing helper is rejected
            // before any SQL text is built.
            if (Db == null)
            {
                throw new Exception("查询失败，原因：DbHelper不可用！");
            }
            string sql = string.Empty;
            if (queryParams.IsEShopGoods == 1)
            {
                // The lookup in sys.objects and sys.columns lets the query reference p.Qqdid only
                // when ptype has that column; without it, e-shop goods mode appends AND 0=1 and
                // returns no rows.
                string checkSql = "SELECT 1 FROM sys.objects a inner JOIN sys.columns b ON a.object_id=b.object_id WHERE a.name='ptype' AND b.name='Qqdid'";
                var tag = Db.ExecuteScalerSQL(checkSql);
                if (tag != null && tag.ToInt() != 0)
                {
                    sql += " AND  ( (p.Qqdid <>'' AND NOT p.Qqdid IS NULL ) AND p.deleted=0 ) ";
                }
                else
                {
                    sql += " AND 0=1 ";
                }
            }

            // IsStop -1 means no filter; 1 selects deleted goods, and any other value selects
            // goods that are not deleted.
            if (queryParams.IsStop != -1)
            {
                if (queryParams.IsStop == 1)
                {
                    sql += " AND p.deleted=1 ";
                }
                else
                {
                    sql += " AND p.deleted=0 ";
                }
            }
            if (!string.IsNullOrEmpty(queryParams.GoodsNo))
            {
                // Each comma-separated code gets its own numbered parameter, and empty entries are
                // dropped, so "A01,,B02" becomes p.UserCode IN (@UserCode0,@UserCode1).
                string[] arryUserCodes = queryParams.GoodsNo.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                List<string> parameter = new List<string>();
                for (int i = 0; i < arryUserCodes.Length; i++)
                {
                    string strUserCode = arryUserCodes[i];
                    parameter.Add("@UserCode" + i);
                    Db.AddParameter("@UserCode" + i, strUserCode);
                }
                sql += " AND  p.UserCode IN (" + string.Join(",", parameter) + ") ";
            }
            if (!string.IsNullOrEmpty(queryParams.PTypeID))
            {
                // PTypeID is matched against p.Rec, not p.typeId, with the same numbered scheme:
                // @typeId0, @typeId1 and so on.
                string[] arryPtypes = queryParams.PTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                List<string> parameter = new List<string>();
                for (int i = 0; i < arryPtypes.Length; i++)
                {
                    string strPType = arryPtypes[i];
                    parameter.Add("@typeId" + i);
                    Db.AddParameter("@typeId" + i, strPType);
                }
                sql += " AND  p.Rec IN (" + string.Join(",", parameter) + ") ";
            }
            // ParID "00000" is treated like an empty value and adds no filter; any other value
            // selects typeId values that start with it, so "00012" becomes the pattern "00012%".
            if (!string.IsNullOrEmpty(queryParams.ParID) && queryParams.ParID != "00000")
            {
                sql += " AND p.typeId like @ParId ";
                Db.AddParameter("@ParID", queryParams.ParID + "%");
            }
            // UpFlag -1 disables the filter. The WG alias exists only in the GetWmsSql template,
            // so isWms must match the template the caller chose; other queries test pp.UpFlag.
            if (queryParams.UpFlag > -1)
            {
                if (isWms)
                {
                    //erp上传状态为未上传时  wms会出现两种情况 有对应数据，上传状态为上传   无对应数据  上传状态为null   要将这两种情况都包括进去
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
                else
                {
                    sql += " AND pp.UpFlag=@UpFlag ";
                    Db.AddParameter("@UpFlag", queryParams.UpFlag);
                }

            }

            // A FindType outside FindColumns adds no search clause. Listed values map to fixed
            // columns, and any other defined value falls back to its EnumDescription caption,
            // which is inserted into the SQL text as a column expression.
            if (Enum.IsDefined(typeof(FindColumns), queryParams.FindType))
            {
                string findColumns = string.Empty;

                switch (queryParams.FindType)
                {
                    case FindColumns.PFullName:
                        findColumns = "p.FullName";//商品名称
                        break;
                    case FindColumns.PName:
                        findColumns = "p.Name";
                        break;
                    case FindColumns.PUserCode:
                        findColumns = "p.UserCode";
                        break;
                    case FindColumns.PrePrice1:
                        findColumns = "pu.TradePrice1";
                        break;
                    case FindColumns.PrePrice2:
                        findColumns = "pu.TradePrice2";
                        break;
                    case FindColumns.PrePrice3:
                        findColumns = "pu.TradePrice3";
                        break;
                    case FindColumns.PrePrice4:
                        // PrePrice4 searches the retail price column, not TradePrice4.
                        findColumns = "pu.RetailPrice";
                        break;
                    case FindColumns.Barcode:
                        findColumns = "p.barcode";
                        break;

                    default:
                        findColumns = EnumDescription.GetField(queryParams.FindType)?.EnumCaption;
                        break;
                }

                // A search clause is added only when both a column and search text exist.
                if (!string.IsNullOrEmpty(findColumns) && !string.IsNullOrEmpty(queryParams.FindText))
                {
                    //检索预售价格
                    if (new string[] { "PrePrice4", "PrePrice3", "PrePrice2", "PrePrice1" }.Any(a => a == queryParams.FindType.ToString()))
                    {
                        float val = 0;
                        if (float.TryParse(queryParams.FindText, out val))
                        {
                            sql += "AND (" + findColumns + " = @FindText) ";
                        }
                        else
                        {
                            sql += "AND 1=0 ";
                        }
                        Db.AddParameter("@FindText", queryParams.FindText);
                    }
                    else
                    {
                        // Other columns use a substring match, so "milk" becomes the pattern
                        // "%milk%".
                        sql += "AND (" + findColumns + " LIKE @FindText) ";
                        Db.AddParameter("@FindText", "%" + queryParams.FindText + "%");
                    }
                }
            }
            return sql;
        }
        /// <summary>
        /// 重复上传
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="isWms"></param>
        /// <param name="accountId"></param>
        /// <returns></returns>
        public override DataTable QueryListDataAgain(GoodsSyncModel queryParams, bool isWms = false, int accountId = 0)
        {
            // GetWmsSql reads the user from @Oper rather than from its userId argument, so this
            // parameter must be on Db before QueryListData builds and runs the query.
            Db.AddParameter("@Oper", queryParams.UserID);
            return QueryListData(queryParams, queryParams.UserID, isWms, accountId);
        }

        /// <summary>
        /// 商品预售价列表
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="isWms"></param>
        /// <param name="accountId"></param>
        /// <returns></returns>
        public override DataTable QuerySkus(GoodsSyncModel queryParams, bool isWms = false, int accountId = 0)
        {
            // Selects the base-unit row (nUnit = 1) of each ptype whose Rec is in PTypeID. The WMS
            // join has the account id interpolated into its text, while the last segment is a
            // plain verbatim string, so its {0} placeholder survives for string.Format below. The
            // UpFlag clauses are appended after that placeholder.
            string Sql = " SELECT DISTINCT b.Rec AS ERPID,b.typeId AS ptypeid,a.nUnit AS SkuCode,UnitName AS SkuName,\r\n            UnitRate,a.BarCode,TradePrice1,TradePrice2,TradePrice3,TradePrice4,TradePrice5,'' AS Kwtypeid FROM T_Jxc_PtypeUnit  a\r\n\t\t\tLEFT JOIN dbo.ptype b ON a.PtypeId =b.typeId\r\n            " +
                (isWms ? $"LEFT JOIN Plu_WMSGoods WG ON CAST(PtypeId AS VARCHAR) = WG.GOODSERPID AND WG.WMSAccountID ={accountId} " : string.Empty)+
               @"
            WHERE b.Rec IN ({0}) AND nUnit = 1 ";
            Db.AddParameter("@ptypeid", queryParams.PTypeID);
            // Same UpFlag rule as DoWhere, but the non-WMS case tests b.UpFlag because ptype is
            // aliased b in this query.
            if (queryParams.UpFlag > -1)
            {
                if (isWms)
                {
                    if (queryParams.UpFlag == 0)
                    {
                        Sql += " AND (WG.UPFLAG=@flag OR WG.UPFLAG IS NULL) ";
                    }
                    else
                    {
                        Sql += " AND WG.UPFLAG=@flag ";
                    }
                    Db.AddParameter("@flag", queryParams.UpFlag);
                }
                else
                {
                    Sql += " AND b.UpFlag=@UpFlag ";
                    Db.AddParameter("@UpFlag", queryParams.UpFlag);
                }

            }
            // PTypeID must be non-null here, since it is split without a check; each value becomes
            // @PTypeId0, @PTypeId1 and so on in the IN list placed into {0}.
            string[] arryPtypes = queryParams.PTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            List<string> parameter = new List<string>();
            for (int i = 0; i < arryPtypes.Length; i++)
            {
                string strPType = arryPtypes[i];
                parameter.Add("@PTypeId" + i);
                Db.AddParameter("@PTypeId" + i, strPType);
            }
            Sql = string.Format(Sql, string.Join(",", parameter));
            return Db.ExecuteSQL(Sql);
        }

        public DataTable QueryListData(GoodsSyncModel queryParams, string userId, bool isWms = false, int accountId = 0)
        {
            string strSql = string.Empty;
            if (isWms)
            {
                strSql = GetWmsSql(userId, accountId);
            }
            else
            {
                strSql = GetSql(userId);
            }

            // DoWhere receives the same isWms flag, so its UpFlag clause refers to WG only when
            // the template that defines that alias was chosen.
            var sql2 = DoWhere(queryParams, isWms);
            strSql = string.Format(strSql, sql2);
            var sql = StringHelper.GetNoParameterSql(strSql, Db);
            DataTable dt = Db.ExecuteSQL(string.Format(strSql, sql2));
            return dt;
        }

        /// <summary>
        /// 商品分类列表
        /// </summary>
        /// <param name="pageParams"></param>
        /// <returns></returns>
        public override DataTable QueryGoodsCategoryList(IHashObject pageParams)
        {
            // Categories are the ptype rows with sonnum <> 0; {0} receives the optional filters
            // below, and the result is ordered by usercode, then typeid.
            string strSql = " SELECT ParId,typeid AS ptypeid,FullName AS pfullname,leveal,sonnum  FROM ptype  where " +
                            " sonnum <>0 {0} ORDER BY usercode, typeid";

            string sql = string.Empty;
            // As in DoWhere, ParID "00000" means no parent filter; otherwise typeid must start
            // with ParID.
            if (!string.IsNullOrEmpty(pageParams.GetValue("ParID", string.Empty)) && pageParams.GetValue("ParID", string.Empty) != "00000")
            {
                sql += " AND typeid like @ParId ";
                Db.AddParameter("@ParID", pageParams.GetValue("ParID", string.Empty) + "%");
            }
            // SearchStr may match anywhere in FullName, so "tea" becomes the pattern "%tea%".
            if (!string.IsNullOrEmpty(pageParams.GetValue("SearchStr", string.Empty)))
            {
                sql += " AND FullName like @SearchStr ";
                Db.AddParameter("@SearchStr", "%" + pageParams.GetValue("SearchStr", string.Empty) + "%");
            }

            return Db.ExecuteSQL(string.Format(strSql, sql));

        }

        /// <summary>
        /// 商品修改上传状态
        /// </summary>
        /// <param name="list"></param>
        /// <param name="tag">修改标记  0 未上传 1已上传 4重复上传</param>
        public override void UpdateData(List<GoodsInfo> list, int tag)
        {
            // An empty list returns before any SQL is built, so no statement with an empty Rec IN
            // () list is produced.
            if (list.Count == 0)
            {
                return;
            }
            // {0} receives the Rec list and {1} the tag; the tag is an int written into the text
            // directly, not passed as a parameter.
            string sql = " UPDATE dbo.ptype SET UpFlag = {1} WHERE {0} ;";
            string where = string.Empty;

            StringBuilder parameter = new StringBuilder();
            // Parameters are numbered from 1, so two goods with tag 1 give UPDATE dbo.ptype SET
            // UpFlag = 1 WHERE Rec IN (@Rec1,@Rec2); the trailing comma is trimmed before the list
            // is closed.
            int i = 0;
            foreach (var item in list)
            {
                i++;
                Db.AddParameter(string.Format("@Rec{0}", i), item.ERPID);
                parameter.AppendFormat("@Rec{0},", i);
            }
            where += string.Format(" Rec IN ({0}) ", parameter.ToString().TrimEnd(new char[] { ',' }));
            Db.ExecuteNonQuerySQL(string.Format(sql, where, tag));
        }

        /// <summary>
        /// 功能说明：查询需要同步的数据记录
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public DataTable QuerySyncListData(GoodsSyncModel queryParams)
        {
            // Selects the columns QuerySyncList maps. Stop is 1 for deleted goods, isservice,
            // weight and volume are constant 0, and price columns come from the base-unit row,
            // with 0 when it is missing. Rows are restricted to the Rec values in PTypeID through
            // the {0} IN list.
            string strSql = @" SELECT (CASE WHEN p.deleted = 1 THEN 1 ELSE 0 END) AS Stop,p.BarCode,p.Comment,p.Rec,p.Unit1,p.Unit2,p.UnitRate1,p.UnitRate2,0 AS isservice,0 AS weight,0 AS volume,p.Deleted AS deleted
                             ,p.FullName AS goodsname,p.Name AS pname,p.UserCode AS goodscode,p.UserCode as pusercode,p.Unit2,
                             p.Standard,p.Type,p.typeId,
                             ISNULL(pu.RetailPrice,0) saleprice,ISNULL(pu.TradePrice1,0) preprice1,ISNULL(pu.TradePrice2,0) preprice2,ISNULL(pu.TradePrice3,0) preprice3 ,ISNULL(pu.TradePrice4,0)preprice4,ISNULL(pu.TradePrice5,0)preprice5
                             FROM dbo.ptype p
                             LEFT JOIN dbo.T_Jxc_PtypeUnit pu ON p.typeId=pu.PtypeId AND pu.nUnit=1
                             LEFT JOIN Btype b ON p.btypeid = b.typeid  
                             WHERE p.Rec IN ({0}) ";

            // UpFlag -1 skips the upload-state filter; otherwise only goods with that ptype.UpFlag
            // value are returned.
            if (queryParams.UpFlag > -1)
            {
                strSql += " AND p.UpFlag=@flag ";
                Db.AddParameter("@flag", queryParams.UpFlag);
            }
            // PTypeID must be non-null, since Split is called without a check; the values become
            // @ptypeid0, @ptypeid1 and so on.
            string[] arryPtypes = queryParams.PTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            List<string> parameter = new List<string>();
            for (int i = 0; i < arryPtypes.Length; i++)
            {
                string strPType = arryPtypes[i];
                parameter.Add("@ptypeid" + i);
                Db.AddParameter("@ptypeid" + i, strPType);
            }
            strSql = string.Format(strSql, string.Join(",", parameter));

            // The string from StringHelper.GetNoParameterSql is used only for the log entry;
            // Db.ExecuteSQL receives the parameterized strSql.
            var sql= StringHelper.GetNoParameterSql(strSql, Db);
            Log.InfoFormat("商品同步查询sql:{0}",sql);
            return Db.ExecuteSQL(strSql);
        }


        /// <summary>
        /// 获取wms接口需要的查询sql
        /// </summary>
        /// <returns></returns>
        protected override string GetWmsSql(string userId,int accountId)
        {
            // WMS variant of the GetSql template. Upload state comes from Plu_WMSGoods, matched on
            // typeId cast to text, and goods without a WMS row report UpFlag 0, in line with
            // DoWhere's rule that UpFlag 0 also matches NULL. A non-zero accountId limits the join
            // to that WMS account; with 0, rows of any account can join. The rights function reads
            // @Oper, which this method does not add.
            string Sql = @"SELECT DISTINCT p.Rec,0 AS Ptypetype,0 AS Mult,(CASE WHEN pp.deleted = 1 THEN 1 ELSE 0 END) AS isStop,ISNULL(WG.UpFlag,0) UpFlag,p.typeId AS ptypeid,p.FullName AS pfullname,p.Name AS pname,
                           p.UserCode AS pusercode,p.Standard,p.Type,p.Area,p.Comment AS pcomment,br.namepy AS pnamepy, pu.UnitName AS BaseUnit,br.FullName AS ppfullname, br.UserCode AS ppusercode, br.TypeID AS pptypeid,0 AS FuZhuUnitQty,
                           ISNULL(pu.RetailPrice,0) saleprice,ISNULL(pu.TradePrice1,0) preprice1,ISNULL(pu.TradePrice2,0) preprice2,ISNULL(pu.TradePrice3,0) preprice3 ,ISNULL(pu.TradePrice4,0)preprice4,ISNULL(pu.TradePrice5,0)preprice5,ISNULL(p.barcode,'') barcode 
            FROM dbo.GetUserHasRightsP(@Oper) p LEFT JOIN Btype b ON p.btypeid = b.typeid  
	        LEFT JOIN dbo.ptype pp ON p.typeId=pp.typeId
            LEFT JOIN dbo.T_Jxc_PtypeUnit pu ON p.typeId=pu.PtypeId AND pu.nUnit=1
            LEFT JOIN Stock s ON p.KTypeID = s.TypeId  
            LEFT JOIN brandtype br ON p.brandtypeid = br.TypeId  
            LEFT JOIN WorkShop ws ON p.Workshop = ws.TypeId  
            LEFT JOIN t_goodsprop gp ON p.goodsprop = gp.typeid  
            LEFT JOIN Custom1 c1 ON p.Custom1 = c1.TypeId  
            LEFT JOIN Custom2 c2 ON p.Custom2 = c2.TypeId 
            LEFT JOIN Custom3 AS c3 ON p.Custom3 = c3.TypeId 
            LEFT JOIN Plu_WMSGoods WG ON WG.GoodsERPID=CAST(p.typeId AS VARCHAR) "+
            (accountId!=0?$" AND WG.WMSAccountID={accountId}":string.Empty) +@"
            LEFT JOIN Custom4 AS c4 ON p.Custom4 = c4.TypeId 
            LEFT JOIN workplan gj ON vchcode = p.WorkPlanVchCode 
            LEFT JOIN T_SC_BOM_Ndx bom ON p.typeid = bom.ptypeid  WHERE p.sonnum=0 {0} ";                         

            return Sql;
        }
    }
}
