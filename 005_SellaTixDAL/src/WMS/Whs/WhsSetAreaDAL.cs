/*
 * Reads and writes area and contact details attached to business units and stock locations. Each
 * query method fills the {0} slot of a SQL template with an optional fuzzy-search clause, adds its
 * parameters to the caller's DbHelper, and returns the rows as a DataTable. The query variants
 * differ in source table, key column, leaf and deleted columns, and which area-record types they
 * join. SaveAreaInfo inserts or updates Plu_WhsAreaInfo by WhsID, splitting the dash-separated
 * AreaName into province, city and district. DeleteAreaInfo removes rows by WhsID. Parameters are
 * added to the same db object that then executes the statement.
 */
using Carpa.Web.Script;
using SellaTix.Model.WMS;
using System;
using System.Data;
using System.Linq;

namespace SellaTix.DAL.Wms.Whs
{
    public class WhsSetAreaDAL : DALParent
    {
        /// <summary>
        /// Lists leaf, undeleted btype rows whose TypeID starts with 00001 or 00002, left-joined to
        /// area records of type 0 or 1. A unit without area info still appears, with AreaID NULL
        /// and the text columns ''. The id, code and name are each returned twice, under both
        /// BType* and Whs* aliases.
        /// </summary>
        public DataTable QueryFXWhsListData(WhsQueryModel queryModel, DbHelper db) 
        {
            // The CASE turns a stored AreaID of 0 into NULL, so callers see NULL both when no area
            // row exists and when the row holds 0. @Type is only echoed back as a column, never
            // used as a filter. The template goes through string.Format, so any literal brace
            // added to it must be doubled.
            string sql = @"select typeid AS BTypeID,UserCode AS BTypeCode,fullname AS BTypeName,UserCode AS WhsCode,fullname AS WhsName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment,@Type AS Type
                            from btype A LEFT JOIN Plu_BTypeAreaInfo B ON A.typeid = B.BTypeID AND  B.type in (0,1)
                            WHERE A.Sonnum = 0 AND A.Deleted = 0  AND (TypeID Like '00001%' or TypeID like '00002%')  {0}";

            System.Text.StringBuilder extSql = new System.Text.StringBuilder();
            // Blank or whitespace-only search text adds no clause and no @SearchStr parameter.
            // Otherwise the text may match anywhere in the name or user code; for example "12"
            // matches a code A120.
            if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
            {
                extSql.Append(" AND ( fullname like '%' + @SearchStr + '%' OR UserCode like '%' + @SearchStr + '%' ) ");
                db.AddParameter("@SearchStr", queryModel.SearchStr);
            }
            // @Type is added on every path because the select list always refers to it.
            db.AddParameter("@Type", queryModel.Type);
            return db.ExecuteSQL(string.Format(sql, extSql.ToString()));
        }


        /// <summary>
        /// Returns the same columns as QueryFXWhsListData, but the TypeID prefix filter is chosen
        /// from BtypeType instead of being a fixed pair.
        /// </summary>
        public DataTable QueryFZNNETWhsListData(WhsQueryModel queryModel, DbHelper db) 
        {
            string sql = @"select typeid AS BTypeID,UserCode AS BTypeCode,fullname AS BTypeName,UserCode AS WhsCode,fullname AS WhsName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment,@Type AS Type
                            from btype A LEFT JOIN Plu_BTypeAreaInfo B ON A.typeid = B.BTypeID AND  B.type in (0,1)
                            WHERE A.Sonnum = 0 AND A.Deleted = 0 {0}";

            System.Text.StringBuilder extSql = new System.Text.StringBuilder();
            // BtypeType 0 selects prefix 00002, and any other value, such as 1 or -1, selects
            // 00004. Only these two literals are formatted into the SQL, so no caller text enters
            // it on this line.
            extSql.Append(string.Format(" AND TypeID Like '{0}%' ", queryModel.BtypeType == 0 ? "00002" : "00004"));
            if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
            {
                extSql.Append(" AND ( fullname like '%' + @SearchStr + '%' OR UserCode like '%' + @SearchStr + '%' ) ");
                db.AddParameter("@SearchStr", queryModel.SearchStr);
            }
            db.AddParameter("@Type", queryModel.Type);
            return db.ExecuteSQL(string.Format(sql, extSql.ToString()));
        }

        /// <summary>
        /// Lists leaf, undeleted stock rows through the K-prefixed columns (Ktypeid, KUserCode,
        /// Kfullname, KSonnum), joining area records of type 0 or 1 on Ktypeid.
        /// </summary>
        public DataTable QueryHHWhsListData(WhsQueryModel queryModel, DbHelper db) 
        {
            string sql = @"select A.Ktypeid AS WhsID,KUserCode AS WhsCode,Kfullname AS WhsName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment,@Type AS Type
                            from stock A LEFT JOIN Plu_WhsAreaInfo B ON A.Ktypeid = B.WhsID AND  B.type in (0,1)
                            WHERE A.KSonnum = 0 AND A.Deleted = 0 {0}";

            System.Text.StringBuilder extSql = new System.Text.StringBuilder();
            if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
            {
                // The search clause uses the K-prefixed column names so it matches the columns
                // this query selects.
                extSql.Append(" AND ( Kfullname like '%' + @SearchStr + '%' OR KUserCode like '%' + @SearchStr + '%' ) ");
                db.AddParameter("@SearchStr", queryModel.SearchStr);
            }
            db.AddParameter("@Type", queryModel.Type);
            return db.ExecuteSQL(string.Format(sql, extSql.ToString()));
        }

        /// <summary>
        /// Lists leaf, undeleted stock rows whose parid is not 'root'. It joins only type 2 area
        /// records, so type 0 or 1 records for the same WhsID do not show here.
        /// </summary>
        public DataTable QueryFXStockListData(WhsQueryModel queryModel, DbHelper db) 
        {
            string sql = @"select typeid AS WhsID,UserCode AS WhsCode,fullname AS WhsName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment,@Type AS Type
                            from stock A LEFT JOIN Plu_WhsAreaInfo B ON A.typeid = B.WhsID AND  B.type=2
                            WHERE A.SonNum = 0 AND A.deleted = 0 AND parid <> 'root'  {0}";

            System.Text.StringBuilder extSql = new System.Text.StringBuilder();
            if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
            {
                extSql.Append(" AND ( fullname like '%' + @SearchStr + '%' OR UserCode like '%' + @SearchStr + '%' ) ");
                db.AddParameter("@SearchStr", queryModel.SearchStr);
            }
            db.AddParameter("@Type", queryModel.Type);
            return db.ExecuteSQL(string.Format(sql, extSql.ToString()));
        }

        /// <summary>
        /// Works like QueryFXStockListData, but also excludes five fixed typeids and any TypeID
        /// whose first five characters are 00003 or 00004.
        /// </summary>
        public DataTable QueryFZSStockListData(WhsQueryModel queryModel, DbHelper db)
        {
            string sql = @"select typeid AS WhsID,UserCode AS WhsCode,fullname AS WhsName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment,@Type AS Type
                            from stock A LEFT JOIN Plu_WhsAreaInfo B ON A.typeid = B.WhsID AND  B.type=2
                            WHERE A.Sonnum = 0 AND A.Deleted = 0 AND typeid not in ('00000','00001','00003','00007','99999') AND LEFT(TypeID,5) <> '00004' AND LEFT(TypeID,5) <> '00003'  {0}";

            System.Text.StringBuilder extSql = new System.Text.StringBuilder();
            if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
            {
                extSql.Append(" AND ( fullname like '%' + @SearchStr + '%' OR UserCode like '%' + @SearchStr + '%' ) ");
                db.AddParameter("@SearchStr", queryModel.SearchStr);
            }
            db.AddParameter("@Type", queryModel.Type);
            return db.ExecuteSQL(string.Format(sql, extSql.ToString()));
        }

        /// <summary>
        /// The join has no type condition, so an area row of any type matches, and each matching
        /// row for a WhsID produces its own result row. The leaf test uses SonCount, and the filter
        /// columns are unqualified.
        /// </summary>
        public DataTable QueryFZNNETStockListData(WhsQueryModel queryModel, DbHelper db) 
        {
            string sql = @"select typeid AS WhsID,UserCode AS WhsCode,fullname AS WhsName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment,@Type AS Type
                            from stock A LEFT JOIN Plu_WhsAreaInfo B ON A.typeid = B.WhsID  
                            WHERE SonCount = 0 AND deleted = 0 {0}";

            System.Text.StringBuilder extSql = new System.Text.StringBuilder();
            if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
            {
                extSql.Append(" AND ( fullname like '%' + @SearchStr + '%' OR UserCode like '%' + @SearchStr + '%' ) ");
                db.AddParameter("@SearchStr", queryModel.SearchStr);
            }
            db.AddParameter("@Type", queryModel.Type);
            return db.ExecuteSQL(string.Format(sql, extSql.ToString()));
        }

        /// <summary>
        /// Joins type 2 area records on Ktypeid and skips ktypeid 00000; otherwise it matches
        /// QueryHHWhsListData.
        /// </summary>
        public DataTable QueryHHStockListData(WhsQueryModel queryModel, DbHelper db) 
        {
            string sql = @"select A.Ktypeid AS WhsID,KUserCode AS WhsCode,Kfullname AS WhsName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment,@Type AS Type
                            from stock A LEFT JOIN Plu_WhsAreaInfo B ON A.Ktypeid = B.WhsID  AND  B.type=2
                            WHERE ktypeid <> '00000' AND A.KSonnum = 0 AND A.Deleted = 0 {0}";

            System.Text.StringBuilder extSql = new System.Text.StringBuilder();
            if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
            {
                extSql.Append(" AND ( Kfullname like '%' + @SearchStr + '%' OR KUserCode like '%' + @SearchStr + '%' ) ");
                db.AddParameter("@SearchStr", queryModel.SearchStr);
            }
            db.AddParameter("@Type", queryModel.Type);
            return db.ExecuteSQL(string.Format(sql, extSql.ToString()));
        }

        /// <summary>
        /// Joins type 2 area records on A.typeid, skips typeid 00000, and uses Sonnum as the leaf
        /// test.
        /// </summary>
        public DataTable QueryCMStockListData(WhsQueryModel queryModel, DbHelper db) 
        {
            string sql = @"select A.typeid AS WhsID,UserCode AS WhsCode,fullname AS WhsName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment,@Type AS Type
                            from stock A LEFT JOIN Plu_WhsAreaInfo B ON A.typeid = B.WhsID  AND  B.type=2
                            WHERE typeid <> '00000' AND A.Sonnum = 0 AND A.Deleted = 0 {0}";

            System.Text.StringBuilder extSql = new System.Text.StringBuilder();
            if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
            {
                extSql.Append(" AND ( fullname like '%' + @SearchStr + '%' OR UserCode like '%' + @SearchStr + '%' ) ");
                db.AddParameter("@SearchStr", queryModel.SearchStr);
            }
            db.AddParameter("@Type", queryModel.Type);
            return db.ExecuteSQL(string.Format(sql, extSql.ToString()));
        }

        /// <summary>
        /// WhsID here is A.rec rather than a typeid, and the area join uses that same column.
        /// </summary>
        public DataTable QueryQFStockListData(WhsQueryModel queryModel, DbHelper db)
        {
            string sql = @"select A.rec AS WhsID,UserCode AS WhsCode,fullname AS WhsName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment,@Type AS Type
                            from stock A LEFT JOIN Plu_WhsAreaInfo B ON A.rec = B.WhsID  AND  B.type=2
                            WHERE typeid <> '00000' AND A.Sonnum = 0 AND A.Deleted = 0 {0}";

            System.Text.StringBuilder extSql = new System.Text.StringBuilder();
            if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
            {
                extSql.Append(" AND ( fullname like '%' + @SearchStr + '%' OR UserCode like '%' + @SearchStr + '%' ) ");
                db.AddParameter("@SearchStr", queryModel.SearchStr);
            }
            db.AddParameter("@Type", queryModel.Type);
            return db.ExecuteSQL(string.Format(sql, extSql.ToString()));
        }

        /// <summary>
        /// The IF NOT EXISTS check means a row is inserted only when none exists for the WhsID.
        /// Later saves update every row with that WhsID, Type included. A row saved with Type 2 is
        /// therefore seen by the stock queries that join type=2, while Type 0 or 1 is seen by the
        /// queries that filter on (0,1).
        /// </summary>
        public void SaveAreaInfo(WhsAreaModel areaInfo, DbHelper db) 
        {
            string sql = @" IF NOT EXISTS( SELECT 1 FROM Plu_WhsAreaInfo WHERE WhsID = @WhsID)
                            BEGIN
                                INSERT INTO Plu_WhsAreaInfo(WhsID,AreaID,Province,City,District,AreaName,TelAndAddress,PostCode,BankAndAcount,Bank,BankName,LinkMan1,LinkTel1,LinkMobile1,Comment,Type ) VALUES(@WhsID,@AreaID,@Province,@City,@District,@AreaName,@TelAndAddress,@PostCode,@BankAndAcount,@Bank,@BankName,@LinkMan1,@LinkTel1,@LinkMobile1,@Comment,@Type)
                            END
                            ELSE
                            BEGIN
                                UPDATE Plu_WhsAreaInfo SET AreaID =@AreaID,Province = @Province,City = @City,District=@District,AreaName=@AreaName,TelAndAddress=@TelAndAddress,PostCode=@PostCode,BankAndAcount=@BankAndAcount,Bank=@Bank,BankName=@BankName,LinkMan1=@LinkMan1,LinkTel1=@LinkTel1,LinkMobile1=@LinkMobile1,Comment=@Comment,Type=@Type  WHERE WhsID = @WhsID
                            END
                            ";

            // AreaName must not be null. Segments are assigned by position: "P-C-D" gives Province
            // P, City C and District D, and "P-C" gives District ''. Segments after the third
            // become no parameter but stay in the stored AreaName.
            string[] areaList = areaInfo.AreaName.Split('-');
            int areaCount = 0;
            foreach (var areaItem in areaList)
            {
                switch (areaCount++)
                {
                    case 0: db.AddParameter("@Province", areaItem); break;
                    case 1: db.AddParameter("@City", areaItem); break;
                    case 2: db.AddParameter("@District", areaItem); break;
                    default: break;
                }
            }
            // Missing segments are filled with empty strings so that each area parameter named by
            // the statement is defined.
            if (areaCount == 0)
            {
                db.AddParameter("@Province", string.Empty);
                db.AddParameter("@City", string.Empty);
                db.AddParameter("@District", string.Empty);
                return;
            }
            else if (areaCount == 1)
            {
                db.AddParameter("@City", string.Empty);
                db.AddParameter("@District", string.Empty);
            }
            else if (areaCount == 2)
            {
                db.AddParameter("@District", string.Empty);
            }
            // The remaining fields are passed through unchanged, and AreaName is stored whole,
            // dashes included.
            db.AddParameter("@TelAndAddress", areaInfo.TelAndAddress);
            db.AddParameter("@PostCode", areaInfo.PostCode);
            db.AddParameter("@BankAndAcount", areaInfo.BankAndAcount);
            db.AddParameter("@Bank", areaInfo.Bank);
            db.AddParameter("@BankName", areaInfo.BankName);
            db.AddParameter("@LinkMan1", areaInfo.LinkMan1);
            db.AddParameter("@LinkTel1", areaInfo.LinkTel1);
            db.AddParameter("@LinkMobile1", areaInfo.LinkMobile1);
            db.AddParameter("@Comment", areaInfo.Comment);
            db.AddParameter("@AreaName", areaInfo.AreaName);
            db.AddParameter("@WhsID", areaInfo.WhsID);
            db.AddParameter("@AreaID", areaInfo.AreaID);
            db.AddParameter("@Type", areaInfo.Type);
            db.ExecuteNonQuerySQL(sql);

        }

        /// <summary>
        /// Removes every Plu_WhsAreaInfo row with this WhsID, whatever its Type; only WhsID is read
        /// from areaInfo.
        /// </summary>
        public void DeleteAreaInfo(WhsAreaModel areaInfo, DbHelper db) 
        {
            string sql = @" DELETE Plu_WhsAreaInfo WHERE WhsID = @WhsID ";
            db.AddParameter("@WhsID", areaInfo.WhsID);
            db.ExecuteNonQuerySQL(sql);

        }


    }
}
