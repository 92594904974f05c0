/*
 * Moves platform goods through the erp_ptype staging table into the local ERP product tables.
 * AddAliItem stores downloaded goods in erp_ptype with their SKUs and units as JSON text, and
 * AllExistItems and QueryListData read that table. ReplaceToGoods takes a comma-separated id list
 * and reads the matching staged rows. It splits them into batches of 99 and runs one SQL script
 * per batch in its own transaction. The script creates or updates ptype rows under a parent,
 * rewrites their barcodes, prices and units, and removes the staged rows. All SQL runs through the
 * shared Db helper, with parameters registered by AddParameter before the execute call.
 */
using SellaTix.Model.Base.Goods;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Response.Goods;
using SellaTix.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SellaTix.DAL.Base.Goods
{
    public class GoodsDownloadDAL : DALParent
    {
        public GoodsDownloadDAL() { }

        public GoodsDownloadDAL(string connectionString) : base(connectionString)
        {
            Db = new Carpa.Web.Script.DbHelper(connectionString);
        }

        public GoodsDownloadDAL(Carpa.Web.Script.DbHelper dbHelper) : base(dbHelper) { }

        /// <summary>
        /// 验证是否已存在平台的商品
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool AllExistItems(List<GoodsInfo> list)
        {
            List<long> aliItems = new List<long>();
            int i = 0;
            foreach (GoodsInfo info in list)
            {
                aliItems.Add(info.GoodsID);
                Db.AddParameter("@GoodsID" + i, info.GoodsID);
                i++;
            }
            // Returns true only when erp_ptype holds as many rows with these ids as the list has
            // entries. For example, three goods with three matching rows give 1 and so true, while
            // two matching rows give 0 and so false.
            int exist = Convert.ToInt32(Db.ExecuteIntSQL(string.Format("SELECT CASE WHEN COUNT(1)={0} THEN 1 ELSE 0 END FROM erp_ptype WHERE PtypeID IN ({1})", aliItems.Count, string.Join(",", aliItems))));
            return exist > 0;
        }

        /// <summary>
        /// 新增平台商品
        /// </summary>
        /// <param name="list"></param>
        public void AddAliItem(List<GoodsInfo> list)
        {
            // Converts each GoodsInfo into an erp_ptype row model, then deletes staged rows with
            // the same ids before inserting, so downloading a product again replaces its staged
            // row rather than adding a second one.
            List<AliGoodsModel> aliGoods = new List<AliGoodsModel>();
            List<string> goodsids = new List<string>();
            foreach (GoodsInfo goods in list)
            {
                string goodsname = goods.GoodsName ?? string.Empty;
                // Text fields are capped at fixed widths: name 100, remark 250, code 50, using
                // StringHelper.SubString.
                goodsname = (ConvertUtils.GetStringLength(goodsname) > 100) ? StringHelper.SubString(goodsname, 100) : goodsname;
                // Empty SKU or unit lists are stored as an empty string instead of JSON;
                // ReplaceToGoods checks the parsed lists for null before using them.
                aliGoods.Add(new AliGoodsModel
                {
                    Barcode = string.Empty,
                    PComment = StringHelper.SubString((goods.Remark) ?? string.Empty, 250),
                    PFullname = StringHelper.SubString(goodsname, 100),
                    PTypeID = goods.GoodsID.ToString() ?? string.Empty,
                    PUserCode = StringHelper.SubString((goods.GoodsCode) ?? string.Empty, 50),
                    Standard = string.Empty,
                    Skus = goods?.skus.Count == 0 ? string.Empty : JsonConvert.SerializeObject(goods.skus),
                    Unit1 = goods.Unit ?? string.Empty,
                    Units = goods?.units.Count == 0 ? string.Empty : JsonConvert.SerializeObject(goods.units)
                });
                // Ids are kept as strings only to build the IN list of the DELETE below.
                goodsids.Add(goods.GoodsID.ToString());
            }
            string[] except = { "OnlyUID" };
            //新增前先删除，因为ptypeid字段在数据库不是主键
            Db.ExecuteNonQuerySQL(string.Format(@"DELETE FROM erp_ptype WHERE PtypeID IN ({0});", string.Join(",", goodsids)));
            // Each model becomes one erp_ptype row; the OnlyUID column is left out of the insert.
            DBUtils.InsertList(this, "erp_ptype", aliGoods, except);
        }

        /// <summary>
        /// 获取平台商品
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public DataTable QueryListData(GoodsDownloadModel queryParams)
        {
            // With no FindText, or a FindType the switch does not handle, no filter is added and
            // every staged row is returned.
            string filter = string.Empty;
            if (!string.IsNullOrEmpty(queryParams.FindText))
            {
                switch (queryParams.FindType)
                {
                    case GoodsDownloadFindType.PFullName:
                        filter += " AND pfullname LIKE @PFullName ";
                        // The search text is bound as a parameter and wrapped in % on both sides,
                        // so it matches anywhere in the column.
                        Db.AddParameter("@PFullName", "%" + queryParams.FindText + "%");
                        break;
                    case GoodsDownloadFindType.PUserCode:
                        filter += " AND pusercode LIKE @PUserCode ";
                        Db.AddParameter("@PUserCode", "%" + queryParams.FindText + "%");
                        break;
                    case GoodsDownloadFindType.Standard:
                        filter += " AND Standard LIKE @Standard ";
                        Db.AddParameter("@Standard", "%" + queryParams.FindText + "%");
                        break;
                }
            }
            // WHERE 1=1 lets each filter begin with AND; Mult is a constant 0 column placed before
            // the table's own columns.
            string sql = @"SELECT 0 AS Mult,* FROM erp_ptype WHERE 1=1 " + filter + ";";
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 将平台商品映射到本地erp
        /// </summary>
        /// <param name="ptypeid"></param>
        /// <param name="errors"></param>
        /// <param name="parId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public virtual string ReplaceToGoods(string ptypeid, List<GoodsInfoResponse> errors, string parId, string userId)
        {
            // GetParams registers one parameter per input id plus @parId and returns the
            // placeholder names, which are joined into the IN list.
            var pars = GetParams(ptypeid, parId);
            var datas = ConvertUtils.DataTableToList<AliGoodsModel>(Db.ExecuteSQL(string.Format(@"SELECT * FROM erp_ptype WHERE ptypeid IN ({0})", string.Join(",", pars))));
            var ids = string.Empty;
            // If none of the ids are staged there is nothing to map, and an empty string is
            // returned.
            if (datas.Count == 0)
            {
                return string.Empty;
            }
            // batchCount is rows divided by 99, rounded up. For example, 250 rows give 250/99 = 2,
            // plus 1 for the remainder of 52, so the batches hold 99, 99 and 52 rows.
            for (int i = 1, batchCount = datas.Count % 99 == 0 ? datas.Count / 99 : datas.Count / 99 + 1; i <= batchCount && batchCount > 0; i++)
            {
                var skuIndex = new List<string>();
                var units = new List<string>();
                var barcodes = new List<string>();
                var goods = new List<GoodsInfo>();
                var temps = datas.Skip((i - 1) * 99).Take(99).ToList();
                // Each staged row is turned back into a GoodsInfo by parsing its JSON Skus and
                // Units text.
                temps.ForEach(a =>
                {
                    goods.Add(new GoodsInfo
                    {
                        GoodsCode = a.PUserCode,
                        GoodsName = a.PFullname,
                        Unit = a.Unit1,
                        skus = JsonConvert.DeserializeObject<List<SkuInfo>>(a.Skus),
                        units = JsonConvert.DeserializeObject<List<UnitInfo>>(a.Units),
                        Remark = a.PComment,
                        GoodsID = Convert.ToInt64(a.PTypeID)
                    });
                });
                // y numbers goods from 1 within the batch, while s and u keep counting across all
                // goods of the batch instead of restarting. This keeps every parameter name, such
                // as @price1_2_5, unique within one script.
                int y = 0, s = 0, u = 0;
                foreach (var item in goods)
                {
                    y++;
                    if (item.skus != null)
                    {
                        foreach (var sku in item.skus)
                        {
                            s++;
                            // Each SKU becomes a VALUES tuple for @skuTemp with '' as ptypeid; the
                            // script fills that in later by matching qqdid against ptype.
                            skuIndex.Add($"@qqdid_{y},'',@price1_{y}_{s},@price2_{y}_{s},@price3_{y}_{s},@price4_{y}_{s},@price5_{y}_{s}");
                            Db.AddParameter($"@price1_{y}_{s}", sku.Price);
                            Db.AddParameter($"@price2_{y}_{s}", sku.Price2);
                            Db.AddParameter($"@price3_{y}_{s}", sku.Price3);
                            Db.AddParameter($"@price4_{y}_{s}", sku.Price4);
                            Db.AddParameter($"@price5_{y}_{s}", sku.Price5);
                            // Only SKUs that carry a barcode produce a @barcodeTemp tuple.
                            if (!string.IsNullOrEmpty(sku.BarCode))
                            {
                                barcodes.Add($"@qqdid_{y},'',0,@barcode_{y}_{s}");
                                Db.AddParameter($"@barcode_{y}_{s}", sku.BarCode);
                            }
                        }
                    }
                    // Listed units are all inserted with isbase 0.
                    if (item.units != null && item?.units.Count > 0)
                    {
                        foreach (var unit in item.units)
                        {
                            u++;
                            units.Add($"@qqdid_{y},'',@unit1_{y}_{u},@rate_{y}_{u},@isbase_{y}_{u}");
                            Db.AddParameter($"@unit1_{y}_{u}", unit.UnitName);
                            Db.AddParameter($"@rate_{y}_{u}", unit.Rate);
                            Db.AddParameter($"@isbase_{y}_{u}", 0);
                        }
                    }
                    else
                    {
                        // Goods without units still get one unit row: empty name, rate 1, flagged
                        // as the base unit.
                        u++;
                        units.Add($"@qqdid_{y},'',@unit1_{y}_{u},@rate_{y}_{u},@isbase_{y}_{u}");
                        Db.AddParameter($"@unit1_{y}_{u}", string.Empty);
                        Db.AddParameter($"@rate_{y}_{u}", 1);
                        Db.AddParameter($"@isbase_{y}_{u}", 1);
                    }
                    // @qqdid_y holds the platform id that every tuple of item y refers to.
                    Db.AddParameter($"@qqdid_{y}", item.GoodsID.ToString());
                }
                // A failure rolls back only this batch and records each of its goods in errors;
                // the loop then goes on to the next batch.
                try
                {
                    // {pars.Count} is filled in now with the number of ids in the whole input, and
                    // {{0}} becomes {0} for string.Format to fill with this batch's placeholders.
                    // The loop reads one id per pass; once no comma is left, STUFF with length 0
                    // leaves @str unchanged. An id gets a new local ptypeid only if no ptype row
                    // has it as Qqdid and it belongs to this batch. Its number is soncount+@seq+1,
                    // passed through dbo.PadLeft and prefixed by @parId unless that is '00000'.
                    // For example, a parent soncount of 4 with two new goods gives 5 and 6.
                    string sql = $@"
                    -- 新增商品
                    DECLARE @ptypeTemp TABLE (ptypeid VARCHAR(50),qqdid VARCHAR(200),updatetag INT);
                    DECLARE @index VARCHAR(100);
                    DECLARE @str  VARCHAR(MAX)=@ptypeidList;
                    DECLARE @temp VARCHAR(50);
                    DECLARE @num INT = 0  ;
                    DECLARE @seq INT = 0  ;
                    DECLARE @UpdateTag INT;
                    DECLARE @dbname VARCHAR(30);
                    WHILE @num<{pars.Count}
                    BEGIN 
                    IF(CHARINDEX(',',@str)>0)
	                    SET @temp=LEFT(@str,CHARINDEX(',',@str)-1)
                    ELSE 
	                    SET @temp=@str
                    SET @str=STUFF(@str,1,CHARINDEX(',',@str),'')
                    IF NOT EXISTS(SELECT 1 FROM dbo.ptype WHERE Qqdid=@temp) AND @temp IN ({{0}}) AND NOT EXISTS(SELECT 1 FROM @ptypeTemp WHERE qqdid=@temp)
                    BEGIN
	                IF @parId='00000'
			        	SELECT @index=dbo.PadLeft(CONVERT(VARCHAR,((soncount)+@seq+1)),'0',5) FROM ptype WHERE ptypeid=@parId 
                    ELSE 
			        	SELECT @index=@parId+dbo.PadLeft(CONVERT(VARCHAR,((soncount)+@seq+1)),'0',5) FROM ptype WHERE ptypeid=@parId 
                    SET @dbname='Ptype'
                    EXEC dbo.P_hh_XW_BaseUpdateTag @BaseType = @dbname, @UpdateTag = @UpdateTag OUTPUT
                    INSERT INTO @ptypeTemp(ptypeid,qqdid,updatetag) VALUES (@index,@temp,@UpdateTag)
                    SET @seq = @seq + 1 ;
                    END
                    SET @num = @num + 1 ;
                    END

                    DECLARE @soncount INT = 0;
                    SELECT @soncount=COUNT(DISTINCT d.PtypeID) FROM dbo.erp_ptype d WHERE ptypeid IN ({{0}})
                        AND NOT EXISTS(SELECT 1 FROM dbo.ptype WHERE Qqdid=d.PtypeID)                    

                    WITH data as 
                    (
                        SELECT DISTINCT d.PtypeID,d.pusercode,d.pfullname,d.Standard FROM dbo.erp_ptype d WHERE ptypeid IN ({{0}})
                        AND NOT EXISTS(SELECT 1 FROM dbo.ptype WHERE Qqdid=d.PtypeID)
                    ) 
                    INSERT INTO ptype(ptypeid,ParId,pusercode,pfullname,Standard,UpFlag,Qqdid,leveal{(DefaultSetting.Product == ERPProduct.Uinpur ? ",updatetag" : string.Empty)}) SELECT p.ptypeid,@parId,d.pusercode,CONVERT   (VARCHAR     (66),d.pfullname),d.Standard,1,d.PtypeID,1{(DefaultSetting.Product == ERPProduct.Uinpur ? ",p.updatetag" : string.Empty)} FROM data d,@ptypeTemp p WHERE NOT EXISTS(SELECT 1 FROM dbo.ptype  WHERE     Qqdid=d.PtypeID)    AND p.qqdid=d.PtypeID
                    
                    -- 更新父级子集的个数
                    UPDATE ptype SET psonnum=psonnum+@soncount,soncount=soncount+@soncount WHERE ptypeid=@parId;
                    
                    --更新商品
                    WITH data as
                    (
                        SELECT * FROM dbo.erp_ptype d WHERE PtypeID IN({{0}})
                        AND EXISTS(SELECT 1 FROM dbo.ptype WHERE Qqdid = d.PtypeID)
                    )  
                    UPDATE p SET pfullname = CONVERT(VARCHAR(66),d.pfullname), ParId = @parId, pusercode = d.pusercode, Standard = d.Standard, UpFlag = 1,leveal=1 FROM ptype p,data d WHERE EXISTS(SELECT 1 FROM  dbo.ptype WHERE Qqdid = d.PtypeID )    AND       p.Qqdid = d.PtypeID;
                    
                    --更新条码
                    DECLARE @barcodeTemp TABLE(qqdid VARCHAR(50), ptypeid varchar(50), UnitID INT, barcode VARCHAR(50))
                    {(barcodes.Count > 0 ? $@"INSERT INTO @barcodeTemp(qqdid,ptypeid,UnitID,barcode) VALUES({string.Join("),(", barcodes)}); " : string.Empty)}
                    UPDATE b SET b.ptypeid = p.ptypeid FROM @barcodeTemp b,ptype p WHERE p.qqdid = b.qqdid;
                    IF EXISTS (SELECT  1 FROM @barcodeTemp WHERE ptypeid<>'' )
                    BEGIN
                    DELETE FROM xw_PtypeBarCode WHERE EXISTS(SELECT 1 FROM dbo.ptype p INNER JOIN dbo.erp_ptype d ON p.Qqdid = d.PtypeID WHERE xw_PtypeBarCode.PTypeId = p.ptypeid AND  p.Qqdid IN({{0}}));
                    INSERT INTO dbo.xw_PtypeBarCode(PTypeId, UnitID, BarCode, Ordid, keyid)
                    SELECT ptypeid, '0' , barcode , '0', NEWID()  FROM @barcodeTemp
                    WHERE ptypeid<>'' AND NOT EXISTS(SELECT 1 FROM dbo.xw_PtypeBarCode b INNER JOIN dbo.ptype p on  b.PTypeId = p.ptypeid INNER JOIN dbo.erp_ptype d ON d.PtypeID = p.Qqdid WHERE [@barcodeTemp].ptypeid = p.ptypeid and d.PtypeID IN({{0}}));
                    END
                    
                    -- 更新价格（SKU）
                    DECLARE @skuTemp TABLE(qqdid VARCHAR(50), ptypeid VARCHAR(50), price1 DECIMAL(18, 8), price2 DECIMAL(18, 8), price3 DECIMAL(18, 8), price4 DECIMAL(18, 8), price5  DECIMAL(18, 8))
                    {(skuIndex.Count > 0 ? $@"INSERT INTO @skuTemp ( qqdid, ptypeid , price1 ,price2 ,price3 ,price4 ,price5) VALUES({string.Join("),(", skuIndex)})" : string.Empty)}
                    UPDATE b SET b.ptypeid = p.ptypeid FROM @skuTemp b,ptype p WHERE p.qqdid = b.qqdid ;
                    IF EXISTS (SELECT 1 FROM @skuTemp WHERE ptypeid<>'' )
                    BEGIN
                    -- 删除以前的价格，插入新的价格
                    DELETE FROM xw_P_PtypePrice WHERE EXISTS(SELECT 1 FROM dbo.ptype p WHERE xw_P_PtypePrice.PTypeId = p.ptypeid AND p.Qqdid IN({{0}}));
                    INSERT INTO dbo.xw_P_PtypePrice(PTypeId, UnitID, PRTypeId, Price, UpDateDt, KeyId)
                    SELECT ptypeid, '0' , '0001' ,price4,GETDATE() ,NEWID()  FROM @skuTemp WHERE ptypeid<>'';
                    INSERT INTO dbo.xw_P_PtypePrice(PTypeId, UnitID, PRTypeId, Price, UpDateDt, KeyId)
                    SELECT ptypeid, '0' , '0002' ,price1,GETDATE() ,NEWID()  FROM @skuTemp WHERE ptypeid<>'';
                    INSERT INTO dbo.xw_P_PtypePrice(PTypeId, UnitID, PRTypeId, Price, UpDateDt, KeyId)
                    SELECT ptypeid, '0' , '0003' ,price2,GETDATE() ,NEWID()  FROM @skuTemp WHERE ptypeid<>'';
                    INSERT INTO dbo.xw_P_PtypePrice(PTypeId, UnitID, PRTypeId, Price, UpDateDt, KeyId)
                    SELECT ptypeid, '0' , '0004' ,price3,GETDATE() ,NEWID()  FROM @skuTemp WHERE ptypeid<>'';
                    END
                    
                    -- 更新多单位
                    DECLARE @unitTemp TABLE (qqdid VARCHAR(50), ptypeid VARCHAR(50), unit1 VARCHAR(50), rate DECIMAL, isbase SMALLINT)
                    {(units.Count > 0 ? $@"INSERT INTO @unitTemp ( qqdid, ptypeid , unit1 ,rate ,isbase) VALUES({string.Join("),(", units)}); " : string.Empty)}
                    UPDATE b SET b.ptypeid = p.ptypeid FROM @unitTemp b,ptype p WHERE p.qqdid = b.qqdid;
                    IF EXISTS (SELECT  1 FROM @unitTemp WHERE ptypeid<>'')
                    BEGIN
                    -- 删除以前的多单位，插入新的价格
                    DELETE FROM xw_PtypeUnit WHERE EXISTS(SELECT 1 FROM dbo.ptype p INNER JOIN dbo.erp_ptype d ON p.Qqdid = d.PtypeID WHERE dbo.xw_PtypeUnit.PTypeId = p.ptypeid AND  p.Qqdid IN({{0}}));
                    --插入多单位
                    INSERT INTO dbo.xw_PtypeUnit(PTypeId, Unit1, URate, IsBase, Comment, Ordid, keyid)
                    SELECT t.ptypeid ,t.unit1  , t.rate ,t.isbase,'' ,0,NEWID()  FROM @unitTemp t WHERE t.ptypeid<>'';
                    END
                    
                    -- 删除下载表数据
                    DELETE FROM dbo.erp_ptype WHERE PtypeID IN ({{0}}) ;
                    SELECT STUFF((SELECT ',' + p.ptypeid FROM ptype p WHERE p.qqdid IN({{0}}) FOR XML PATH('')),1,1,'') PtypeID; ";
                    // @soncount is counted before the insert, so the parent's soncount and psonnum
                    // rise by the number of staged ids that had no ptype row. pfullname is cut to
                    // VARCHAR(66), and updatetag is written only for the Uinpur product.
                    Db.BeginTransaction();
                    // GetParams runs again with only this batch's ids, so {0} lists just them, and
                    // @parId is added again.
                    pars = GetParams(string.Join(",", temps.Select(a => a.PTypeID)), parId);
                    // @ptypeidList carries the whole comma-separated input, not just this batch.
                    // The SQL loop peels one id per pass and assigns each new id of this batch a
                    // local ptypeid built from the parent's soncount plus a running count.
                    Db.AddParameter("@ptypeidList", ptypeid);
                    // After the insert, rows found in ptype by Qqdid are updated. If any temp row
                    // found its ptypeid, the barcodes, prices and units of those products are then
                    // deleted and reinserted. Price types '0001' to '0004' take price4, price1,
                    // price2 and price3 in that order. Finally the batch's staged rows are deleted
                    // and the last SELECT returns their local ptypeids, joined by commas.
                    var temp = Db.ExecuteScalerSQL(string.Format(sql,string.Join(",",pars)))?.ToString();
                    if (!string.IsNullOrEmpty(temp))
                    {
                        ids += $"{temp},";
                    }
                    Db.CommitTransaction();
                }
                catch (Exception e)
                {
                    if (Db.HasBegunTransaction)
                    {
                        Db.RollbackTransaction();
                    }
                    // Each message carries the exception text, so callers learn of failed goods
                    // through errors, while ids only holds batches that committed.
                    errors.AddRange(goods.Select(a => new GoodsInfoResponse { GoodsCode = a.GoodsCode, GoodsName = a.GoodsName, Message = $"保存失败,原因:{e.Message}" }));
                }
            }
            // Each committed batch added its list plus a comma, so batches returning 'x,y' and 'z'
            // give 'x,y,z' once the last comma is trimmed.
            return ids.TrimEnd(new char[] { ',' });
        }
        private List<string> GetParams(string ptypeid, string parId)
        {
            // Splits on commas, dropping empty entries, and registers each id as @ptypeid{i}. For
            // example, '11,22' registers @ptypeid0 = '11' and @ptypeid1 = '22' and returns those
            // two names; @parId is registered on every call.
            var temp = ptypeid.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            var pars = new List<string>();
            for (int i = 0; i < temp.Length; i++)
            {
                var id = temp[i];
                pars.Add($"@ptypeid{i}");
                Db.AddParameter($"@ptypeid{i}", id);
            }
            Db.AddParameter($"@parId", parId);
            return pars;
        }
    }
}
