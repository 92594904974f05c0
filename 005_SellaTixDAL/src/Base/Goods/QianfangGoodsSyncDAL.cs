/*
 * Reads goods categories, goods and their price units from the ptype and PtypePrice tables, and
 * marks goods as uploaded. It is registered under the "QianFang" plug-in key. The list queries are
 * built in two halves: GetSql or GetWmsSql gives a statement with a {0} slot, and DoWhere fills
 * that slot with "AND ..." conditions. DoWhere also registers each value on the shared Db
 * parameter list, so it must run before the statement executes. In WMS mode, the WG alias used by
 * the upload-flag filters exists only because the WMS SQL joins Plu_WMSGoods, so the isWms flag
 * has to be the same for both halves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using SellaTix.Model.Base.Goods;
using SellaTix.Model.Entity.Goods;
using SellaTix.Utils;
using StructureMap;
using Carpa.Web.Script;
using SellaTix;
using SellaTix.Model.Enumeration;
using System.Linq;
using SellaTix.Model.Model;

namespace SellaTix.DAL.Base.Goods
{
    /// <summary>
    /// 前方老库商品同步业务处理类
    /// </summary>
    [PluggableAttribute("QianFang")]
    public class QianfangGoodsSyncDAL : GoodsSyncDAL, Interface.Base.Goods.IGoodsSyncDAL
    {
        /// <summary>
        /// 获取商品分类列表
        /// </summary>
        /// <param name="pageParams"></param>
        /// <returns></returns>
        public override DataTable QueryGoodsCategoryList(IHashObject pageParams)
        {
            // Only rows that have children (sonnum or soncount above 0) and are not deleted count
            // as categories. A blank FullName is shown as a fixed label.
            string sql = @"SELECT typeId AS ptypeid,ParID,(CASE WHEN FullName='' THEN '全部商品' ELSE FullName END) AS pfullname FROM ptype WHERE (sonnum >0 OR soncount>0) AND deleted=0 {0} ";
            string where = string.Empty;
            // A ParID that is empty or "00000" gives no parent filter. Any other value is a prefix
            // match, for example "00012" binds "00012%" and matches every typeId that starts with
            // it.
            if (!string.IsNullOrEmpty(pageParams.GetValue("ParID", string.Empty))&& pageParams.GetValue("ParID", string.Empty) != "00000")
            {
                where += " AND typeId LIKE @ParId ";
                Db.AddParameter("@ParID", pageParams.GetValue("ParID", string.Empty) + "%");
            }

            if (!string.IsNullOrEmpty(pageParams.GetValue("SearchStr", string.Empty)))
            {
                where += " AND FullName LIKE @SearchStr ";
                Db.AddParameter("@SearchStr", "%" + pageParams.GetValue("SearchStr", string.Empty) + "%");
            }

            // The collected conditions go into the {0} slot. With no filters this becomes an empty
            // string and the fixed conditions stand alone.
            return Db.ExecuteSQL(string.Format(sql, where));
        }

        /// <summary>
        /// 查询所有的查询记录、等操作完成后再进行服务器判断。
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public override DataTable QueryListDataAgain(GoodsSyncModel queryParams, bool isWms = false, int accountId = 0)
        {
            // @Oper is registered before the shared list query runs so it is sent along with that
            // statement.
            Db.AddParameter("@Oper", queryParams.UserID);
            return QueryListData(queryParams, queryParams.UserID, isWms, accountId);
        }


        /// <summary>
        /// 查找商品列表
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public DataTable QueryListData(GoodsSyncModel queryParams, string userId, bool isWms = false, int accountId = 0)
        {
            string sql = string.Empty;
            // The SQL text and DoWhere must both be called with the same isWms value, because the
            // WMS upload-flag conditions refer to the WG join that only GetWmsSql provides.
            if (isWms)
            {
                sql = GetWmsSql(userId, accountId);
            }
            else
            {
                sql = GetSql(userId);
            }

            string where = DoWhere(queryParams, isWms);

            return Db.ExecuteSQL(string.Format(sql, where));
        }

        /// <summary>
        /// 查找商品规格
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public override DataTable QuerySkus(GoodsSyncModel queryParams, bool isWms = false, int accountId = 0)
        {
            // Prices come from a subquery that keeps only Unit=1 rows and takes the MAX of each
            // price column per goods record. This gives at most one price row per good, and ISNULL
            // turns a missing price into 0. The Plu_WMSGoods join, and so the WG alias, is added
            // only in WMS mode, with the account id written into the join condition.
            string sqlText = @" SELECT DISTINCT p.Rec AS ERPID,p.typeId AS ptypeid,(CASE StopSale WHEN 1 THEN 1 ELSE 0 END) AS isStop,dbo.GetBitValue(p.Flags,25) AS isService,Comment,p.Unit1,p.Unit2,p.UnitRate1,p.unit3,p.UnitRate2,StopSale,p.Rec,p.UpFlag,p.TypeID,p.Deleted,p.FullName AS pfullname,p.Name AS pname,p.BarCode AS barcode
                           ,p.UserCode AS pusercode,p.Standard,p.Type,ISNULL(pr.RetailPrice,0)saleprice,ISNULL(pr.PreSalePrice1,0)preprice1,p.UserCode AS SkuCode,p.FullName AS SkuName,
                           ISNULL(pr.PreSalePrice2,0)preprice2,ISNULL(pr.PreSalePrice3,0)preprice3,ISNULL(pr.PreSalePrice4,0)preprice4,ISNULL(pr.PreSalePrice5,0)preprice5 ,'' AS Kwtypeid FROM dbo.ptype p 
             LEFT JOIN 
            (
                           SELECT pr.PRec,MAX(pr.RetailPrice) AS RetailPrice
                           ,MAX(pr.PrePrice1) AS PreSalePrice1
                           ,MAX(pr.PrePrice2) AS PreSalePrice2
                           ,MAX(pr.PrePrice3) AS PreSalePrice3
                           ,MAX(pr.PrePrice4) AS PreSalePrice4
                           ,MAX(pr.PrePrice5) AS PreSalePrice5
                           FROM dbo.PtypePrice pr  WHERE pr.PRec<>0 AND pr.Unit=1 GROUP BY pr.PRec
             ) pr ON pr.PRec=p.Rec
            "+(isWms?string.Format("LEFT JOIN Plu_WMSGoods WG ON CAST(p.typeId AS VARCHAR) = WG.GOODSERPID AND WG.WMSAccountID ={0} ",accountId):string.Empty) + @"
            WHERE p.Rec IN ({0}) ";


            Db.AddParameter("@ptypeid", queryParams.PTypeID);
            // A negative UpFlag skips this filter. In WMS mode a flag of 0 also matches goods with
            // no WMS record, because the left join leaves WG.UPFLAG null for them.
            if (queryParams.UpFlag > -1)
            {
                if (isWms)
                {
                    if (queryParams.UpFlag == 0)
                    {
                        sqlText += " AND (WG.UPFLAG=@flag OR WG.UPFLAG IS NULL) ";
                    }
                    else
                    {
                        sqlText += " AND WG.UPFLAG=@flag ";
                    }
                    Db.AddParameter("@flag", queryParams.UpFlag);
                }
                else
                {
                    sqlText += " AND p.UpFlag=@UpFlag ";
                    Db.AddParameter("@UpFlag", queryParams.UpFlag);
                }
            }

            // Empty pieces are dropped before numbering, so "3,,5" binds @PTypeId0=3 and
            // @PTypeId1=5 for the IN list.
            string[] ptypes = queryParams.PTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            var ptypeIds = new List<string>();
            for (int i = 0; i < ptypes.Length; i++)
            {
                var ptype = ptypes[i];
                ptypeIds.Add("@PTypeId" + i);
                Db.AddParameter("@PTypeId" + i, ptype);
            }
            // The {0} left in the SQL text is replaced only now, after the optional upload-flag
            // fragment was appended, so the fragment and the IN list end up in one statement.
            sqlText = string.Format(sqlText, string.Join(",", ptypeIds));

            return Db.ExecuteSQL(sqlText);
        }

        /// <summary>
        /// Every condition returned begins with "AND", ready for the {0} slot after each base
        /// query's own WHERE. Each value is bound on Db as it is added.
        /// </summary>
        protected override string DoWhere(GoodsSyncModel queryParams, bool isWms = false)
        {
            string where = string.Empty;
            if (queryParams.IsEShopGoods == 1)
            {
                where += " AND dbo.GetBitValue(p.Flags,25) =1 ";
            }
            if (!string.IsNullOrEmpty(queryParams.GoodsNo))
            {
                // GoodsNo is a comma-separated list of user codes. Each non-empty code gets its
                // own numbered placeholder in an IN list.
                string[] all = queryParams.GoodsNo.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                var idSplits = new List<string>();
                for (int i = 0; i < all.Length; i++)
                {
                    var id = all[i];
                    idSplits.Add("@GoodsNo" + i);
                    Db.AddParameter("@GoodsNo" + i, id);
                }

                where += " AND  p.UserCode IN (" + string.Join(",", idSplits) + ") ";
            }

            if (!string.IsNullOrEmpty(queryParams.PTypeID))
            {
                string[] all = queryParams.PTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                var idSplits = new List<string>();
                for (int i = 0; i < all.Length; i++)
                {
                    var id = all[i];
                    idSplits.Add("@PTypeID" + i);
                    Db.AddParameter("@PTypeID" + i, id);
                }

                where += " AND  p.Rec IN (" + string.Join(",", idSplits) + ") ";
            }

            // The same prefix rule as in the category list applies: "00000" or empty means no
            // parent filter.
            if (!string.IsNullOrEmpty(queryParams.ParID) && queryParams.ParID != "00000")
            {
                where += " AND p.typeId like @ParId ";
                Db.AddParameter("@ParID", queryParams.ParID + "%");
            }

            if (queryParams.UpFlag > -1)
            {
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
                    where += " AND p.UpFlag=@UpFlag ";
                    Db.AddParameter("@UpFlag", queryParams.UpFlag);
                }
            }

            // The enum's assist text supplies the column name written into the LIKE condition.
            // Values not defined in FindColumns, or those with no column text, add no search
            // condition.
            if (Enum.IsDefined(typeof(FindColumns), queryParams.FindType))
            {
                var info = EnumDescription.GetField(queryParams.FindType);
                var dbCol = info?.EnumAssistText;
                if (!string.IsNullOrEmpty(dbCol) && !string.IsNullOrEmpty(queryParams.FindText))
                {
                    // For the four listed price columns the text must parse as a float. Otherwise
                    // "1=0" is added, so a search like "abc" on a price returns no rows instead of
                    // comparing text with numbers.
                    if (new string[] { "PrePrice4", "PrePrice3", "PrePrice2", "PrePrice1" }.Any(a => a == queryParams.FindType.ToString()))
                    {
                        float saleTemp = 0;
                        if (float.TryParse(queryParams.FindText, out saleTemp))
                        {
                            where += "AND (" + dbCol + " LIKE @FindText) ";
                        }
                        else
                        {
                            where += "AND 1=0 ";
                        }
                    }
                    else if (queryParams.FindType == FindColumns.Barcode)
                    {
                        where += "AND (p.BarCode LIKE @FindText) ";
                    }
                    else
                    {
                        where += "AND (" + dbCol + " LIKE @FindText) ";
                    }

                    // The search value is bound once as a %text% substring pattern, whichever
                    // branch above chose the condition.
                    Db.AddParameter("@FindText", "%" + queryParams.FindText + "%");
                }

            }

            return where;
        }

        /// <summary>
        /// 获取同步到wms系统的商品列表sql
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="accountId"></param>
        /// <returns></returns>
        protected override string GetWmsSql(string userId, int accountId)
        {
            // Only leaf (SonNum = 0), non-deleted goods are listed. The price subquery is the same
            // as in the SKU query, and cstype supplies the area name and code. The account filter
            // on the WMS join is added only when accountId is not 0; with 0, goods match WMS rows
            // from any account.
            return @"SELECT 0 AS Mult,(CASE StopSale WHEN 1 THEN 1 ELSE 0 END) AS isStop,dbo.GetBitValue(p.Flags,25) AS isService,p.Comment,p.Unit1,p.Unit2,p.UnitRate1,p.unit3,p.UnitRate2,StopSale,p.Rec,p.UpFlag,p.TypeID,p.Deleted,p.FullName AS pfullname,p.Name AS pname,p.TypeID AS ptypeid,p.BarCode AS BarCode,dbo.GetBitValue(p.Flags,25) AS Ptypetype, p.Comment AS pcomment,p.Unit1 AS BaseUnit,p.Name AS pnamepy,p.ProArea AS Area,ISNULL(cs.FullName,'') AS ppfullname,ISNULL(cs.UserCode,'') AS ppusercode, ISNULL(cs.Rec,'') AS pptypeid,0 AS FuZhuUnitQty ,p.UserCode AS pusercode,p.Standard,p.Type,ISNULL(pr.RetailPrice,0)saleprice,ISNULL(pr.PreSalePrice1,0)preprice1, ISNULL(pr.PreSalePrice2,0)preprice2,ISNULL(pr.PreSalePrice3,0)preprice3,ISNULL(pr.PreSalePrice4,0)preprice4,ISNULL(pr.PreSalePrice5,0)preprice5 FROM Ptype p
            LEFT JOIN 
            (
                           SELECT pr.PRec,MAX(pr.RetailPrice) AS RetailPrice
                           ,MAX(pr.PrePrice1) AS PreSalePrice1
                           ,MAX(pr.PrePrice2) AS PreSalePrice2
                           ,MAX(pr.PrePrice3) AS PreSalePrice3
                           ,MAX(pr.PrePrice4) AS PreSalePrice4
                           ,MAX(pr.PrePrice5) AS PreSalePrice5
                           FROM dbo.PtypePrice pr  WHERE pr.PRec<>0 AND pr.Unit=1 GROUP BY pr.PRec
             ) pr ON pr.PRec=p.Rec
            LEFT JOIN cstype cs ON p.Area=cs.Rec
            LEFT JOIN Plu_WMSGoods WG ON WG.GoodsERPID=CAST(p.TypeID AS VARCHAR) " + (accountId != 0 ? $" AND WG.WMSAccountID={accountId}" : String.Empty) + @"
            WHERE p.SonNum = 0 and p.Deleted = 0 {0} ";
        }
        /// <summary>
        /// 获取所以该电脑可操作门店商品sql
        /// </summary>
        /// <returns></returns>
        protected override string GetSql(string userId)
        {
            // This non-WMS statement has no Plu_WMSGoods join. It must only be paired with DoWhere
            // built with isWms false, which uses p.UpFlag instead of WG.
            return @"SELECT 0 AS Mult,dbo.GetBitValue(p.Flags,25) AS isService,Comment,p.Unit1,p.Unit2,p.UnitRate1,p.unit3,p.UnitRate2,StopSale,p.Rec,p.UpFlag,p.TypeID,p.Deleted,p.FullName AS pfullname,p.Name AS pname,p.BarCode AS barcode
                           ,p.UserCode AS pusercode,p.Standard,p.Type,ISNULL(pr.RetailPrice,0)saleprice,ISNULL(pr.PreSalePrice1,0)preprice1,
                           ISNULL(pr.PreSalePrice2,0)preprice2,ISNULL(pr.PreSalePrice3,0)preprice3,ISNULL(pr.PreSalePrice4,0)preprice4,ISNULL(pr.PreSalePrice5,0)preprice5 FROM dbo.Ptype p
                           LEFT JOIN (
                           SELECT pr.PRec,MAX(pr.RetailPrice) AS RetailPrice
                           ,MAX(pr.PrePrice1) AS PreSalePrice1
                           ,MAX(pr.PrePrice2) AS PreSalePrice2
                           ,MAX(pr.PrePrice3) AS PreSalePrice3
                           ,MAX(pr.PrePrice4) AS PreSalePrice4
                           ,MAX(pr.PrePrice5) AS PreSalePrice5
                           FROM dbo.PtypePrice pr  WHERE pr.PRec<>0 AND pr.Unit=1 GROUP BY pr.PRec
                           ) pr ON pr.PRec=p.Rec WHERE p.Deleted=0 AND p.SonNum=0 {0} ";
        }

        /// <summary>
        /// 获取同步到服务端实体集合
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public override List<GoodsInfo> QuerySyncList(GoodsSyncModel queryParams)
        {
            List<GoodsInfo> list = new List<GoodsInfo>();
            DataTable dt = new DataTable();
            // Each returned row becomes one GoodsInfo with a single SKU, keyed by the goods Rec.
            dt = QueryListData(queryParams);

            foreach (DataRow row in dt.Rows)
            {
                GoodsInfo info = new GoodsInfo()
                {
                    CategoryName = string.Empty,
                    ERPID = row["Rec"].ToString(),
                    GoodsCode = row["pusercode"].ToString(),
                    GoodsName = row["pfullname"].ToString(),
                    IsService = row["isService"].ToString() == "1" ? 1 : 0,
                    IsValid = row["StopSale"].ToString() == "1" ? "N" : "Y",
                    Remark = row["Comment"].ToString(),
                    Spec = row["Standard"].ToString(),
                    Model = row["Type"].ToString(),
                    StockUnit = row["Unit1"].ToString()
                };
                // When pre-sale upload is on, the SKU also carries the first three pre-sale prices
                // as Price2 to Price4. Otherwise only the retail price is sent. The prices are
                // parsed from strings, and the ISNULL defaults in the query mean a missing price
                // arrives as 0.
                if (queryParams.IsUploadPreSale)
                {
                    SkuInfo sku = new SkuInfo()
                    {
                        ERPID = row["Rec"].ToString(),
                        Price1 = Convert.ToSingle(row["saleprice"].ToString()),
                        Price2 = Convert.ToSingle(row["preprice1"].ToString()),
                        Price3 = Convert.ToSingle(row["preprice2"].ToString()),
                        Price4 = Convert.ToSingle(row["preprice3"].ToString()),
                        SkuCode = "0",
                        SkuName = row["Unit1"].ToString(),
                        BarCode = (row["barcode"] == null ? string.Empty : row["barcode"].ToString())
                    };
                    info.Skus.Add(sku);
                }
                else
                {
                    SkuInfo sku = new SkuInfo()
                    {
                        ERPID = row["Rec"].ToString(),
                        Price1 = Convert.ToSingle(row["saleprice"].ToString()),
                        SkuCode = "0",
                        SkuName = row["Unit1"].ToString(),
                        BarCode = (row["barcode"] == null ? string.Empty : row["barcode"].ToString())
                    };
                    info.Skus.Add(sku);
                }

                // Up to three units are added in order, each only if its name is non-empty. Unit1
                // is the base with rate 1. Unit2 takes UnitRate1 and unit3 takes UnitRate2, with
                // ERPIDs "0", "1" and "2" giving their positions. For example, Unit1 "pcs" and
                // Unit2 "box" with UnitRate1 12 give two entries with rates 1 and 12.
                info.SecondaryUnit = new List<SecondaryUnit>();
                if (!string.IsNullOrEmpty(row["Unit1"].ToString()))
                {
                    SecondaryUnit u1 = new SecondaryUnit();
                    u1.UnitName = row["Unit1"].ToString();
                    u1.BarCode = string.Empty;
                    u1.IsBase = "Y";
                    u1.Rate = 1;
                    u1.ERPID = "0";
                    u1.Price1 = 0;
                    u1.Price2 = 0;
                    u1.Price3 = 0;
                    u1.Price4 = 0;
                    u1.Price5 = 0;
                    info.SecondaryUnit.Add(u1);
                }
                if (!string.IsNullOrEmpty(row["Unit2"].ToString()))
                {
                    SecondaryUnit u2 = new SecondaryUnit();
                    u2.UnitName = row["Unit2"].ToString();
                    u2.BarCode = string.Empty;
                    u2.IsBase = "N";
                    u2.Rate = ConvertExtension.ToFloat(row["UnitRate1"]);
                    u2.ERPID = "1";
                    u2.Price1 = 0;
                    u2.Price2 = 0;
                    u2.Price3 = 0;
                    u2.Price4 = 0;
                    u2.Price5 = 0;
                    info.SecondaryUnit.Add(u2);
                }
                if (!string.IsNullOrEmpty(row["unit3"].ToString()))
                {
                    SecondaryUnit u3 = new SecondaryUnit();
                    u3.UnitName = row["unit3"].ToString();
                    u3.BarCode = string.Empty;
                    u3.IsBase = "N";
                    u3.Rate = ConvertExtension.ToFloat(row["unitrate2"]);
                    u3.ERPID = "2";
                    u3.Price1 = 0;
                    u3.Price2 = 0;
                    u3.Price3 = 0;
                    u3.Price4 = 0;
                    u3.Price5 = 0;
                    info.SecondaryUnit.Add(u3);
                }

                list.Add(info);
            }
            return list;
        }

        /// <summary>
        /// 更新标志位
        /// </summary>
        /// <param name="list"></param>
        /// <param name="tag"></param>
        public override void UpdateData(List<GoodsInfo> list, int tag)
        {
            // An empty list returns before any parameter is registered or any SQL is sent.
            if (list.Count == 0)
            {
                return;
            }

            // The first statement sets the flag on the listed goods. The second resets UpFlag to 0
            // on every parent row (SonNum > 0) that has no direct child with UpFlag 1, so a
            // category's flag follows its children.
            string sqlText = @" UPDATE dbo.ptype SET UpFlag = {1} WHERE {0} ;
            UPDATE p1 SET UpFlag=0 FROM ptype p1 WHERE NOT EXISTS (SELECT 1 FROM dbo.ptype p2 WHERE p2.ParId=p1.typeid AND p2.UpFlag=1) AND p1.SonNum >0 ; ";

            string whereText = string.Empty;
            StringBuilder builder = new StringBuilder();
            int i = 0;

            // Placeholder numbering starts at 1 here, so two goods bind @PTypeID1 and @PTypeID2,
            // and the trailing comma is trimmed from the list afterwards.
            foreach (var item in list)
            {
                i = i + 1;
                Db.AddParameter(string.Format("@PTypeID{0}", i), item.ERPID);
                builder.AppendFormat("@PTypeID{0},", i);
            }
            whereText += string.Format(" Rec IN ({0}) ", builder.ToString().TrimEnd(new char[] { ',' }));
            // The integer tag is written into the SQL text as {1}, while the goods ids go in only
            // as bound parameters.
            Db.ExecuteNonQuerySQL(string.Format(sqlText, whereText, tag));
        }
    }
}
