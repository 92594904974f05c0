/*
 * Builds and runs the SQL Server queries that read products (ptype rows) for syncing, with their
 * prices, units, barcodes and SKUs, and writes their upload flags back. Most query methods start
 * from a base statement and let DoWhere append " AND ..." conditions while it registers the
 * matching parameters on the shared Db helper. They then fill the statement's {0} placeholder and
 * execute, so DoWhere must run on the same Db before the execute call. WMS variants add a left
 * join to Plu_WMSGoods, optionally limited to one account, and read the upload flag from there
 * instead of from ptype. GetHHVersion caches the TRADEVERSION setting in a static field, and that
 * value selects the SKU query shape in QuerySkus.
 */
using SellaTix.Model.Base.Goods;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Carpa.Web.Script;
using SellaTix.Utils;
using SellaTix.Model.WMS.Goods;
using SellaTix.Model.Model;
using SellaTix.Model.Enumeration;
using SellaTix.Model;
using StructureMap;
using System.Linq;
using SellaTix.Interface.Base.Goods;

namespace SellaTix.DAL.Base.Goods
{
    public partial class GoodsSyncDAL : DALParent
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public GoodsSyncDAL() { }

        public GoodsSyncDAL(string connectionString)
            : base(connectionString)
        {
            // Db is built from the connection string so that every query method below has a helper
            // to bind parameters on and to execute with.
            this.Db = new DbHelper(connectionString);
        }

        public GoodsSyncDAL(DbHelper dbHelper)
            : base(dbHelper)
        {
        }

        /// <summary>
        /// 获取商品SKU
        /// </summary>
        /// <param name="pid">商品ERPID</param>
        /// <returns></returns>
        public virtual DataTable GetSkus(string pid) { throw new Exception("该方法未实现！"); }

        /// <summary>
        /// 修改状态
        /// </summary>
        /// <param name="list"></param>
        /// <param name="tag"></param>
        public virtual void UpdateData(List<SellaTix.Model.Entity.Goods.GoodsInfo> list, int tag)
        {
            // An empty list returns early, because the loop below would otherwise produce an empty
            // IN () list.
            if (list.Count == 0) return;
            // The first statement sets UpFlag to tag for the listed products. The second then
            // clears UpFlag on every parent row (psonnum > 0) that has no child with UpFlag = 1,
            // so a category stays flagged only while at least one child is flagged. {0} takes the
            // IN clause and {1} the tag.
            string sql = @" UPDATE dbo.ptype SET UpFlag = {1} WHERE {0} ;
            UPDATE p1 SET UpFlag=0 FROM ptype p1 WHERE NOT EXISTS (SELECT 1 FROM dbo.ptype p2 WHERE p2.ParId=p1.ptypeid AND p2.UpFlag=1) AND p1.psonnum >0 ; ";

            string whereStr = string.Empty;
            StringBuilder sb = new StringBuilder();
            // Parameters are numbered from 1: two goods produce @PTypeID1,@PTypeID2, and the
            // trailing comma is trimmed before they are wrapped in IN (...).
            for (int i = 0; i != list.Count; i += 1)
            {
                Db.AddParameter(string.Format("@PTypeID{0}", i + 1), list[i].ERPID);
                sb.AppendFormat("@PTypeID{0},", i + 1);
            }
            whereStr += string.Format(" ptypeid IN ({0}) ", sb.ToString().TrimEnd(',')); ;
            // tag is an int and is formatted straight into the SQL text. The ids travel only as
            // parameters.
            Db.ExecuteNonQuerySQL(string.Format(sql, whereStr, tag));
        }

        /// <summary>
        /// 设置商品查询条件
        /// </summary>
        /// <param name="queryParams">条件</param>
        /// <returns></returns>
        protected virtual string DoWhere(GoodsSyncModel queryParams, bool isWms = false)
        {
            // The result is a string of " AND ..." conditions meant to follow an existing WHERE,
            // and every filter adds its values to Db as a side effect. A null helper stops the
            // query here.
            if (this.Db == null) throw new Exception("查询失败，原因：DbHelper不可用！");

            string sql = string.Empty;

            #region 先确定是否有电商管理模块 再确认是否有商城Id 然后拿到这个数据
            if (queryParams.IsEShopGoods == 1)
            {
                // Checks the catalog for a Qqdid column on ptype. When the column is absent the
                // filter becomes AND 0=1, so no rows come back instead of the query failing on an
                // unknown column.
                string strs = "SELECT 1 FROM sys.objects a inner JOIN sys.columns b ON a.object_id=b.object_id WHERE a.name='ptype' AND b.name='Qqdid'";
                object objs = Db.ExecuteScalerSQL(strs);
                if (objs != null && objs.ToInt() != 0)
                    sql += " AND  ( (p.Qqdid <>'' AND NOT p.Qqdid IS NULL ) AND p.deleted=0 ) ";
                else
                    sql += " AND 0=1 ";
            }
            #endregion
            if (!string.IsNullOrEmpty(queryParams.GoodsNo))
            {
                // A comma list such as "A01,B02" yields @GoodsNo0 and @GoodsNo1. Empty entries
                // between commas are dropped.
                string[] pusercode = queryParams.GoodsNo.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                List<string> paramKeyList = new List<string>();
                for (int i = 0; i < pusercode.Length; i++)
                {
                    string item = pusercode[i];
                    paramKeyList.Add("@GoodsNo" + i);
                    Db.AddParameter("@GoodsNo" + i, item);
                }
                sql += " AND  p.pusercode IN (" + string.Join(",", paramKeyList) + ") ";
            }
            if (!string.IsNullOrEmpty(queryParams.PTypeID))
            {
                // Ids are numbered from 0 here, e.g. "3,5" gives @PTypeID0 and @PTypeID1 in an
                // exact IN match.
                string[] paramValues = queryParams.PTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                List<string> paramKeyList = new List<string>();
                for (int i = 0; i < paramValues.Length; i++)
                {
                    string item = paramValues[i];
                    paramKeyList.Add("@PTypeID" + i);
                    Db.AddParameter("@PTypeID" + i, item);
                }
                sql += " AND  p.ptypeid IN (" + string.Join(",", paramKeyList) + ") ";
            }

            // "00000" is treated as the root and adds no filter. Any other ParID matches ids that
            // start with it, e.g. 00012 becomes LIKE '00012%'.
            if (!string.IsNullOrEmpty(queryParams.ParID) && queryParams.ParID != "00000")
            {
                sql += " AND p.ptypeid like @ParId ";
                Db.AddParameter("@ParID", queryParams.ParID + "%");
            }

            // An IsStop of -1 or less means no filter. Otherwise the stop filter is applied only
            // to WMS queries, and only for the Trade or Omnipotence product.
            if (queryParams.IsStop > -1)
            {
                if (isWms)
                {
                    if (queryParams.IsStop == 0)
                    {
                        if (DefaultSetting.Product == ERPProduct.Trade || DefaultSetting.Product == ERPProduct.Omnipotence) sql += " AND p.isStop = 0 ";
                    }
                    else
                    {
                        if (DefaultSetting.Product == ERPProduct.Trade || DefaultSetting.Product == ERPProduct.Omnipotence) sql += " AND p.isStop = 1 ";
                    }
                }
            }

            if (queryParams.UpFlag > -1)
            {
                if (isWms)
                {
                    // In the WMS view a product with no Plu_WMSGoods row has a NULL flag, so
                    // asking for flag 0 also matches those products.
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
                    // Outside WMS mode the flag is read from ptype itself, under a different
                    // parameter name.
                    sql += " AND p.UpFlag=@UpFlag ";
                    Db.AddParameter("@UpFlag", queryParams.UpFlag);
                }

            }

            // FindType must be a defined FindColumns value. Its caption supplies the column name
            // that is searched, and nothing is added when the caption or FindText is empty.
            if (Enum.IsDefined(typeof(FindColumns), queryParams.FindType))
            {
                string findColumn = EnumDescription.GetField(queryParams.FindType)?.EnumCaption;
                if (!string.IsNullOrEmpty(findColumn) && !string.IsNullOrEmpty(queryParams.FindText))
                {
                    // Price columns are compared for equality only when FindText parses as a
                    // float. Text such as "abc" turns the filter into AND 1=0. The parameter is
                    // added in both cases.
                    if (new[] { "PrePrice4", "PrePrice3", "PrePrice2", "PrePrice1" }.Any(a => a == queryParams.FindType.ToString()))
                    {
                        float f = 0;
                        if (float.TryParse(queryParams.FindText, out f))
                        {
                            sql += "AND (" + findColumn + " = @FindText) ";
                        }
                        else
                        {
                            sql += "AND 1=0 ";
                        }
                        Db.AddParameter("@FindText", queryParams.FindText);
                    }
                    else
                    {
                        // Other columns use a substring match: "abc" is bound as '%abc%'.
                        sql += "AND (" + findColumn + " LIKE @FindText) ";
                        Db.AddParameter("@FindText", "%" + queryParams.FindText + "%");
                    }

                }
            }

            return sql;
        }

        /// <summary>
        /// 获取查询SQL
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        protected virtual string GetSql(string userId)
        {
            // Selects leaf (psonnum = 0), non-deleted products with a non-empty code, joined to
            // their prices from fn_GetUnitPrice. The ucode test keeps only the unit-0 price row,
            // or products that have no price row at all. {0} is left for the DoWhere fragment.
            var sql = @"SELECT 0 AS Mult,p.isStop,p.UpFlag,p.ptypeid,p.pfullname,p.pname,p.pusercode,p.Standard,p.deleted,p.Type,p.Area,p.pcomment,ISNULL(up.preprice4,0) saleprice,ISNULL(up.preprice1,0) preprice1,ISNULL(up.preprice2,0) preprice2,ISNULL(up.preprice3,0) preprice3,ISNULL(up.barcode,'') barcode FROM ptype p
            LEFT JOIN 
            dbo.fn_GetUnitPrice('',-1) up ON  p.ptypeid = up.ptypeID
            WHERE (up.ptypeID IS NULL OR p.ptypeid=up.ptypeID) AND p.psonnum = 0 and p.deleted = 0 and (up.ucode IS NULL OR up.ucode = 0) and p.pusercode <> '' {0} ";
            return sql;
        }

        /// <summary>
        /// 获取WMS查询SQL
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="accountId"></param>
        /// <returns></returns>
        protected virtual string GetWmsSql(string userId, int accountId)
        {
            var sql = @"SELECT DISTINCT p.ptypeid, 0 AS Mult,p.isStop,ISNULL(WG.UpFlag,0) UpFlag,p.pfullname,p.pname,p.deleted,p.pusercode,p.Standard,p.Type,p.Area,p.pcomment,ISNULL(up.preprice4,0) saleprice,ISNULL(up.preprice1,0) preprice1,ISNULL(up.preprice2,0) preprice2,ISNULL(up.preprice3,0) preprice3,ISNULL(up.barcode,'') barcode,p.pnamepy FROM ptype p
            LEFT JOIN 
            dbo.fn_GetUnitPrice('',-1) up ON  p.ptypeid = up.ptypeID
            LEFT JOIN Plu_WMSGoods WG ON WG.GoodsERPID=CAST(P.PTYPEID AS VARCHAR) {0}
            WHERE (up.ptypeID IS NULL OR p.ptypeid=up.ptypeID) AND p.psonnum = 0 and p.deleted = 0 and (up.ucode IS NULL OR up.ucode = 0) and p.pusercode <> '' {1} ";
            // The first placeholder takes the account filter. It is placed in the join's ON
            // clause, so products without a matching WMS row still appear. The second placeholder
            // is re-emitted as a literal {0} for QueryListData to fill later. For accountId 7 the
            // join ends with AND WG.WMSAccountID=7, and for 0 no account filter is added.
            return string.Format(sql, accountId != 0 ? string.Format(" AND WG.WMSAccountID={0}", accountId) : string.Empty, "{0}");

        }

        /// <summary>
        /// 获取物料结果集
        /// </summary>
        /// <param name="queryParams">查询条件</param>
        /// <returns></returns>
        public virtual DataTable QueryListData(GoodsSyncModel queryParams)
        {
            string sql = string.Empty;
            if (queryParams.IsWMS)
            {
                sql = GetWmsSql(queryParams.UserID, queryParams.WMSAccountID);
            }
            else
            {
                sql = GetSql(queryParams.UserID);
            }
            // DoWhere runs before the final Format, so its parameters are already on Db when
            // ExecuteSQL runs.
            string whereStr = DoWhere(queryParams, queryParams.IsWMS);

            Db.AddParameter("@Oper", queryParams.UserID);
            sql = string.Format(sql, whereStr);
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 获取物料分类结果集
        /// </summary>
        /// <param name="pageParams">查询条件</param>
        /// <returns></returns>
        public virtual DataTable QueryGoodsCategoryList(IHashObject pageParams)
        {
            // Categories are non-deleted rows that have children (psonnum or soncount above zero).
            // {0} receives the optional filters built below.
            string sql = "select ptypeid,ParId,pfullname from ptype where (psonnum >0 OR soncount>0) and deleted=0 {0} ";

            string whereStr = string.Empty;

            // This uses the same rule as DoWhere: "00000" means no parent filter, and any other
            // value is a prefix match on ptypeid.
            if (!string.IsNullOrEmpty(pageParams.GetValue<string>("ParID", string.Empty)) && pageParams.GetValue<string>("ParID", string.Empty) != "00000")
            {
                whereStr += " AND ptypeid like @ParId ";
                Db.AddParameter("@ParID", pageParams.GetValue<string>("ParID", string.Empty) + "%");
            }

            // SearchStr is a substring match on the full name, e.g. "tea" is bound as '%tea%'.
            if (!string.IsNullOrEmpty(pageParams.GetValue<string>("SearchStr", string.Empty)))
            {
                whereStr += " AND pfullname like @SearchStr ";
                Db.AddParameter("@SearchStr", "%" + pageParams.GetValue<string>("SearchStr", string.Empty) + "%");
            }
            return Db.ExecuteSQL(string.Format(sql, whereStr));
        }

        /// <summary>
        /// 获取物料结果集
        /// </summary>
        /// <param name="queryParams">查询条件</param>
        /// <returns></returns>
        public virtual DataTable QueryListDataAgain(GoodsSyncModel queryParams, bool isWms = false, int accountId = 0)
        {
            string whereStr = DoWhere(queryParams, isWms);
            // {0} is the DoWhere fragment and {1} the optional WMS join. The WG alias that DoWhere
            // uses in WMS mode exists only when isWms adds that join. The extra columns (base
            // unit, brand, UsefulLifeDay, and the first auxiliary unit's rate as FuZhuUnitQty)
            // feed QuerySyncList and GetWMSGoodsList.
            string sql = @"DECLARE @type INT
                           SELECT @type=SubValue FROM dbo.sysdata WHERE SubName='TRADEVERSION';
                           WITH pdata AS(
                           SELECT p.ptypeid, 0 AS Mult,p.isStop,p.UpFlag,p.pfullname,p.UsefulLifeDay,p.pname,p.pusercode,p.Standard,p.Type,p.Area,p.pcomment,ISNULL(up1.Unit1,'') as BaseUnit,p.Ptypetype,ISNULL(up.preprice4,0) saleprice,ISNULL(up.preprice1,0) preprice1,ISNULL(up.preprice2,0) preprice2,ISNULL(up.preprice3,0) preprice3,ISNULL(up.barcode,'') barcode,ISNULL(p.qqdid,'') qqdid,p.pnamepy,
                           ISNULL((SELECT up2.URate FROM xw_PtypeUnit up2 WHERE up2.ptypeID=p.ptypeid AND up2.ordid = 1),0) AS FuZhuUnitQty,ISNULL(pp.ppfullname,'') ppfullname,ISNULL(pp.ppusercode,'') ppusercode,ISNULL(pp.pptypeid,'') pptypeid
                           FROM ptype p left join dbo.fn_GetUnitPrice('',-1) up ON up.ptypeID=p.ptypeid
                           LEFT JOIN (SELECT PTypeId,Unit1 FROM xw_PtypeUnit WHERE isbase=1) up1 ON up1.ptypeID=p.ptypeid
                           LEFT JOIN pptype pp ON p.pptypeid = pp.pptypeid 
                           {1}
                           WHERE (up.ptypeID IS NULL OR p.ptypeid=up.ptypeID) AND p.psonnum = 0 AND p.deleted = 0 AND (up.ucode IS NULL OR up.ucode = 0) AND p.pusercode <> '' {0}
                           ) 
                           SELECT p.*
                           FROM pdata p ";
            // accountId is formatted into the join's ON clause, so a non-matching account leaves
            // the WG columns NULL instead of removing the product.
            return Db.ExecuteSQL(string.Format(sql, whereStr, isWms ? string.Format("LEFT JOIN Plu_WMSGoods WG ON CAST(P.ptypeid AS VARCHAR) = WG.GOODSERPID AND WG.WMSAccountID={0}", accountId) : string.Empty));

        }

        /// <summary>
        /// 获取商品单位结果集
        /// </summary>
        /// <param name="ptypeid">商品ERPID</param>
        /// <returns></returns>
        public virtual DataTable GetGoodsUnit(string ptypeid)
        {
            // Each unit's barcodes are joined with commas through FOR XML PATH, and STUFF removes
            // the leading comma, so two codes become '111,222'. Only units with URate > 0 are
            // returned. When the product has no unit rows, the ELSE branch runs the same select
            // without the ptypeid filter.
            string sql = @" IF EXISTS (SELECT 1 FROM xw_PtypeUnit pu WHERE pu.ptypeid = @ptypeid) 
	                            SELECT DISTINCT pu.Ordid AS unitErpId,(stuff((select ',' + pb.barcode from xw_PtypeBarCode pb where pb.UnitID = pu.Ordid AND pu.ptypeid = pb.PTypeId for xml path('')),1,1,'')) barcode,pu.Unit1 AS unitName,pu.IsBase,preprice1,preprice2,preprice3,up.preprice4 saleprice,pu.URate AS rate FROM xw_PtypeUnit pu LEFT JOIN  xw_PtypeBarCode pb ON pb.UnitID = pu.Ordid AND pu.ptypeid = pb.PTypeId
	                            LEFT JOIN dbo.fn_GetUnitPrice('',-1) up ON pu.PTypeId = up.ptypeID AND pu.Ordid = up.ucode
	                            WHERE pu.ptypeid = @ptypeid AND pu.URate>0
                            ELSE
                            BEGIN
	                            SELECT DISTINCT pu.Ordid AS unitErpId,(stuff((select ',' + pb.barcode from xw_PtypeBarCode pb where pb.UnitID = pu.Ordid AND pu.ptypeid = pb.PTypeId for xml path('')),1,1,'')) barcode,pu.Unit1 AS unitName,pu.IsBase,preprice1,preprice2,preprice3,up.preprice4 saleprice,pu.URate AS rate FROM xw_PtypeUnit pu LEFT JOIN dbo.fn_GetUnitPrice('',-1) up ON pu.PTypeId = up.ptypeID AND pu.Ordid = up.ucode WHERE pu.URate>0
                            END ";
            Db.AddParameter("@ptypeid", ptypeid);
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// The field is static, so it is shared by all instances, and -99999 marks that the version
        /// has not been read yet.
        /// </summary>
        private static int lorveViaVersion = -99999;
        private int GetHHVersion()
        {
            // If sysdata has no TRADEVERSION row, the sentinel stays in place and the query
            // repeats on the next call.
            if (lorveViaVersion == -99999)
            {
                string sql = " SELECT SubValue FROM dbo.sysdata WHERE SubName='TRADEVERSION' ";
                IHashObject row = Db.SelectFirstRow(sql);
                if (row != null)
                {
                    lorveViaVersion = Convert.ToInt32(row["SubValue"]);
                }
            }
            return lorveViaVersion;
        }

        /// <summary>
        /// 获取物料SKU结果集
        /// </summary>
        /// <param name="queryParams">查询条件</param>
        /// <returns></returns>
        public virtual DataTable QuerySkus(GoodsSyncModel queryParams, bool isWms = false, int accountId = 0)
        {
            string sql = string.Empty;
            // Version 4 yields one SKU row per KWDetail row of a product. Other versions yield one
            // SKU per product, based on its base unit.
            if (GetHHVersion() == 4)
            {
                // ERPID joins ptypeid, '_0_' and the KWtypeid: 00001 with 00003 gives
                // 00001_0_00003. SkuCode and SkuName pair the kwtype code or name with the base
                // unit's. A barcode from xw_PtypeBarCode is preferred over the price function's
                // barcode.
                sql = @"SELECT 
				DISTINCT p.ptypeid+'_0_'+ISNULL(KW.KWtypeid,'')  AS ERPID,
                ISNULL(kw.Kwtypeid,'') Kwtypeid,
				p.ptypeid,
				ISNULL(k.kwusercode,'')+'_'+ISNULL(up.ucode,'')  AS SkuCode,
				ISNULL(k.kwfullname,'')+'_'+ISNULL(up.Unit1,'') AS SkuName,
				CASE WHEN pb.BarCode IS NULL THEN ISNULL(up1.barcode,'') ELSE ISNULL(pb.BarCode,'') END  AS barcode 
				FROM dbo.ptype p 
				LEFT JOIN dbo.KWDetail KW ON p.ptypeid = KW.Ptypeid
				LEFT JOIN dbo.fn_GetUnitPrice('',-1) up1 ON up1.ptypeID=p.ptypeid
				" + (isWms ? string.Format("LEFT JOIN Plu_WMSGoods WG ON CAST(P.ptypeid AS VARCHAR) = WG.GOODSERPID AND WG.WMSAccountID={0} ", accountId) : string.Empty) + @"
				LEFT JOIN (SELECT * FROM kwtype WHERE kwtypeid<>'00000') k ON k.kwtypeid=KW.KWtypeid
				LEFT JOIN 
				(SELECT ptypeid,Ordid AS ucode,Unit1 FROM xw_PtypeUnit xw WHERE xw.isbase=1 )up ON up.ptypeID=p.ptypeid
				LEFT JOIN  xw_PtypeBarCode pb ON (pb.kwtypeid = kw.KWtypeid OR kw.KWtypeid IS NULL) AND pb.PTypeId = p.PTypeId AND up.ucode=pb.UnitID
				WHERE p.Ptypeid IN ({0})";
            }
            else
            {
                // Here ERPID is ptypeid followed by '_0_', e.g. 00001_0_, and Kwtypeid is always
                // empty, which GetWMSGoodsList turns into NoneSku = true.
                sql = @"SELECT 
				DISTINCT p.ptypeid + '_0_' AS ERPID,
                '' AS Kwtypeid,
				p.ptypeid,
				ISNULL(up.ucode,'') AS SkuCode,
				ISNULL(up.Unit1,'') AS SkuName,
				ISNULL(up1.barcode,'') AS barcode 
				FROM dbo.ptype p 
				" + (isWms ? string.Format("LEFT JOIN Plu_WMSGoods WG ON CAST(P.ptypeid AS VARCHAR) = WG.GOODSERPID AND WG.WMSAccountID={0} ", accountId) : string.Empty) + @"
				LEFT JOIN (SELECT ptypeid,Ordid AS ucode,Unit1 FROM xw_PtypeUnit xw WHERE xw.IsBase=1)up ON up.ptypeID=p.ptypeid
				LEFT JOIN dbo.fn_GetUnitPrice('',-1) up1 ON up1.ptypeID=p.ptypeid AND up1.ucode=up.ucode
				WHERE p.Ptypeid IN ({0}) ";
            }
            // The flag filter mirrors DoWhere: in WMS mode a flag of 0 also matches products with
            // no Plu_WMSGoods row.
            if (queryParams.UpFlag > -1)
            {
                if (isWms)
                {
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
                    sql += " AND p.UpFlag=@UpFlag ";
                    Db.AddParameter("@UpFlag", queryParams.UpFlag);
                }

            }

            // PTypeID must be set here even though DoWhere treats it as optional, because Split is
            // called on it directly.
            string[] paramValues = queryParams.PTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            List<string> paramKeyList = new List<string>();
            for (int i = 0; i < paramValues.Length; i++)
            {
                string item = paramValues[i];
                paramKeyList.Add("@PTypeId" + i);
                Db.AddParameter("@PTypeId" + i, item);
            }
            // The generated parameter names replace {0}, e.g. two ids give IN
            // (@PTypeId0,@PTypeId1).
            sql = string.Format(sql, string.Join(",", paramKeyList));

            StringHelper.GetNoParameterSql(sql, Db);
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 获取商品标记状态结果集
        /// </summary>
        /// <param name="erpId">商品ERPID</param>
        /// <returns></returns>
        public virtual DataTable QueryGoodsUpFlag(List<string> erpId)
        {
            // This uses the same leaf-product set as the listing queries but returns only UpFlag
            // and the id, limited to the given ids.
            string sql = @"
                           WITH pdata AS(
                           SELECT p.UpFlag,p.ptypeid AS ErpID
                           FROM ptype p left join dbo.fn_GetUnitPrice('',-1) up ON up.ptypeID=p.ptypeid
                           LEFT JOIN (SELECT PTypeId,Unit1 FROM xw_PtypeUnit WHERE isbase=1) up1 ON up1.ptypeID=p.ptypeid
                           WHERE (up.ptypeID IS NULL OR p.ptypeid=up.ptypeID) AND p.psonnum = 0 AND p.deleted = 0 AND (up.ucode IS NULL OR up.ucode = 0) AND p.pusercode <> '' 
                           ) 
                           SELECT p.*
                           FROM pdata p WHERE p.ErpID IN ({0}) ";
            List<string> paramKeyList = new List<string>();
            // One parameter is added per id, numbered from 0.
            for (int i = 0; i < erpId.Count; i++)
            {
                string item = erpId[i];
                paramKeyList.Add("@PTypeId" + i);
                Db.AddParameter("@PTypeId" + i, item);
            }
            return Db.ExecuteSQL(string.Format(sql, string.Join(",", paramKeyList)));
        }
    }
}
