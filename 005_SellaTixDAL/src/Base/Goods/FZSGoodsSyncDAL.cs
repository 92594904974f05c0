/*
 * Reads goods records and their color, size, barcode and price data for synchronization, and marks
 * synced goods by setting UpFlag on dbo.ptype. Each query builds its SQL text, registers parameter
 * values on the shared Db helper, then runs it, so every parameter must be added before ExecuteSQL
 * or ExecuteNonQuerySQL is called. The detail queries take PTypeID as a comma-separated id list,
 * give each id its own numbered parameter, and use string.Format to drop the placeholder list into
 * an IN clause. IsTypeId picks whether those ids are matched against TypeId or Rec. QueryListData
 * delegates its filtering to DoWhere, which adds parameters as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Carpa.Web.Script;
using SellaTix.Model.Base.Goods;
using SellaTix.Model.Entity.Goods;
using SellaTix.Model.Model;
using SellaTix.Utils;
using SellaTix.Model.Enumeration;
using SellaTix.Interface.Base.Goods;
using StructureMap;

namespace SellaTix.DAL.Base.Goods
{
    /// <summary>
    /// 商品同步数据访问处理类.
    /// </summary>
    [Pluggable("ValviLixS")]
    public class FZSGoodsSyncDAL : FZGoodsSyncDAL, IGoodsSyncDAL
    {
        #region 基本资料

        /// <summary>
        /// 获取数据列表
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public override DataTable QueryListData(GoodsSyncModel queryParams)
        {
            // The derived table pivots PtypePrice into one row per Ptypeid: each MAX(CASE ...)
            // keeps the price of one price type code and 0 otherwise. For example, rows LSSJ1=99
            // and YSSJ1=80 give RetailPrice 99, PreSalePrice1 80 and 0 for the rest. ISNULL turns
            // goods without any price row into 0. isStop reports 1 for Stop values 1 and 2. Only
            // rows with Deleted=0 and SonNum=0 are listed, and {0} receives the AND-prefixed
            // filter text from DoWhere.
            var sql = @"SELECT 0 AS Mult,p.Rec,(CASE p.Stop WHEN 1 THEN 1 WHEN 2 THEN 1 ELSE 0 END) AS isStop,p.UpFlag,p.TypeID,p.Deleted,p.FullName AS pfullname,p.Name AS pname,p.BarCode AS barcode
                           ,p.UserCode AS pusercode,p.Standard,p.Type,ISNULL(pr.RetailPrice,0)saleprice,ISNULL(pr.PreSalePrice1,0)preprice1,
                           ISNULL(pr.PreSalePrice2,0)preprice2,ISNULL(pr.PreSalePrice3,0)preprice3,ISNULL(pr.PreSalePrice4,0)preprice4,ISNULL(pr.PreSalePrice5,0)preprice5 FROM dbo.Ptype p
                           LEFT JOIN (
                           SELECT pr.Ptypeid,MAX(CASE pr.PriceTypeid WHEN 'LSSJ1' THEN pr.Price ELSE 0 END) AS RetailPrice
                           ,MAX(CASE pr.PriceTypeid WHEN 'YSSJ1' THEN pr.Price ELSE 0 END) AS PreSalePrice1
                           ,MAX(CASE pr.PriceTypeid WHEN 'YSSJ2' THEN pr.Price ELSE 0 END) AS PreSalePrice2
                           ,MAX(CASE pr.PriceTypeid WHEN 'YSSJ3' THEN pr.Price ELSE 0 END) AS PreSalePrice3
                           ,MAX(CASE pr.PriceTypeid WHEN 'YSSJ4' THEN pr.Price ELSE 0 END) AS PreSalePrice4
                           ,MAX(CASE pr.PriceTypeid WHEN 'YSSJ5' THEN pr.Price ELSE 0 END) AS PreSalePrice5
                           FROM dbo.PtypePrice pr  GROUP BY pr.Ptypeid
                           ) pr ON pr.Ptypeid=p.TypeID WHERE p.Deleted=0 AND p.SonNum=0 {0}";
            // DoWhere both returns the filter text and adds its parameters to Db, so it has to run
            // before the query executes.
            var strWhere = DoWhere(queryParams, queryParams.IsTypeId);
            return Db.ExecuteSQL(string.Format(sql, strWhere));
        }

        /**
         * 精简商品档案回传参数封装
         */
        protected override string DoWhere(GoodsSyncModel queryParams, bool isTypeId = false)
        {
            // Checked first because every branch below calls Db.AddParameter.
            if (Db == null)
            {
                throw new Exception("查询失败，原因：DbHelper不可用！");
            }
            string strWhere = string.Empty;

            // When the configured product is CloudStore, goods with StockType 3 are left out.
            if (DefaultSetting.Product == ERPProduct.CloudStore)
            {
                strWhere += " AND p.StockType<> 3 ";
            }
            //启用禁用
            if (queryParams.IsStop != -1)
            {
                // An IsStop of -1 applies no filter. A value of 1 matches Stop 1 or 2, the same
                // values isStop reports as stopped, and any other value matches Stop 0 only.
                if (queryParams.IsStop == 1)
                {
                    strWhere += " AND p.Stop IN (1,2) ";
                }
                else
                {
                    strWhere += " AND p.Stop = 0 ";
                }
            }
            //批量查询编码
            if (!string.IsNullOrEmpty(queryParams.GoodsNo))
            {
                // Empty entries are dropped, so "A01,,B02" yields two parameters, @GoodsNo0 and
                // @GoodsNo1, and the fragment "p.UserCode IN (@GoodsNo0,@GoodsNo1)".
                string[] strGoods = queryParams.GoodsNo.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                List<string> lstGoods = new List<string>(); ;
                for (int i = 0; i < strGoods.Length; i++)
                {
                    string goodno = strGoods[i];
                    lstGoods.Add("@GoodsNo" + i.ToString());
                    Db.AddParameter("@GoodsNo" + i.ToString(), goodno);
                }
                strWhere += " AND " + " " + " p.UserCode IN (" + string.Join(",", lstGoods) + ") ";
            }
            //服装
            if (!string.IsNullOrEmpty(queryParams.PTypeID))
            {
                // Uses the same numbered-parameter pattern as GoodsNo with the @PTypeID prefix.
                // The isTypeId argument decides whether the ids are compared with TypeId or with
                // Rec.
                string[] strGoods = queryParams.PTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                List<string> lstGoods = new List<string>(); ;
                for (int i = 0; i < strGoods.Length; i++)
                {
                    string goodno = strGoods[i];
                    lstGoods.Add("@PTypeID" + i.ToString());
                    Db.AddParameter("@PTypeID" + i.ToString(), goodno);
                }
                if (isTypeId)
                {
                    strWhere += " AND " + " " + " p.TypeId IN (" + string.Join(",", lstGoods) + ") ";
                }
                else
                {
                    strWhere += " AND " + " " + " p.Rec IN (" + string.Join(",", lstGoods) + ") ";
                }
            }
            //服装类别
            if (!string.IsNullOrEmpty(queryParams.ParID) && queryParams.ParID != "00000")
            {
                // This is a prefix match on the category path. For example, ParID "00001" becomes
                // the pattern "00001%". The value "00000" is treated as no category filter.
                strWhere += " AND p.TypeID LIKE @ParId " ;
                Db.AddParameter("@ParID", queryParams.ParID + "%");
            }
            // Any UpFlag below 0 skips the sync-state filter.
            if (queryParams.UpFlag>-1)
            {
                strWhere += " AND p.UpFlag=@flag ";
                Db.AddParameter("@flag", queryParams.UpFlag);
            }
            // The filter only applies when FindType is a defined FindColumns value. The SQL column
            // expression comes from that enum field's EnumAssistText, and nothing is added when
            // that text or FindText is empty.
            if (Enum.IsDefined(typeof(FindColumns), queryParams.FindType))
            {
                var findCol = EnumDescription.GetField(queryParams.FindType)?.EnumAssistText;
                if (!string.IsNullOrEmpty(findCol) && !string.IsNullOrEmpty(queryParams.FindText))
                {
                    // For the four listed price find types, the match is exact equality and
                    // FindText must parse as a float. Text that does not parse adds "AND 1=0", so
                    // the list comes back empty instead of failing on conversion. @FindText is
                    // added in both cases.
                    if (new string[]{ "PrePrice4", "PrePrice3", "PrePrice2", "PrePrice1"}.Any(a=> a== queryParams.FindType.ToString()))
                    {
                        //价格须为数字
                        float tmp = 0;
                        if (float.TryParse(queryParams.FindText, out tmp))
                        {
                            // These fragments start with "AND" without a leading space and rely on
                            // the earlier fragments, or the space before {0}, ending in a space.
                            strWhere += "AND (" + findCol + " = @FindText) ";
                        }
                        else
                        {
                            strWhere += "AND 1=0 ";
                        }
                        Db.AddParameter("@FindText", queryParams.FindText);
                    }
                    else
                    {
                        // Barcode searches always use p.BarCode, whatever column EnumAssistText
                        // maps it to.
                        if (queryParams.FindType == FindColumns.Barcode)
                        {
                            strWhere += "AND p.BarCode LIKE @FindText ";
                        }
                        else
                            strWhere += "AND " + findCol + " LIKE @FindText ";
                        // The text is wrapped in % for a contains match. For example, "123"
                        // becomes "%123%".
                        Db.AddParameter("@FindText", "%" + queryParams.FindText + "%");
                    }
                }
            }
            return strWhere;
        }

        /// <summary>
        /// 获取颜色
        /// </summary>
        public override DataTable QueryColor(GoodsSyncModel queryParams)
        {
            // Returns one row per color linked to each requested product, ordered by ptypeid. Rec
            // is read from the joined ptype row, and IsTypeId picks the column the ids are matched
            // against.
            string sql = @"select
            c.rec,
            a.ptypeid,
            a.colorid,
            b.name,
            b.barcode
            from PtypeColor as a 
            left join color as b on a.colorid = b.colorid
            left join ptype as c on a.ptypeid = c.typeid
            where " + (queryParams.IsTypeId ? "c.typeid" : "c.rec")+ @" in({0})
            order by a.ptypeid";

            // PTypeID is split without a null check, so callers must set it.
            string[] goodnos = queryParams.PTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            List<string> typeIds = new List<string>(); ;
            for (int i = 0; i < goodnos.Length; i++)
            {
                string goodno = goodnos[i];
                typeIds.Add("@ptypeid" + i.ToString());
                Db.AddParameter("@ptypeid" + i.ToString(), goodno);
            }
            return Db.ExecuteSQL(string.Format(sql,string.Join(",", typeIds)));
        }

        /// <summary>
        /// 获取单位
        /// </summary>
        public override DataTable QueryUnit(GoodsSyncModel queryParams)
        {
            string sql = "";
            // A BarTypeId of "1" reads full barcodes from ptypebar. Any other value reads
            // MultiBarList rows with that bar type, and only that branch adds @barTypeId.
            if(queryParams.BarTypeId =="1"){
                sql += " select c.rec,a.fullbarcode as code,a.ptypeid,a.colorid,a.sizeid from ptypebar as a";
                sql += " left join ptype as c on a.ptypeid = c.typeid";
                sql += " where " + (queryParams.IsTypeId ? "c.typeid" : "c.rec")+ " in ({0})";
            }
            else
            {
                sql += " select c.rec,a.barcode as code,a.ptypeid,a.colorid,a.sizeid from MultiBarList as a";
                sql += " left join ptype as c on a.ptypeid = c.typeid";
                sql += " where " + (queryParams.IsTypeId ? "c.typeid" : "c.rec")+ " in ({0})";
                sql += " and a.bartypeid = @barTypeId";
                Db.AddParameter("@barTypeId", queryParams.BarTypeId);
            }
            
            // The IN list is built the same way as in the other detail queries, using @ptypeid0,
            // @ptypeid1 and so on.
            string[] goodnos = queryParams.PTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            List<string> typeIds = new List<string>(); ;
            for (int i = 0; i < goodnos.Length; i++)
            {
                string goodno = goodnos[i];
                typeIds.Add("@ptypeid" + i.ToString());
                Db.AddParameter("@ptypeid" + i.ToString(), goodno);
            }
            return Db.ExecuteSQL(string.Format(sql, string.Join(",", typeIds)));
        }

        /// <summary>
        /// 获取尺码
        /// </summary>
        public override DataTable QuerySize(GoodsSyncModel queryParams)
        {
            // Mirrors QueryColor for sizes: one row per size linked to each requested product,
            // ordered by ptypeid.
            string sql = @"SELECT
            c.rec,
            a.ptypeid,
            a.sizeid,
            b.name,
            b.barcode
            from PtypeSize as a 
            left join Size as b on a.sizeid = b.sizeid
            left join ptype as c on a.ptypeid = c.typeid
            where " + (queryParams.IsTypeId ? "c.typeid" : "c.rec") + @" in({0})
            order by a.ptypeid";
            string[] goodnos = queryParams.PTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            List<string> typeIds = new List<string>(); ;
            for (int i = 0; i < goodnos.Length; i++)
            {
                string goodno = goodnos[i];
                typeIds.Add("@ptypeid" + i.ToString());
                Db.AddParameter("@ptypeid" + i.ToString(), goodno);
            }
            return Db.ExecuteSQL(string.Format(sql, string.Join(",", typeIds)));
        }

        /// <summary>
        /// 获取服装明细
        /// </summary>
        public override DataTable QuerySkus(GoodsSyncModel queryParams)
        {
            // UNION ALL stacks size rows and color rows into one result. The column names come
            // from the first SELECT, so color ids appear under sizeid, and the ORDER BY sorts the
            // combined rows.
            string sql = @"select
            c.rec,
            a.ptypeid,
            a.sizeid,
            b.name,
            b.barcode
            from PtypeSize as a 
            left join Size as b on a.sizeid = b.sizeid
            left join ptype as c on a.ptypeid = c.typeid
            where  " + (queryParams.IsTypeId ? "c.typeid" : "c.rec") + @" in({0})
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
            where  " + (queryParams.IsTypeId ? "c.typeid" : "c.rec") + @" in({0})
            order by a.ptypeid";

            // The sync state filter goes into both WHERE clauses, before the ORDER BY, while the
            // parameter @flag is added after the branch.
            if (queryParams.UpFlag > -1)
            {
                // Replace matches the exact text " in({0})", so both WHERE clauses must keep that
                // spelling for the flag filter to land in each.
                sql = sql.Replace(" in({0})", " in({0}) AND c.UpFlag=@flag ");
            }
            Db.AddParameter("@flag", queryParams.UpFlag);

            // The placeholder list is inserted into both IN clauses, because string.Format
            // replaces every {0} with the same parameters.
            string[] goodnos = queryParams.PTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            List<string> typeIds = new List<string>(); ;
            for (int i = 0; i < goodnos.Length; i++)
            {
                string goodno = goodnos[i];
                typeIds.Add("@ptypeid" + i.ToString());
                Db.AddParameter("@ptypeid" + i.ToString(), goodno);
            }
            return Db.ExecuteSQL(string.Format(sql, string.Join(",", typeIds)));
        }

        /// <summary>
        /// 获取商品信息（商品信息相关的表查询）
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public override DataTable QueryGoods(GoodsSyncModel queryParams)
        {
            // Selects full goods rows with the same price pivot as QueryListData, under the
            // aliases price1 to price5. isservice, weight and volume are returned as constant 0.
            // There is no Deleted filter here, and deleted is returned as a column instead.
            string sql = @" SELECT p.Stop,p.BarCode,p.Comment,p.Rec,p.Unit1,p.Unit2,p.UnitRate1,p.UnitRate2,p.RetailPrice,0 AS isservice,0 AS weight,0 AS volume,p.Deleted AS deleted
                            ,p.FullName AS goodsname,p.Name AS pname,p.UserCode AS goodscode,p.Unit2,
                            p.Standard,p.Type,ISNULL(pr.RetailPrice,0)saleprice,ISNULL(pr.price1,0)preprice1,
                            ISNULL(pr.price2,0)preprice2,ISNULL(pr.price3,0)preprice3,ISNULL(pr.price4,0)preprice4,ISNULL(pr.price5,0)preprice5 FROM dbo.Ptype p
                            LEFT JOIN (
                            SELECT pr.Ptypeid,MAX(CASE pr.PriceTypeid WHEN 'LSSJ1' THEN pr.Price ELSE 0 END) AS RetailPrice
                            ,MAX(CASE pr.PriceTypeid WHEN 'YSSJ1' THEN pr.Price ELSE 0 END) AS price1
                            ,MAX(CASE pr.PriceTypeid WHEN 'YSSJ2' THEN pr.Price ELSE 0 END) AS price2
                            ,MAX(CASE pr.PriceTypeid WHEN 'YSSJ3' THEN pr.Price ELSE 0 END) AS price3
                            ,MAX(CASE pr.PriceTypeid WHEN 'YSSJ4' THEN pr.Price ELSE 0 END) AS price4
                            ,MAX(CASE pr.PriceTypeid WHEN 'YSSJ5' THEN pr.Price ELSE 0 END) AS price5
                            FROM dbo.PtypePrice pr  GROUP BY pr.Ptypeid
                            ) pr ON pr.Ptypeid=p.TypeID WHERE " + (queryParams.IsTypeId ? "p.TypeId" : "p.Rec") + @" IN ({0}) ";
            // The flag condition is appended after the IN clause, and @flag is only added when the
            // filter is used.
            if (queryParams.UpFlag > -1)
            {
                sql += " AND p.UpFlag=@flag ";
                Db.AddParameter("@flag", queryParams.UpFlag);
            }
            string[] goodnos = queryParams.PTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            List<string> typeIds = new List<string>(); ;
            for (int i = 0; i < goodnos.Length; i++)
            {
                string goodno = goodnos[i];
                typeIds.Add("@ptypeid" + i.ToString());
                Db.AddParameter("@ptypeid" + i.ToString(), goodno);
            }
            return Db.ExecuteSQL(string.Format(sql, string.Join(",", typeIds)));
        }
        #endregion

        /// <summary>
        /// 更新同步状态
        /// </summary>
        public override void UpdateData(List<GoodsInfo> list, int tag)
        {
            // An empty list returns without touching the database, since it would otherwise
            // produce an empty IN clause.
            if (list.Count == 0)
            {
                return;
            }
            // tag is formatted into the SQL text directly as the new UpFlag value, while the Rec
            // list in {0} is parameterized.
            var template = " UPDATE dbo.ptype SET UpFlag = {1} WHERE {0} ;";
            var where = string.Empty;
            {
                var tempStrWhere = new StringBuilder();
                var count = 0;
                foreach (var model in list)
                {
                    // Numbering starts at 1. For example, two items give @Rec1 and @Rec2, and
                    // TrimEnd removes the trailing comma to form "Rec IN (@Rec1,@Rec2)".
                    count++;
                    Db.AddParameter(string.Format("@Rec{0}", count), model.ERPID);
                    tempStrWhere.AppendFormat("@Rec{0},", count);
                }
                where += string.Format(" Rec IN ({0}) ", tempStrWhere.ToString().TrimEnd(','));
            }
            Db.ExecuteNonQuerySQL(string.Format(template, where, tag));
        }

        /// <summary>
        /// 获取商品大类
        /// </summary>
        /// <param name="pageParams"></param>
        /// <returns></returns>
        public override DataTable QueryGoodsCategoryList(IHashObject pageParams)
        {
            // Category listing adds nothing here and returns the base class result unchanged.
            return base.QueryGoodsCategoryList(pageParams);
        }
    }
}
