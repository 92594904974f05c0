/*
 * Reads warehouse, storage-position, stock-quantity and serial-number rows from an ERP database
 * and writes sync flags back to it, choosing a separate SQL text for each ERPProduct value held in
 * DefaultSetting.Product. Most methods follow one pattern: they register one numbered parameter
 * per input value on the Db helper, join the placeholder names into an IN list, pick the product's
 * SQL template and fill its {0} slot through string.Format before running it. The parameters are
 * attached to the helper rather than passed with the SQL, so each method adds them before the
 * statement that names them runs. The stock keys built by GetStockByWhsCode use the same
 * concatenations that GetStockByStockID filters on, and the update methods set a flag on the rows
 * that the read methods select. The last region builds a warehouse list outer-joined to
 * Plu_WMSWhsInfo, with its filter text and parameters produced by DoWhere.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Entity.Whs;
using SellaTix.Model.Base.Whs;
using SellaTix.Model.Entity.WhsPT;
using SellaTix.Utils;
using SellaTix.Model.Model;
using Carpa.Web.Script;
using SellaTix.Model.SysSet;

namespace SellaTix.DAL.Base.Whs
{
    /// <summary>
    /// Every query here runs through the DbHelper held in Db, except in GetWhsList, which is handed
    /// its helper as an argument. The SQL text branches on DefaultSetting.Product inside each
    /// method rather than through subclasses, so adding a product means adding a branch to each
    /// method that should support it.
    /// </summary>
    public class WhsSyncDAL : DALParent
    {
        /// <summary>
        /// Does no setup of its own, so Db holds whatever the parameterless DALParent constructor
        /// leaves there. Every method except GetWhsList calls Db, so a helper must be in place
        /// before any of them is used.
        /// </summary>
        public WhsSyncDAL()
        {

        }
        /// <summary>
        /// Hands the connection string to the base first, then builds this instance's own helper
        /// from the same string.
        /// </summary>
        public WhsSyncDAL(string connectionString)
               : base(connectionString)
        {
            // Assigning Db after the base constructor has run means this new helper is the one
            // every later query and AddParameter call in this instance goes through.
            this.Db = new DbHelper(connectionString);
        }

        /// <summary>
        /// Passes an existing helper to the base; queries and parameters from this instance then go
        /// through the helper the caller supplied instead of one built here.
        /// </summary>
        public WhsSyncDAL(DbHelper dbHelper)
               : base(dbHelper)
        {
        }
        /// <summary>
        /// Lists warehouses for a selection grid: each row carries a constant Mult of 0, the name,
        /// the code and the upload flag, aliased so every product returns the same four column
        /// names. All parameters are added to, and the query run on, the db argument, not this
        /// instance's Db. An UpFlag of -1 means no flag filter, and FindType decides whether
        /// FindText is matched against the name or against the code.
        /// </summary>
        public System.Data.DataTable GetWhsList(WhsSyncModel model, DbHelper db)
        {
            // Any failure while building or running the query is rethrown as a new plain Exception
            // that carries only the original message, so callers receive the text but not the
            // original exception type or stack trace.
            try
            {
                string sql = string.Empty;
                // The builder starts empty because sql is still empty at this point; it gathers
                // the AND clauses for the template's trailing {0}, and the line breaks added by
                // AppendLine count as ordinary whitespace in SQL.
                System.Text.StringBuilder where = new System.Text.StringBuilder(sql);

                // Direct and jshcddll share the k-prefixed Stock columns (kfullname, kusercode,
                // ksonnum), and rows whose ktypeid is 00000 are left out.
                if (DefaultSetting.Product == ERPProduct.Direct || DefaultSetting.Product == ERPProduct.jshcddll)
                {
                    // Each template must keep exactly one {0}, placed at the end of its WHERE,
                    // because the final string.Format fills it with the clauses gathered below;
                    // when no filter applies, where is empty and only the base conditions remain.
                    sql = @" SELECT 0 Mult ,kfullname AS WhsName,kusercode AS WhsCode,UpFlag FROM dbo.Stock k WHERE ktypeid <> '00000' AND ksonnum = 0 AND deleted = 0 {0}";
                    // Any value other than -1, including 0, becomes an exact match on the flag
                    // column; for example UpFlag 1 keeps only rows whose UpFlag is 1, and 0 keeps
                    // only rows whose flag is 0.
                    if (model.UpFlag != -1)
                    {
                        where.AppendLine("AND k.UpFlag = @UpFlag ");
                        // Registered on the db argument, which is the same helper that runs the
                        // finished query, so the @UpFlag name in the text resolves there.
                        db.AddParameter("@UpFlag", model.UpFlag);
                    }

                    // FindType holds a single value, so at most one of the name block and the code
                    // block runs and @SearchStr is registered only once; a null or empty FindText
                    // skips both.
                    if (model.FindType == WhsQueryColumns.PFullName && !string.IsNullOrEmpty(model.FindText))
                    {
                        where.AppendLine("AND k.kfullname LIKE @SearchStr  ");
                        // Wraps the search text in % on both sides for a contains match, so
                        // FindText A1 becomes %A1% and matches names such as XA1Y as well as A1
                        // itself.
                        db.AddParameter("@SearchStr", string.Format("%{0}%", model.FindText));
                    }
                    if (model.FindType == WhsQueryColumns.UserCode && !string.IsNullOrEmpty(model.FindText))
                    {
                        where.AppendLine("AND k.kusercode LIKE @SearchStr  ");
                        // Code searches reuse the @SearchStr name used by name searches; because
                        // FindType selects only one of the two, the name is never added twice in
                        // one call.
                        db.AddParameter("@SearchStr", string.Format("%{0}%", model.FindText));
                    }
                }
                else if (DefaultSetting.Product == ERPProduct.diantuan)
                {
                    // diantuan keeps its sync flag in WdSyncFlag and aliases it to UpFlag so
                    // callers read the same column name as for the other products; rows whose
                    // parid is root are left out.
                    sql = @" SELECT 0 Mult ,Fullname AS WhsName,UserCode AS WhsCode,WdSyncFlag AS UpFlag FROM dbo.Stock k WHERE parid <> 'root' AND deleted = 0 AND sonnum = 0 {0} ";
                    if (model.UpFlag != -1)
                    {
                        where.AppendLine("AND k.WdSyncFlag = @UpFlag ");
                        db.AddParameter("@UpFlag", model.UpFlag);
                    }
                    if (model.FindType == WhsQueryColumns.PFullName && !string.IsNullOrEmpty(model.FindText))
                    {
                        where.AppendLine("AND k.Fullname LIKE @SearchStr  ");
                        db.AddParameter("@SearchStr", string.Format("%{0}%", model.FindText));
                    }
                    if (model.FindType == WhsQueryColumns.UserCode && !string.IsNullOrEmpty(model.FindText))
                    {
                        where.AppendLine("AND k.UserCode LIKE @SearchStr  ");
                        db.AddParameter("@SearchStr", string.Format("%{0}%", model.FindText));
                    }
                }
                else if (DefaultSetting.Product == ERPProduct.cosun)
                {
                    // cosun adds exclusions on top of the leaf and deleted checks: a fixed set of
                    // typeid values, and any TypeID whose first five characters are 00004 or
                    // 00003.
                    sql = @" SELECT 0 Mult ,Fullname AS WhsName,UserCode AS WhsCode, UpFlag FROM dbo.Stock k WHERE SonNum = 0 AND deleted = 0 AND typeid not in ('00000','00001','00003','00007','99999') AND LEFT(TypeID,5) <> '00004' AND LEFT(TypeID,5) <> '00003' {0} ";
                    if (model.UpFlag != -1)
                    {
                        where.AppendLine("AND k.UpFlag = @UpFlag ");
                        db.AddParameter("@UpFlag", model.UpFlag);
                    }
                    if (model.FindType == WhsQueryColumns.PFullName && !string.IsNullOrEmpty(model.FindText))
                    {
                        where.AppendLine("AND k.Fullname LIKE @SearchStr  ");
                        db.AddParameter("@SearchStr", string.Format("%{0}%", model.FindText));
                    }
                    if (model.FindType == WhsQueryColumns.UserCode && !string.IsNullOrEmpty(model.FindText))
                    {
                        where.AppendLine("AND k.UserCode LIKE @SearchStr  ");
                        db.AddParameter("@SearchStr", string.Format("%{0}%", model.FindText));
                    }
                }
                else if (DefaultSetting.Product == ERPProduct.tg)
                {
                    // tg tests SonCount for its leaf condition, where the other products test
                    // SonNum or ksonnum.
                    sql = @" SELECT 0 Mult ,Fullname AS WhsName,UserCode AS WhsCode, UpFlag FROM dbo.Stock k WHERE SonCount = 0 AND deleted = 0 {0} ";
                    if (model.UpFlag != -1)
                    {
                        where.AppendLine("AND k.UpFlag = @UpFlag ");
                        db.AddParameter("@UpFlag", model.UpFlag);
                    }
                    if (model.FindType == WhsQueryColumns.PFullName && !string.IsNullOrEmpty(model.FindText))
                    {
                        where.AppendLine("AND k.Fullname LIKE @SearchStr  ");
                        db.AddParameter("@SearchStr", string.Format("%{0}%", model.FindText));
                    }
                    if (model.FindType == WhsQueryColumns.UserCode && !string.IsNullOrEmpty(model.FindText))
                    {
                        where.AppendLine("AND k.UserCode LIKE @SearchStr  ");
                        db.AddParameter("@SearchStr", string.Format("%{0}%", model.FindText));
                    }
                }
                else if (DefaultSetting.Product == ERPProduct.jfg || DefaultSetting.Product == ERPProduct.zgjt)
                {
                    // jfg and zgjt test only Sonnum here, with no deleted condition, so deleted
                    // warehouse rows are listed as well.
                    sql = @" SELECT 0 Mult ,Fullname AS WhsName,UserCode AS WhsCode, UpFlag FROM dbo.Stock k WHERE Sonnum = 0 {0} ";
                    if (model.UpFlag != -1)
                    {
                        where.AppendLine("AND k.UpFlag = @UpFlag ");
                        db.AddParameter("@UpFlag", model.UpFlag);
                    }
                    if (model.FindType == WhsQueryColumns.PFullName && !string.IsNullOrEmpty(model.FindText))
                    {
                        where.AppendLine("AND k.Fullname LIKE @SearchStr  ");
                        db.AddParameter("@SearchStr", string.Format("%{0}%", model.FindText));
                    }
                    if (model.FindType == WhsQueryColumns.UserCode && !string.IsNullOrEmpty(model.FindText))
                    {
                        where.AppendLine("AND k.UserCode LIKE @SearchStr  ");
                        db.AddParameter("@SearchStr", string.Format("%{0}%", model.FindText));
                    }
                }
                else if (DefaultSetting.Product == ERPProduct.yonghaiguan)
                {
                    // yonghaiguan also drops rows whose Type is C and rows whose leveal is 0,
                    // besides the leaf and deleted checks.
                    sql = @" SELECT 0 Mult ,Fullname AS WhsName,UserCode AS WhsCode,UpFlag FROM dbo.Stock k WHERE SonCount = 0 AND deleted = 0 and Type <> 'C' and leveal <> 0 {0} ";
                    if (model.UpFlag != -1)
                    {
                        where.AppendLine("AND k.UpFlag = @UpFlag ");
                        db.AddParameter("@UpFlag", model.UpFlag);
                    }
                    if (model.FindType == WhsQueryColumns.PFullName && !string.IsNullOrEmpty(model.FindText))
                    {
                        where.AppendLine("AND k.Fullname LIKE @SearchStr  ");
                        db.AddParameter("@SearchStr", string.Format("%{0}%", model.FindText));
                    }
                    if (model.FindType == WhsQueryColumns.UserCode && !string.IsNullOrEmpty(model.FindText))
                    {
                        where.AppendLine("AND k.UserCode LIKE @SearchStr  ");
                        db.AddParameter("@SearchStr", string.Format("%{0}%", model.FindText));
                    }
                }

                // Fills the template's {0} with the gathered AND clauses and runs the result on
                // the db argument; a product outside the branches above leaves sql empty.
                return db.ExecuteSQL(string.Format(sql, where.ToString()));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message.ToString());
            }
        }

        #region WhsData
        //获取仓库数据
        public DataTable GetWhsData(List<string> objList)
        {
            DataTable ds = new DataTable();
            string sql = string.Empty;
            string where = string.Empty;
            StringBuilder codeWhere = new StringBuilder();
            // Numbering starts at 1 because num is incremented before it is used, so codes A and B
            // become @WhsCode1 and @WhsCode2, and the trimmed list reads @WhsCode1,@WhsCode2.
            int num = 0;
            foreach (string model in objList)
            {
                num++;
                // Each code is bound as its own parameter on Db, so only placeholder names enter
                // the SQL text. The list needs at least one code for the IN list built below to
                // have any members.
                this.Db.AddParameter(string.Format("@WhsCode{0}", num), model);
                // The trailing comma after the last placeholder stays in the builder and is
                // removed by TrimEnd(',') when the IN clause is formatted.
                codeWhere.AppendFormat("@WhsCode{0},", num);
            }

            // Direct and jshcddll take IsValid from isStop and ErpID from ktypeid, and the IN list
            // is compared with kusercode.
            if (DefaultSetting.Product == ERPProduct.Direct || DefaultSetting.Product == ERPProduct.jshcddll)
            {
                sql = @" SELECT kfullname AS WhsName,kusercode AS WhsCode,Person AS LinkMan,Tel,Address,isStop AS IsValid,ktypeid AS ErpID,kcomment AS Remark FROM dbo.Stock Where ktypeid <> '00000' AND ksonnum = 0 AND deleted = 0 {0} ";
                where += string.Format(@"  AND kusercode IN ({0}) ", codeWhere.ToString().TrimEnd(','));

            }
            else if (DefaultSetting.Product == ERPProduct.diantuan)
            {
                // diantuan reads its contact fields from Stock itself; Add is bracketed because
                // ADD is a reserved word in SQL Server. IsValid comes from deleted and ErpID from
                // Kid.
                sql = @" SELECT Fullname AS WhsName,UserCode AS WhsCode,LinkMan,Tel,k.[Add] AS Address,deleted AS IsValid,Kid AS ErpID,Comment AS Remark FROM dbo.Stock k Where parid <> 'root' AND SonNum = 0 AND deleted = 0 {0} ";
                where += string.Format(@"  AND UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));

            }
            else if (DefaultSetting.Product == ERPProduct.cosun)
            {
                // cosun, like tg, jfg, zgjt and yonghaiguan below, reads no contact columns, so
                // LinkMan, Tel and Address come back as empty strings and the result keeps the
                // same shape for every product.
                sql = @" SELECT Fullname AS WhsName,UserCode AS WhsCode,'' AS LinkMan,'' AS Tel,'' AS Address,deleted AS IsValid,Rec AS ErpID,Comment AS Remark FROM dbo.Stock k Where SonNum = 0 AND deleted = 0 {0} ";
                where += string.Format(@"  AND UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.tg)
            {
                // tg matches the list on UserCode like cosun but uses SonCount for its leaf
                // condition.
                sql = @" SELECT Fullname AS WhsName,UserCode AS WhsCode,'' AS LinkMan,'' AS Tel,'' AS Address,deleted AS IsValid,Rec AS ErpID,Comment AS Remark FROM dbo.Stock k Where SonCount = 0 AND deleted = 0 {0} ";
                where += string.Format(@"  AND UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.jfg || DefaultSetting.Product == ERPProduct.zgjt)
            {
                // jfg and zgjt turn deleted into the strings 1 or 0; because this WHERE has no
                // deleted filter, a deleted warehouse still comes back, marked 1.
                sql = @" SELECT Fullname AS WhsName,UserCode AS WhsCode,'' AS LinkMan,'' AS Tel,'' AS Address,case when deleted = 1 then '1' else '0' end AS IsValid,Rec AS ErpID,Comment AS Remark FROM dbo.Stock k Where Sonnum = 0 {0} ";
                where += string.Format(@"  AND UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.yonghaiguan)
            {
                // yonghaiguan keeps the same Type and leveal exclusions that GetWhsList uses for
                // this product.
                sql = @" SELECT Fullname AS WhsName,UserCode AS WhsCode,'' AS LinkMan,'' AS Tel,'' AS Address,deleted AS IsValid,Rec AS ErpID,Comment AS Remark FROM dbo.Stock k Where SonCount = 0 AND Type <> 'C' AND deleted = 0 and leveal <> 0 {0} ";
                where += string.Format(@"  AND UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }

            // Substitutes the IN clause for {0} and runs the statement on Db; if Product matches
            // none of the branches, sql stays empty.
            return Db.ExecuteSQL(string.Format(sql, where));
        }
        /// <summary>
        /// /获取仓库数据
        /// </summary>
        /// <param name="objList"></param>
        /// <returns></returns>
        public DataTable GetWhsData4Auto(List<string> objList)
        {
            // Returns the same columns as GetWhsData, but the list is compared with a different
            // key per product: user codes for Direct, jshcddll and diantuan, TypeID for cosun and
            // yonghaiguan, and Rec for tg, jfg and zgjt. The placeholders keep the @WhsCode prefix
            // whichever key they hold.
            DataTable ds = new DataTable();
            string sql = string.Empty;
            string where = string.Empty;
            StringBuilder codeWhere = new StringBuilder();
            int num = 0;
            foreach (string model in objList)
            {
                num++;
                // Numbered the same way as in GetWhsData, so the first entry binds to @WhsCode1.
                this.Db.AddParameter(string.Format("@WhsCode{0}", num), model);
                codeWhere.AppendFormat("@WhsCode{0},", num);
            }
            if (DefaultSetting.Product == ERPProduct.Direct || DefaultSetting.Product == ERPProduct.jshcddll)
            {
                // Direct and jshcddll still compare the entries with kusercode, as GetWhsData
                // does.
                sql = @" SELECT kfullname AS WhsName,kusercode AS WhsCode,Person AS LinkMan,Tel,Address,isStop AS IsValid,ktypeid AS ErpID,kcomment AS Remark FROM dbo.Stock Where ktypeid <> '00000' AND ksonnum = 0 AND deleted = 0 {0} ";
                where += string.Format(@"  AND kusercode IN ({0}) ", codeWhere.ToString().TrimEnd(','));

            }
            else if (DefaultSetting.Product == ERPProduct.diantuan)
            {
                // diantuan also compares the entries with UserCode here.
                sql = @" SELECT Fullname AS WhsName,UserCode AS WhsCode,LinkMan,Tel,k.[Add] AS Address,deleted AS IsValid,Kid AS ErpID,Comment AS Remark FROM dbo.Stock k Where parid <> 'root' AND SonNum = 0 AND deleted = 0 {0} ";
                where += string.Format(@"  AND UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));

            }
            else if (DefaultSetting.Product == ERPProduct.cosun)
            {
                // For cosun the placeholders are compared with k.TypeID, so the entries are TypeID
                // values rather than user codes.
                sql = @" SELECT Fullname AS WhsName,UserCode AS WhsCode,'' AS LinkMan,'' AS Tel,'' AS Address,deleted AS IsValid,Rec AS ErpID,Comment AS Remark FROM dbo.Stock k Where SonNum = 0 AND deleted = 0 {0} ";
                where += string.Format(@"  AND k.TypeID IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.tg)
            {
                // tg compares the entries with k.Rec, so they are record values for this product.
                sql = @" SELECT Fullname AS WhsName,UserCode AS WhsCode,'' AS LinkMan,'' AS Tel,'' AS Address,deleted AS IsValid,Rec AS ErpID,Comment AS Remark FROM dbo.Stock k Where SonCount = 0  AND deleted = 0 {0} ";
                where += string.Format(@"  AND k.Rec IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.jfg || DefaultSetting.Product == ERPProduct.zgjt)
            {
                // jfg and zgjt also compare with k.Rec; as in GetWhsData, deleted rows are not
                // filtered out and IsValid reads 1 for them.
                sql = @" SELECT Fullname AS WhsName,UserCode AS WhsCode,'' AS LinkMan,'' AS Tel,'' AS Address,case when deleted = 1 then '1' else '0' end AS IsValid,Rec AS ErpID,Comment AS Remark FROM dbo.Stock k Where SonCount = 0 {0} ";
                where += string.Format(@"  AND k.Rec IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.yonghaiguan)
            {
                // yonghaiguan compares the entries with k.TypeID.
                sql = @" SELECT Fullname AS WhsName,UserCode AS WhsCode,'' AS LinkMan,'' AS Tel,'' AS Address,deleted AS IsValid,Rec AS ErpID,Comment AS Remark FROM dbo.Stock k Where SonCount = 0 AND deleted = 0 {0} ";
                where += string.Format(@"  AND k.TypeID IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            return Db.ExecuteSQL(string.Format(sql, where));
        }

        /// <summary>
        /// 库位数据
        /// </summary>
        /// <param name="objList"></param>
        /// <returns></returns>
        public DataTable GetWhsPtData(List<WhsInfo> objList)
        {
            // Returns the storage positions (code, name, remark, validity, type, ERP id and the
            // parent warehouse's ERP id) that belong to the warehouses listed, joining each
            // product's position table to Stock.
            DataTable ds = new DataTable();
            string sql = string.Empty;
            string where = string.Empty;
            StringBuilder codeWhere = new StringBuilder();
            int num = 0;
            foreach (WhsInfo model in objList)
            {
                num++;
                // Only WhsCode is read from each WhsInfo; two entries with the same code simply
                // add two placeholders with equal values, which an IN list accepts.
                this.Db.AddParameter(string.Format("@WhsCode{0}", num), model.WhsCode);
                codeWhere.AppendFormat("@WhsCode{0},", num);
            }

            // These branches are separate if statements rather than else-if; Product holds one
            // value, so at most one of them runs. Direct, cosun and tg have no branch here, which
            // leaves sql empty for them.
            if (DefaultSetting.Product == ERPProduct.diantuan)
            {
                // Each template ends with AND {0}, so the inserted text starts with the column
                // test and carries no AND of its own. WhsPtType comes from IsDefault for diantuan;
                // the other products return a constant 0.
                sql = @" SELECT pt.UserCode AS PositonCode,pt.FullName AS PositonName,'' AS Remark,pt.deleted AS IsValid,IsDefault AS WhsPtType,CargoID AS ErpID,s.Kid AS WhsErpID FROM dbo.CargoType pt
	                        INNER JOIN dbo.Stock s ON pt.KtypeID = s.typeId 
	                        WHERE pt.deleted = 0 AND {0}";
                where += string.Format(@" s.UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            if (DefaultSetting.Product == ERPProduct.jshcddll)
            {
                // jshcddll positions come from sltype joined to Stock on ktypeid, and the list is
                // compared with the warehouse's kusercode.
                sql = @" SELECT pt.slusercode AS PositonCode,pt.slfullname AS PositonName,isnull(pt.slcomment,'') AS Remark,pt.isStop AS IsValid,0 AS WhsPtType,pt.sltypeid AS ErpID,s.ktypeid AS WhsErpID FROM dbo.sltype pt
	                        INNER JOIN dbo.Stock s ON pt.ktypeid = s.ktypeid 
                            WHERE pt.deleted = 0 AND {0}";
                where += string.Format(@" s.kusercode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            if (DefaultSetting.Product == ERPProduct.jfg || DefaultSetting.Product == ERPProduct.zgjt)
            {
                // Because the WHERE keeps only rows with pt.deleted = 0, the CASE yields the
                // string 0 for IsValid on every returned row.
                sql = @" SELECT pt.UserCode AS PositonCode,pt.FullName AS PositonName,isnull(pt.Comment,'') AS Remark,case when pt.deleted = 1 then '1' else '0' end AS IsValid,0 AS WhsPtType,pt.Rec AS ErpID,s.Rec AS WhsErpID FROM dbo.Position pt
	                        INNER JOIN dbo.Stock s ON pt.KtypeID = s.typeId 
	                        WHERE pt.deleted = 0 AND {0}";
                where += string.Format(@" s.UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            if (DefaultSetting.Product == ERPProduct.yonghaiguan)
            {
                // yonghaiguan positions come from klocation joined on KRec = Rec, and only
                // positions whose soncount is 0 are returned.
                sql = @" SELECT pt.UserCode AS PositonCode,pt.FullName AS PositonName,isnull(pt.Comment,'') AS Remark,pt.deleted AS IsValid,0 AS WhsPtType,pt.Rec AS ErpID,s.Rec AS WhsErpID FROM dbo.klocation pt
	                        INNER JOIN dbo.Stock s ON pt.KRec = s.Rec 
	                        WHERE pt.deleted = 0 and pt.soncount = 0 AND {0} ";
                where += string.Format(@" s.UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            // Runs the assembled statement; the parameters it names were all added to Db in the
            // loop above.
            return Db.ExecuteSQL(string.Format(sql, where));
        }
        /// <summary>
        /// 库位数据
        /// </summary>
        /// <param name="objList"></param>
        /// <returns></returns>
        public DataTable GetWhsPtData4Auto(List<string> objList)
        {
            // Runs the same position queries as GetWhsPtData but takes plain strings instead of
            // WhsInfo objects, numbering them @WhsCode1 onward in the same way.
            DataTable ds = new DataTable();
            string sql = string.Empty;
            string where = string.Empty;
            StringBuilder codeWhere = new StringBuilder();
            int num = 0;
            foreach (string model in objList)
            {
                num++;
                this.Db.AddParameter(string.Format("@WhsCode{0}", num), model);
                codeWhere.AppendFormat("@WhsCode{0},", num);
            }
            if (DefaultSetting.Product == ERPProduct.diantuan)
            {
                sql = @" SELECT pt.UserCode AS PositonCode,pt.FullName AS PositonName,'' AS Remark,pt.deleted AS IsValid,IsDefault AS WhsPtType,CargoID AS ErpID,s.Kid AS WhsErpID FROM dbo.CargoType pt
	                        INNER JOIN dbo.Stock s ON pt.KtypeID = s.typeId 
	                        WHERE pt.deleted = 0 AND {0}";
                where += string.Format(@" s.UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            if (DefaultSetting.Product == ERPProduct.jshcddll)
            {
                // jshcddll still compares the entries with the warehouse's kusercode here.
                sql = @" SELECT pt.slusercode AS PositonCode,pt.slfullname AS PositonName,isnull(pt.slcomment,'') AS Remark,pt.isStop AS IsValid,0 AS WhsPtType,pt.sltypeid AS ErpID,s.ktypeid AS WhsErpID FROM dbo.sltype pt
	                        INNER JOIN dbo.Stock s ON pt.ktypeid = s.ktypeid 
                            WHERE pt.deleted = 0 AND {0}";
                where += string.Format(@" s.kusercode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            if (DefaultSetting.Product == ERPProduct.jfg || DefaultSetting.Product == ERPProduct.zgjt)
            {
                // For jfg and zgjt the IN list tests pt.Rec, so for these products the entries
                // identify positions directly rather than their warehouses.
                sql = @" SELECT pt.UserCode AS PositonCode,pt.FullName AS PositonName,isnull(pt.Comment,'') AS Remark,case when pt.deleted = 1 then '1' else '0' end AS IsValid,0 AS WhsPtType,pt.Rec AS ErpID,s.Rec AS WhsErpID FROM dbo.Position pt
	                        INNER JOIN dbo.Stock s ON pt.KtypeID = s.typeId 
	                        WHERE pt.deleted = 0 AND {0}";
                where += string.Format(@" pt.Rec IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            if (DefaultSetting.Product == ERPProduct.yonghaiguan)
            {
                // yonghaiguan compares the entries with the warehouse's UserCode, as in
                // GetWhsPtData.
                sql = @" SELECT pt.UserCode AS PositonCode,pt.FullName AS PositonName,isnull(pt.Comment,'') AS Remark,pt.deleted AS IsValid,0 AS WhsPtType,pt.Rec AS ErpID,s.Rec AS WhsErpID FROM dbo.klocation pt
	                        INNER JOIN dbo.Stock s ON pt.KRec = s.Rec 
	                        WHERE pt.deleted = 0 and pt.soncount = 0 AND {0} ";
                where += string.Format(@" s.UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            return Db.ExecuteSQL(string.Format(sql, where));
        }


        //更新仓库本地数据
        public void UpdateWhsData(List<WhsInfo> listWhsModel, int tag)
        {
            // Writes tag into the sync flag of each listed warehouse, using the same flag column
            // that GetWhsList reads for that product: UpFlag, or WdSyncFlag for diantuan.
            string sql = string.Empty;
            string param = string.Empty;

            StringBuilder codeWhere = new StringBuilder();
            int num = 0;
            // For two warehouses the loop binds @WhsCode1 and @WhsCode2 to their WhsCode values
            // and builds the list @WhsCode1,@WhsCode2, after trimming.
            foreach (WhsInfo model in listWhsModel)
            {
                num++;
                this.Db.AddParameter(string.Format("@WhsCode{0}", num), model.WhsCode);
                codeWhere.AppendFormat("@WhsCode{0},", num);
            }
            // The Direct and jshcddll template already has a WHERE condition, so its clause begins
            // with AND; the other templates put the clause straight after WHERE.
            if (DefaultSetting.Product == ERPProduct.Direct || DefaultSetting.Product == ERPProduct.jshcddll)
            {
                sql = @" UPDATE dbo.Stock SET UpFlag = {1} WHERE ktypeid <> '00000' {0} ";
                param += string.Format(@" AND kusercode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.diantuan)
            {
                // diantuan updates WdSyncFlag, the column GetWhsList reads back as UpFlag for this
                // product.
                sql = @" UPDATE dbo.Stock SET WdSyncFlag = {1} WHERE {0} ";
                param += string.Format(@"  UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.cosun || DefaultSetting.Product == ERPProduct.tg || DefaultSetting.Product == ERPProduct.jfg || DefaultSetting.Product == ERPProduct.zgjt || DefaultSetting.Product == ERPProduct.yonghaiguan)
            {
                // cosun, tg, jfg, zgjt and yonghaiguan share one statement that sets Stock.UpFlag,
                // matched by UserCode.
                sql = @" UPDATE dbo.Stock SET UpFlag = {1} WHERE {0} ";
                param += string.Format(@"  UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            // Two slots are filled here: {0} with the code filter and {1} with tag written as an
            // integer literal. With tag 1 and two cosun codes the text reads UPDATE dbo.Stock SET
            // UpFlag = 1 WHERE UserCode IN (@WhsCode1,@WhsCode2).
            this.Db.ExecuteNonQuerySQL(string.Format(sql, param, tag));
        }

        //更新库位本地数据
        public void UpdateWhsPtData(List<WhsPtInfo> listWhsModel, int tag)
        {
            // Sets the flag on storage positions matched by their PositonCode, writing to the same
            // position table that each product reads in GetWhsPtData.
            string sql = string.Empty;
            string param = string.Empty;

            StringBuilder codeWhere = new StringBuilder();
            int num = 0;
            foreach (WhsPtInfo model in listWhsModel)
            {
                num++;
                // The @WhsPtCode prefix keeps these names apart from the @WhsCode names used by
                // the warehouse methods, numbered from 1 in the same way.
                this.Db.AddParameter(string.Format("@WhsPtCode{0}", num), model.PositonCode);
                codeWhere.AppendFormat("@WhsPtCode{0},", num);
            }
            // Only jshcddll, diantuan, jfg, zgjt and yonghaiguan are handled; jshcddll flags
            // sltype rows by slusercode, while the others match on UserCode.
            if (DefaultSetting.Product == ERPProduct.jshcddll)
            {
                sql = @" UPDATE dbo.sltype SET UpFlag = {1} WHERE {0} ";
                param += string.Format(@" slusercode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.diantuan)
            {
                // diantuan flags CargoType rows through WdSyncFlag, matching the column used for
                // its warehouses.
                sql = @" UPDATE dbo.CargoType SET WdSyncFlag = {1} WHERE {0} ";
                param += string.Format(@"  UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.jfg || DefaultSetting.Product == ERPProduct.zgjt)
            {
                // jfg and zgjt flag rows in Position, the table GetWhsPtData reads for them.
                sql = @" UPDATE dbo.Position SET UpFlag = {1} WHERE {0} ";
                param += string.Format(@"  UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.yonghaiguan)
            {
                // yonghaiguan flags rows in klocation.
                sql = @" UPDATE dbo.klocation SET UpFlag = {1} WHERE {0} ";
                param += string.Format(@"  UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            // Uses the same two-slot format as UpdateWhsData: {0} takes the code filter and {1}
            // the integer tag.
            this.Db.ExecuteNonQuerySQL(string.Format(sql, param, tag));
        }
        #endregion


        #region 序列号
        /// <summary>
        /// 获取仓库序列号数据
        /// </summary>
        /// <param name="objList"></param>
        /// <returns></returns>
        public DataTable GetSerialNumData(List<string> objList, int stockType)
        {
            // Returns the serial numbers held in the listed warehouses with their warehouse,
            // goods, SKU and position details, ordered by warehouse id.
            DataTable ds = new DataTable();
            string sql = string.Empty;
            string where = string.Empty;
            StringBuilder codeWhere = new StringBuilder();
            int num = 0;
            foreach (string model in objList)
            {
                num++;
                // Numbered from @WhsCode1 as in the other list methods; templates that repeat {0}
                // reuse the same names in each place.
                this.Db.AddParameter(string.Format("@WhsCode{0}", num), model);
                codeWhere.AppendFormat("@WhsCode{0},", num);
            }

            // Direct has no positions, so WhsPTErpID and WhsPtName are empty strings. Its SKU id
            // is ptypeid followed by _0_, so ptypeid 00123 gives 00123_0_.
            if (DefaultSetting.Product == ERPProduct.Direct)
            {
                sql = @" SELECT gs.snNO AS SerialNum,s.kfullname AS WhsName,s.ktypeid AS WhsErpID,p.ptypeid+'_0_' AS SKUErpID,
		                        p.pfullname GoodsName,p.ptypeid AS GoodsErpID,'' AS WhsPTErpID,'' AS WhsPtName,'' AS Remark FROM Sn_GoodsSerial gs 
	                        INNER JOIN dbo.Stock s ON s.ktypeid = gs.ktypeid 
	                        INNER JOIN ptype p ON p.ptypeid = gs.ptypeid  
                            Where s.ktypeid <> '00000' {0} 
	                        ORDER BY s.ktypeid ";
                where += string.Format(@"  AND s.kusercode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.jshcddll)
            {
                // jshcddll adds positions from sltype through a LEFT JOIN, so serials with no
                // Sltypeid still appear, with null position columns.
                sql = @" SELECT gs.snNO AS SerialNum,s.kfullname AS WhsName,s.ktypeid AS WhsErpID,p.ptypeid+'_0_' AS SKUErpID,
		                        p.pfullname GoodsName,p.ptypeid AS GoodsErpID,pt.sltypeid AS WhsPTErpID,pt.slfullname AS WhsPtName,'' AS Remark FROM Sn_GoodsSerial gs 
	                        INNER JOIN dbo.Stock s ON s.ktypeid = gs.ktypeid 
	                        INNER JOIN ptype p ON p.ptypeid = gs.ptypeid 
	                        LEFT JOIN sltype pt ON gs.Sltypeid = pt.sltypeid 
                            Where s.ktypeid <> '00000' {0} 
	                        ORDER BY s.ktypeid ";
                where += string.Format(@"  AND s.kusercode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.diantuan)
            {
                // diantuan splits serials into three UNION ALL groups: Iscombined 1 takes its item
                // from CustomReferenceValue by id, Iscombined 0 from xw_SelfData by _Id, and
                // ItemID 0 uses Pid alone as the SKU. Item SKUs join Pid, customitemfrom, item id
                // and baseUnitId with underscores, so 15, 1, 7 and 2 give 15_1_7_2. Only State 1
                // serials are included; {0} repeats in each group, and the final ORDER BY sorts
                // the combined result.
                sql = @"
                         SELECT Serial AS SerialNum,s.FullName AS WhsName,s.Kid AS WhsErpID,CONVERT(VARCHAR,Pid)+'_'+CONVERT(VARCHAR,customitemfrom)+'_'+CONVERT(VARCHAR,crv.id)+'_'+CONVERT(VARCHAR,p.baseUnitId) AS SKUErpID,
		                        p.FullName AS GoodsName,p.Pid AS GoodsErpID,pt.CargoID AS WhsPTErpID,pt.FullName AS WhsPtName,'' AS Remark FROM dbo.gp_CruPtypeSerial gs
		                        INNER JOIN ptype p ON p.typeId = gs.PtypeID
	                        INNER JOIN CustomReferenceValue crv ON p.customitemid = crv.itemsid AND gs.ItemID = crv.id 
	                        INNER JOIN dbo.Stock s ON s.typeId = gs.KtypeID 
	                        LEFT JOIN dbo.CargoType pt ON gs.CargoID = pt.CargoID
	                        WHERE gs.Iscombined = 1 AND gs.State = 1 {0}
                        UNION ALL 
                        SELECT Serial AS SerialNum,s.FullName AS WhsName,s.Kid AS WhsErpID,CONVERT(VARCHAR,Pid)+'_'+CONVERT(VARCHAR,customitemfrom)+'_'+CONVERT(VARCHAR,crv._Id)+'_'+CONVERT(VARCHAR,p.baseUnitId) AS SKUErpID,
		                        p.FullName AS GoodsName,p.Pid AS GoodsErpID,pt.CargoID AS WhsPTErpID,pt.FullName AS WhsPtName,'' AS Remark FROM dbo.gp_CruPtypeSerial gs
		                        INNER JOIN ptype p ON p.typeId = gs.PtypeID
	                        INNER JOIN xw_SelfData crv ON p.customitemid = crv.DataTypeId AND gs.ItemID = crv.[_Id] AND crv.ParTypeId <> 'root'
	                        INNER JOIN dbo.Stock s ON s.typeId = gs.KtypeID 
	                        LEFT JOIN dbo.CargoType pt ON gs.CargoID = pt.CargoID
	                        WHERE gs.Iscombined = 0 AND gs.State = 1 {0}
                        UNION ALL
                        SELECT Serial AS SerialNum,s.FullName AS WhsName,s.Kid AS WhsErpID,CONVERT(VARCHAR,p.Pid) AS SKUErpID,
		                        p.FullName AS GoodsName,p.Pid AS GoodsErpID,pt.CargoID AS WhsPTErpID,pt.FullName AS WhsPtName,'' AS Remark FROM dbo.gp_CruPtypeSerial gs
		                        INNER JOIN ptype p ON p.typeId = gs.PtypeID
	                        INNER JOIN dbo.Stock s ON s.typeId = gs.KtypeID 
	                        LEFT JOIN dbo.CargoType pt ON gs.CargoID = pt.CargoID
	                        WHERE gs.ItemID = 0 AND gs.State = 1 {0}
	                        ORDER BY s.Kid
                        ";
                where += string.Format(@"  AND s.UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.jfg || DefaultSetting.Product == ERPProduct.zgjt)
            {
                // jfg and zgjt take position columns from Position rows joined through the
                // warehouse's typeId, and the SKU id is simply the goods Rec.
                sql = @" SELECT gs.SN AS SerialNum,s.FullName AS WhsName,s.Rec AS WhsErpID,p.Rec AS SKUErpID,
                                p.FullName GoodsName,p.Rec AS GoodsErpID,pt.Rec AS WhsPTErpID,pt.FullName AS WhsPtName,'' AS Remark FROM GoodsStocksSN gs 
                            INNER JOIN dbo.Stock s ON s.typeid = gs.KtypeId 
                            INNER JOIN dbo.Position pt ON pt.KtypeID = s.typeId 
                            INNER JOIN ptype p ON p.typeid = gs.PtypeId  
                            Where s.typeId <> '00000' {0} 
	                        ORDER BY s.ktypeid ";
                where += string.Format(@"  AND s.UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.yonghaiguan)
            {
                // yonghaiguan reads snlist, joins positions through GRec with a LEFT JOIN, and
                // returns the serial's own Comment as Remark.
                sql = @" SELECT gs.SN AS SerialNum,s.FullName AS WhsName,s.Rec AS WhsErpID,p.Rec AS SKUErpID,
                                p.FullName GoodsName,p.Rec AS GoodsErpID,pt.Rec AS WhsPTErpID,pt.FullName AS WhsPtName,gs.Comment AS Remark FROM snlist gs 
                            INNER JOIN dbo.Stock s ON s.Rec = gs.KRec 
                            LEFT JOIN dbo.klocation pt ON pt.Rec = gs.GRec
                            INNER JOIN ptype p ON p.Rec = gs.Prec  
                            Where s.typeId <> '00000' {0} 
	                        ORDER BY s.typeid ";
                where += string.Format(@"  AND s.UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            // A product with no branch here, such as cosun or tg, leaves sql empty.
            return Db.ExecuteSQL(string.Format(sql, where));
        }

        /// <summary>
        /// 查询库存里面的数据 根据仓库
        /// </summary>
        /// <param name="objList"></param>
        /// <returns></returns>
        public List<string> GetStockByWhsCode(List<string> objList)
        {
            // Returns one key string per stock line in the listed warehouses, built by
            // concatenating the warehouse id, goods id and SKU id, plus the position id for
            // jshcddll; GetStockByStockID filters its rows on matching concatenations.
            DataTable ds = new DataTable();
            string sql = string.Empty;
            string where = string.Empty;
            List<string> pyGuidLst = new List<string>();
            StringBuilder codeWhere = new StringBuilder();
            int num = 0;
            foreach (string model in objList)
            {
                num++;
                // Numbered from @WhsCode1 as in the other list methods.
                this.Db.AddParameter(string.Format("@WhsCode{0}", num), model);
                codeWhere.AppendFormat("@WhsCode{0},", num);
            }

            // For Direct the SQL itself branches on sysdata TRADEVERSION. When it equals 4, keys
            // come from GoodsStocks lines, with Kwtypeid appended to the SKU when a
            // GoodsStocksKwDetail row exists. Warehouse K1 and goods P1 with no Kwtypeid give
            // K1P1P1_0_, the goods id appearing twice because the SKU id repeats it.
            if (DefaultSetting.Product == ERPProduct.Direct)
            {
                // Otherwise every leaf goods is CROSS JOINed with every warehouse whose UpFlag is
                // 1, so a goods with no stock row in a warehouse still yields a key, and GROUP BY
                // folds duplicate keys into one. The {0} inside the -- comment lines is filled by
                // string.Format too but stays commented out.
                sql = @"  IF (SELECT SubValue FROM dbo.sysdata WHERE SubName='TRADEVERSION') = 4
	                            SELECT Whs.ktypeid + gs.ptypeid + CASE WHEN gskd.Kwtypeid IS NULL THEN gs.PtypeId+'_0_' ELSE gs.PtypeId+'_0_'+gskd.Kwtypeid END AS StockID FROM dbo.GoodsStocks gs 
	                            LEFT JOIN GoodsStocksKwDetail gskd ON gskd.GOODSORDERID = gs.GOODSORDERID
	                            INNER JOIN dbo.Stock Whs ON Whs.ktypeid = gs.KtypeId 
                                Where gs.ktypeid <> '00000' {0} 
                             ELSE
                             BEGIN
	                            --SELECT s.ktypeid AS WhsErpID,gs.ptypeid AS GoodsErpID,gs.PtypeId+'_0_' AS Sku_ErpID,'' AS Position_ErpID,SUM(Qty) AS Qty FROM dbo.GoodsStocks gs 
		                        --    INNER JOIN dbo.Stock s ON s.ktypeid = gs.KtypeId  
                                --Where gs.ktypeid <> '00000' {0} 
                               -- GROUP BY s.ktypeid,gs.ptypeid,gs.PtypeId+'_0_' 
                                       SELECT WhsErpID + GoodsErpID + Sku_ErpID AS StockID FROM(
                                    SELECT
                                    CASE WHEN kw.Kwtypeid IS NULL THEN Whs.ktypeid ELSE WhsKw.ktypeid END AS WhsErpID,
                                    CASE WHEN ( CASE WHEN kw.Kwtypeid IS NULL THEN Stocks.Qty ELSE kw.Qty END) IS NULL THEN 0 ELSE (CASE WHEN kw.Kwtypeid IS NULL THEN Stocks.Qty ELSE kw.Qty END) END AS Qty,
                                    Goods.ptypeid GoodsErpID,
                                    Goods.PtypeId+'_0_'+isnull(kw.Kwtypeid,'') AS Sku_ErpID
                                    FROM
                                    dbo.ptype AS Goods
                                    CROSS JOIN dbo.Stock AS Whs
                                    LEFT JOIN dbo.GoodsStocks AS Stocks ON Goods.ptypeid = Stocks.PtypeId AND Stocks.KtypeId = Whs.ktypeid
                                    LEFT JOIN dbo.GoodsStocksKwDetail AS kw ON Stocks.PtypeId = kw.Ptypeid AND Stocks.KtypeId = kw.KtypeId
                                    LEFT JOIN dbo.Stock AS WhsKw ON kw.KtypeId = WhsKw.ktypeid AND WhsKw.deleted = 0
                                    WHERE Goods.leveal<>0 AND Goods.deleted=0 AND Whs.ksonnum = 0 AND Whs.UpFlag = 1  AND Whs.deleted = 0 AND Goods.Ptypetype = 0 {0}) T
                                    GROUP BY GoodsErpID,Sku_ErpID,WhsErpID
                             END  
                           ";
                where += string.Format(@"  AND whs.kusercode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.jshcddll)
            {
                // Under TRADEVERSION 4 the jshcddll key adds a position id taken from
                // KWGoodsStocksSL when present, none when only a Kwtypeid exists, or else from
                // GoodsStocksSL; ISNULL turns a missing position into an empty string so the
                // concatenated key is not null. Otherwise keys come from GoodsStocks lines split
                // by GoodsStocksSL positions and paired with GoodsStocksKwDetail rows on goods,
                // warehouse, position and order id.
                sql = @"  IF (SELECT SubValue FROM dbo.sysdata WHERE SubName='TRADEVERSION') = 4
                                 SELECT T.WhsErpID + T.GoodsErpID + T.Sku_ErpID + ISNULL(T.Position_ErpID,'') AS StockID  FROM (   
	                            SELECT Whs.ktypeid AS WhsErpID,gs.ptypeid AS GoodsErpID,
                                CASE WHEN gskd.Kwtypeid IS NULL THEN gs.PtypeId+'_0_' ELSE gs.PtypeId+'_0_'+gskd.Kwtypeid END AS Sku_ErpID,
                                CASE WHEN gdkdsl.SLtypeid IS NOT NULL THEN ptkw.sltypeid WHEN gdkdsl.SLtypeid IS NULL AND gskd.Kwtypeid IS NOT NULL THEN null
                                WHEN gssl.SLtypeid IS NOT NULL THEN pt.sltypeid ELSE NULL END AS Position_ErpID, 
                                CASE WHEN gdkdsl.SLtypeid IS NOT NULL THEN gdkdsl.Qty WHEN gdkdsl.SLtypeid IS NULL AND gskd.Kwtypeid IS NOT NULL THEN gskd.Qty
                                WHEN gssl.SLtypeid IS NOT NULL THEN gssl.Qty ELSE gs.Qty END AS Qty 
                                FROM dbo.GoodsStocks gs  
                                LEFT JOIN dbo.GoodsStocksSL gssl ON gssl.GOODSORDERID = gs.GOODSORDERID
                                LEFT JOIN dbo.GoodsStocksKwDetail gskd ON gskd.GOODSORDERID = gs.GOODSORDERID
                                LEFT JOIN dbo.KWGoodsStocksSL gdkdsl ON gdkdsl.KWGOODSORDERID = gskd.KWGOODSORDERID
                                INNER JOIN dbo.Stock Whs ON Whs.ktypeid = gs.KtypeId 
                                LEFT JOIN sltype pt ON gssl.Sltypeid = pt.sltypeid
                                LEFT JOIN sltype ptkw ON gdkdsl.SLtypeid = ptkw.sltypeid
                                Where gs.ktypeid <> '00000' {0} 
                                 ) T
                             ELSE
                             BEGIN
                                SELECT 
                                    ISNULL(AllStock.ktypeid,'') +  AllStock.ptypeid + AllStock.PtypeId+'_0_'+isnull(AllStock.Kwtypeid,'') + ISNULL(AllStock.sltypeid,'') AS StockID 
                                     FROM (
	                                    SELECT 
	                                    CASE WHEN isnull(kw.Kwtypeid,'') = 0 THEN ISNULL(Stocks.ptypeid,'') ELSE ISNULL(kw.ptypeid,0) END AS Ptypeid,
	                                    CASE WHEN isnull(kw.Kwtypeid,'') = 0 THEN ISNULL(Stocks.KtypeId,'') ELSE ISNULL(kw.KtypeId,0) END AS KtypeId,
	                                    CASE WHEN isnull(kw.Kwtypeid,'') = 0 THEN ISNULL(Stocks.sltypeid,'') ELSE ISNULL(kw.sltypeid,0) END AS sltypeid,
	                                    kw.kwtypeid,
	                                    CASE WHEN isnull(kw.Kwtypeid,'') = 0 THEN ISNULL(Stocks.Qty,0) ELSE ISNULL(kw.Qty,0) END AS Qty  FROM (
		                                    SELECT gs.ptypeid,gs.KtypeId,isnull(gsde.sltypeid,'') sltypeid,
			                                       CASE WHEN isnull(gsde.sltypeid,'') = '' then gs.qty ELSE gsde.qty END qty,gs.GOODSORDERID,btypeid,BuyDate 
			                                     FROM dbo.GoodsStocks gs 
			                                     LEFT JOIN GoodsStocksSL gsde ON gs.GOODSORDERID = gsde.GOODSORDERID
			                                     INNER JOIN Stock whs ON whs.ktypeid = gs.KtypeId 
			                                     INNER JOIN dbo.ptype Goods ON gs.PtypeId = Goods.ptypeid 
                                                 WHERE Goods.leveal<>0 AND Goods.deleted=0 AND Goods.Ptypetype = 0 {0}
			                                     ) Stocks 
			                                    LEFT JOIN (
			                                      SELECT GOODSORDERID,gsd.ptypeid,gsd.ktypeid,kwtypeid,
			                                      CASE WHEN isnull(gsdl.sltypeid,'') = '' THEN gsd.qty ELSE gsdl.qty END qty,
				                                     gsd.Total/gsd.Qty * CASE WHEN isnull(gsdl.sltypeid,'') = '' THEN gsd.qty ELSE gsdl.qty END total,isnull(gsdl.sltypeid,'') sltypeid 
				                                     FROM GoodsStocksKwDetail gsd
				                                     LEFT JOIN KWGoodsStocksSL gsdl ON gsd.kwGOODSORDERID = gsdl.kwGOODSORDERID 
				                                     INNER JOIN Stock whs ON whs.ktypeid = gsd.KtypeId
				                                     INNER JOIN dbo.ptype Goods ON gsd.PtypeId = Goods.ptypeid
                                                     WHERE Goods.leveal<>0 AND Goods.deleted=0 AND Goods.Ptypetype = 0 {0} 
			                                    ) AS kw ON Stocks.PtypeId = kw.Ptypeid AND Stocks.KtypeId = kw.KtypeId AND Stocks.sltypeid = kw.sltypeid AND kw.GOODSORDERID = Stocks.GOODSORDERID
                                    ) AllStock 
                             END  
                           ";
                where += string.Format(@"  AND whs.kusercode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.diantuan)
            {
                where += string.Format(@"  AND s.UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.cosun)
            {
                // cosun builds the key from Rec values: warehouse Rec, goods Rec and a SKU of
                // goods Rec, ColorID and SizeId joined by hyphens. Warehouse 5, goods 12, colour 3
                // and size 7 give SKU 12-3-7 and key 51212-3-7. CONVERT(VARCHAR(20)) cuts each
                // part to 20 characters, and only goods with UpFlag 1 in warehouses whose parid is
                // not 0 are included.
                string tempsql = string.Empty;

                tempsql = @" SELECT CONVERT(VARCHAR(20),T.WhsErpID) +  CONVERT(VARCHAR(20),T.GoodsErpID) + CONVERT(VARCHAR(20),T.Sku_ErpID) AS StockID FROM (
                            SELECT s.Rec AS WhsErpID, p.Rec AS GoodsErpID, CONVERT(VARCHAR(24),p.Rec,113) + '-' + CONVERT(VARCHAR(24),gsdetail.ColorID,113) + '-' + CONVERT(VARCHAR(24),gsdetail.SizeId,113)  AS Sku_ErpID, '' AS Position_ErpID,gsdetail.Qty FROM goodsstocks gs
	                            INNER JOIN dbo.goodsstockdetail gsdetail ON gs.OrderId = gsdetail.OrderId
                                INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
                                INNER JOIN dbo.Stock s ON gs.KTypeID = s.typeId
                                WHERE p.UpFlag = 1 AND s.parid<> '0' {0}
                           ) T
                        ";
                where += string.Format(@"  AND s.UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
                // The template is copied into sql so the shared Format call after the branches
                // fills its {0}.
                sql = tempsql;
            }
            else if (DefaultSetting.Product == ERPProduct.tg)
            {
                string tempsql = string.Empty;

                // tg builds its keys with the same query as cosun.
                tempsql = @" SELECT CONVERT(VARCHAR(20),T.WhsErpID) +  CONVERT(VARCHAR(20),T.GoodsErpID) + CONVERT(VARCHAR(20),T.Sku_ErpID) AS StockID FROM (
                            SELECT s.Rec AS WhsErpID, p.Rec AS GoodsErpID, CONVERT(VARCHAR(24),p.Rec,113) + '-' + CONVERT(VARCHAR(24),gsdetail.ColorID,113) + '-' + CONVERT(VARCHAR(24),gsdetail.SizeId,113)  AS Sku_ErpID, '' AS Position_ErpID,gsdetail.Qty FROM goodsstocks gs
	                            INNER JOIN dbo.goodsstockdetail gsdetail ON gs.OrderId = gsdetail.OrderId
                                INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
                                INNER JOIN dbo.Stock s ON gs.KTypeID = s.typeId
                                WHERE p.UpFlag = 1 AND s.parid<> '0' {0}
                            ) T
                        ";

                where += string.Format(@"  AND s.UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
                sql = tempsql;
            }
            else if (DefaultSetting.Product == ERPProduct.jfg || DefaultSetting.Product == ERPProduct.zgjt)
            {
                string tempsql = string.Empty;

                // jfg and zgjt also use the cosun key query, so their keys have the same
                // Rec-and-hyphen form.
                tempsql = @" SELECT CONVERT(VARCHAR(20),T.WhsErpID) +  CONVERT(VARCHAR(20),T.GoodsErpID) + CONVERT(VARCHAR(20),T.Sku_ErpID) AS StockID FROM (
                            SELECT s.Rec AS WhsErpID, p.Rec AS GoodsErpID, CONVERT(VARCHAR(24),p.Rec,113) + '-' + CONVERT(VARCHAR(24),gsdetail.ColorID,113) + '-' + CONVERT(VARCHAR(24),gsdetail.SizeId,113)  AS Sku_ErpID, '' AS Position_ErpID,gsdetail.Qty FROM goodsstocks gs
	                            INNER JOIN dbo.goodsstockdetail gsdetail ON gs.OrderId = gsdetail.OrderId
                                INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
                                INNER JOIN dbo.Stock s ON gs.KTypeID = s.typeId
                                WHERE p.UpFlag = 1 AND s.parid<> '0' {0}
                           ) T
                        ";

                where += string.Format(@"  AND s.UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
                sql = tempsql;
            }
            // Runs the query and collects StockID from each row as text; DBNull.ToString() gives
            // an empty string, so a null key arrives as an empty entry.
            foreach (DataRow dr in Db.ExecuteSQL(string.Format(sql, where)).Rows)
            {
                pyGuidLst.Add(dr["StockID"].ToString());
            }
            return pyGuidLst;
        }

        /// <summary>
        /// 查询序列号是否存在
        /// </summary>
        /// <param name="serial"></param>
        /// <param name="stockType"></param>
        /// <returns></returns>
        public bool CheckSerialIsExist(string serial, int stockType)
        {
            // stockType 3 checks FactGoodsStocksSN and any other value checks GoodsStocksSN; the
            // serial is bound as @SN rather than written into the text.
            string sql = string.Empty;
            if (stockType == 3)
            {
                sql = " select sn from [FactGoodsStocksSN] where sn = @SN ";
            }
            else
            {
                sql = " select sn from GoodsStocksSN where sn = @SN ";
            }
            this.Db.AddParameter("@SN", serial);
            // Only the first row is read: no row means false, and a returned row counts as found
            // when its sn value is not null.
            var result = Db.SelectFirstRow(sql);
            if (result == null)
                return false;
            else
                return result["sn"] == null ? false : true;
        }


        /// <summary>
        /// 查询库存里面的数据 根据
        /// </summary>
        /// <param name="objList"></param>
        /// <returns></returns>
        public DataTable GetStockByStockID(List<string> objList, int stockType)
        {
            // Returns stock quantity rows (warehouse, goods, SKU, position and Qty) whose
            // concatenated key appears in objList, the keys having the same form as those
            // GetStockByWhsCode produces.
            DataTable ds = new DataTable();
            string sql = string.Empty;
            string where = string.Empty;
            StringBuilder codeWhere = new StringBuilder();
            int num = 0;
            foreach (string model in objList)
            {
                num++;
                // Each entry is a full stock key rather than a warehouse code, even though the
                // placeholders keep the @WhsCode prefix.
                this.Db.AddParameter(string.Format("@WhsCode{0}", num), model);
                codeWhere.AppendFormat("@WhsCode{0},", num);
            }

            // Here the filter text is just IN (...) with no column of its own, because each Direct
            // template ends with the key expression right before {0}; the text then reads, for
            // example, ... END IN (@WhsCode1,@WhsCode2).
            if (DefaultSetting.Product == ERPProduct.Direct)
            {
                // Under TRADEVERSION 4 the quantity comes from GoodsStocksKwDetail when a Kwtypeid
                // row exists and from GoodsStocks otherwise. In the other branch the
                // goods-by-warehouse cross join is summed per key inside K and only then filtered,
                // so a key with no stock reports Qty 0.
                sql = @"  IF (SELECT SubValue FROM dbo.sysdata WHERE SubName='TRADEVERSION') = 4
	                            SELECT Whs.ktypeid AS WhsErpID,gs.ptypeid AS GoodsErpID,
                                CASE WHEN gskd.Kwtypeid IS NULL THEN gs.PtypeId+'_0_' ELSE gs.PtypeId+'_0_'+gskd.Kwtypeid END AS Sku_ErpID,
                                '' AS Position_ErpID,CASE WHEN gskd.Kwtypeid IS NOT NULL THEN gskd.Qty ELSE gs.Qty END AS Qty FROM dbo.GoodsStocks gs 
	                            LEFT JOIN GoodsStocksKwDetail gskd ON gskd.GOODSORDERID = gs.GOODSORDERID
	                            INNER JOIN dbo.Stock Whs ON Whs.ktypeid = gs.KtypeId 
                                Where gs.ktypeid <> '00000' AND Whs.ktypeid + gs.ptypeid + CASE WHEN gskd.Kwtypeid IS NULL THEN gs.PtypeId+'_0_' ELSE gs.PtypeId+'_0_'+gskd.Kwtypeid END {0} 
                             ELSE
                             BEGIN
	                            --SELECT s.ktypeid AS WhsErpID,gs.ptypeid AS GoodsErpID,gs.PtypeId+'_0_' AS Sku_ErpID,'' AS Position_ErpID,SUM(Qty) AS Qty FROM dbo.GoodsStocks gs 
		                        --    INNER JOIN dbo.Stock s ON s.ktypeid = gs.KtypeId  
                                --Where gs.ktypeid <> '00000' {0} 
                               -- GROUP BY s.ktypeid,gs.ptypeid,gs.PtypeId+'_0_' 
                                       SELECT * FROM (
                                        SELECT GoodsErpID,WhsErpID,SUM(Qty)AS Qty,Sku_ErpID,'' AS Position_ErpID FROM(
                                            SELECT
                                            CASE WHEN kw.Kwtypeid IS NULL THEN Whs.ktypeid ELSE WhsKw.ktypeid END AS WhsErpID,
                                            CASE WHEN ( CASE WHEN kw.Kwtypeid IS NULL THEN Stocks.Qty ELSE kw.Qty END) IS NULL THEN 0 ELSE (CASE WHEN kw.Kwtypeid IS NULL THEN Stocks.Qty ELSE kw.Qty END) END AS Qty,
                                            Goods.ptypeid GoodsErpID,
                                            Goods.PtypeId+'_0_'+isnull(kw.Kwtypeid,'') AS Sku_ErpID
                                            FROM
                                            dbo.ptype AS Goods
                                            CROSS JOIN dbo.Stock AS Whs 
                                            LEFT JOIN dbo.GoodsStocks AS Stocks ON Goods.ptypeid = Stocks.PtypeId AND Stocks.KtypeId = Whs.ktypeid
                                            LEFT JOIN dbo.GoodsStocksKwDetail AS kw ON Stocks.PtypeId = kw.Ptypeid AND Stocks.KtypeId = kw.KtypeId
                                            LEFT JOIN dbo.Stock AS WhsKw ON kw.KtypeId = WhsKw.ktypeid AND WhsKw.deleted = 0
                                            WHERE Goods.leveal<>0 AND Goods.deleted=0 AND Whs.ksonnum = 0 AND Whs.UpFlag = 1  AND Whs.deleted = 0 AND Goods.Ptypetype = 0 ) T
                                            GROUP BY GoodsErpID,Sku_ErpID,WhsErpID
                                            ) K WHERE WhsErpID + GoodsErpID + Sku_ErpID {0}
                             END  
                           ";
                where += string.Format(@" IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.jshcddll)
            {
                // Both jshcddll branches wrap their query in T so the key can be tested through
                // output column names. The ELSE branch returns at most 100 rows because of TOP
                // 100, and its Position_ErpID is already ISNULLed to an empty string before the
                // key is compared.
                sql = @"  IF (SELECT SubValue FROM dbo.sysdata WHERE SubName='TRADEVERSION') = 4
                                SELECT * FROM (
	                            SELECT Whs.ktypeid AS WhsErpID,gs.ptypeid AS GoodsErpID,
                                CASE WHEN gskd.Kwtypeid IS NULL THEN gs.PtypeId+'_0_' ELSE gs.PtypeId+'_0_'+gskd.Kwtypeid END AS Sku_ErpID,
                                CASE WHEN gdkdsl.SLtypeid IS NOT NULL THEN ptkw.sltypeid WHEN gdkdsl.SLtypeid IS NULL AND gskd.Kwtypeid IS NOT NULL THEN null
                                WHEN gssl.SLtypeid IS NOT NULL THEN pt.sltypeid ELSE NULL END AS Position_ErpID, 
                                CASE WHEN gdkdsl.SLtypeid IS NOT NULL THEN gdkdsl.Qty WHEN gdkdsl.SLtypeid IS NULL AND gskd.Kwtypeid IS NOT NULL THEN gskd.Qty
                                WHEN gssl.SLtypeid IS NOT NULL THEN gssl.Qty ELSE gs.Qty END AS Qty 
                                FROM dbo.GoodsStocks gs  
                                LEFT JOIN dbo.GoodsStocksSL gssl ON gssl.GOODSORDERID = gs.GOODSORDERID
                                LEFT JOIN dbo.GoodsStocksKwDetail gskd ON gskd.GOODSORDERID = gs.GOODSORDERID
                                LEFT JOIN dbo.KWGoodsStocksSL gdkdsl ON gdkdsl.KWGOODSORDERID = gskd.KWGOODSORDERID
                                INNER JOIN dbo.Stock Whs ON Whs.ktypeid = gs.KtypeId 
                                LEFT JOIN sltype pt ON gssl.Sltypeid = pt.sltypeid
                                LEFT JOIN sltype ptkw ON gdkdsl.SLtypeid = ptkw.sltypeid
                                Where gs.ktypeid <> '00000' 
                                ) T WHERE WhsErpID + GoodsErpID + Sku_ErpID + ISNULL(Position_ErpID,'') {0}
                             ELSE
                             BEGIN
                                SELECT top 100 * FROM (
	                            SELECT 
                                    ISNULL(AllStock.ktypeid,'') AS WhsErpID,
                                    ISNULL(AllStock.sltypeid,'') AS Position_ErpID,
                                    AllStock.Qty,
                                    AllStock.ptypeid GoodsErpID,
                                    AllStock.PtypeId+'_0_'+isnull(AllStock.Kwtypeid,'') AS Sku_ErpID
                                     FROM (
	                                    SELECT 
	                                    CASE WHEN isnull(kw.Kwtypeid,'') = 0 THEN ISNULL(Stocks.ptypeid,'') ELSE ISNULL(kw.ptypeid,0) END AS Ptypeid,
	                                    CASE WHEN isnull(kw.Kwtypeid,'') = 0 THEN ISNULL(Stocks.KtypeId,'') ELSE ISNULL(kw.KtypeId,0) END AS KtypeId,
	                                    CASE WHEN isnull(kw.Kwtypeid,'') = 0 THEN ISNULL(Stocks.sltypeid,'') ELSE ISNULL(kw.sltypeid,0) END AS sltypeid,
	                                    kw.kwtypeid,
	                                    CASE WHEN isnull(kw.Kwtypeid,'') = 0 THEN ISNULL(Stocks.Qty,0) ELSE ISNULL(kw.Qty,0) END AS Qty  FROM (
		                                    SELECT gs.ptypeid,gs.KtypeId,isnull(gsde.sltypeid,'') sltypeid,
			                                       CASE WHEN isnull(gsde.sltypeid,'') = '' then gs.qty ELSE gsde.qty END qty,gs.GOODSORDERID,btypeid,BuyDate 
			                                     FROM dbo.GoodsStocks gs 
			                                     LEFT JOIN GoodsStocksSL gsde ON gs.GOODSORDERID = gsde.GOODSORDERID 
			                                     ) Stocks 
			                                    LEFT JOIN (
			                                      SELECT GOODSORDERID,gsd.ptypeid,gsd.ktypeid,kwtypeid,
			                                      CASE WHEN isnull(gsdl.sltypeid,'') = '' THEN gsd.qty ELSE gsdl.qty END qty,
				                                     gsd.Total/gsd.Qty * CASE WHEN isnull(gsdl.sltypeid,'') = '' THEN gsd.qty ELSE gsdl.qty END total,isnull(gsdl.sltypeid,'') sltypeid 
				                                     FROM GoodsStocksKwDetail gsd
				                                     LEFT JOIN KWGoodsStocksSL gsdl ON gsd.kwGOODSORDERID = gsdl.kwGOODSORDERID 
			                                    ) AS kw ON Stocks.PtypeId = kw.Ptypeid AND Stocks.KtypeId = kw.KtypeId AND Stocks.sltypeid = kw.sltypeid AND kw.GOODSORDERID = Stocks.GOODSORDERID
                                    ) AllStock 
                                ) T WHERE WhsErpID + GoodsErpID + Sku_ErpID + Position_ErpID {0} 
                             END  
                           ";
                where += string.Format(@" IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.diantuan)
            {
                // diantuan compares the entries with gs.ID of GOODSSTOCKS_QTY rather than a
                // concatenated key, and sums quantities per warehouse, goods, SKU and position
                // across the three item groups.
                string tempsql = string.Empty;

                tempsql = @"
                            SELECT WhsErpID,GoodsErpID,Sku_ErpID,Position_ErpID,SUM(Qty) AS Qty FROM                             
                            (
                                        SELECT s.Kid AS WhsErpID, p.Pid AS GoodsErpID, CONVERT(VARCHAR, Pid)+'_'+CONVERT(VARCHAR, customitemfrom)+'_'+CONVERT(VARCHAR, crv.id)+'_'+CONVERT(VARCHAR, p.baseUnitId) AS Sku_ErpID, pt.CargoID AS Position_ErpID,{1} FROM GOODSSTOCKS_QTY gs
                                           INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
                                           INNER JOIN CustomReferenceValue crv ON p.customitemid = crv.itemsid AND gs.ItemID = crv.id 
                                           INNER JOIN dbo.Stock s ON gs.KTypeID = s.typeId
                                           INNER JOIN CargoType pt ON gs.CargoID = pt.CargoID
                                           WHERE gs.Iscombined = 1 AND p.WdSyncFlag = 1 AND s.parid<> 'root' {0}
                                        UNION ALL
                                        SELECT s.Kid AS WhsErpID, p.Pid AS GoodsErpID, CONVERT(VARCHAR, Pid)+'_'+CONVERT(VARCHAR, customitemfrom)+'_'+CONVERT(VARCHAR, crv._Id)+'_'+CONVERT(VARCHAR, p.baseUnitId) AS Sku_ErpID, pt.CargoID AS Position_ErpID,{1} FROM GOODSSTOCKS_QTY gs
                                           INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
                                           INNER JOIN xw_SelfData crv ON p.customitemid = crv.DataTypeId AND crv.[_Id] = gs.ItemID AND crv.ParTypeId<> 'root'
                                           INNER JOIN dbo.Stock s ON gs.KTypeID = s.typeId
                                           INNER JOIN CargoType pt ON gs.CargoID = pt.CargoID
                                           WHERE gs.Iscombined = 0 AND p.WdSyncFlag = 1 AND s.parid<> 'root' {0}
                                        UNION ALL
                                        SELECT s.Kid AS WhsErpID, p.Pid AS GoodsErpID, CONVERT(VARCHAR, p.Pid) AS Sku_ErpID, pt.CargoID AS Position_ErpID,{1} FROM GOODSSTOCKS_QTY gs
                                        INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
                                        INNER JOIN dbo.Stock s ON gs.KTypeID = s.typeId
                                        INNER JOIN CargoType pt ON gs.CargoID = pt.CargoID
                                        WHERE gs.ItemID = 0 AND p.WdSyncFlag = 1 AND s.parid<> 'root' {0}
                            ) T
                            GROUP BY WhsErpID,GoodsErpID,Sku_ErpID,Position_ErpID 
                        ";
                where += string.Format(@"  AND gs.ID IN ({0}) ", codeWhere.ToString().TrimEnd(','));
                // Formats twice: this first pass writes the quantity expression into {1} and puts
                // {0} back as literal text, so the final Format can still insert the filter.
                // BookStock sums gs.Qty; any other type sums gs.Qty minus gs.LockNumber, so Qty 10
                // with LockNumber 3 counts as 7.
                sql = string.Format(tempsql
                    , "{0}"//库存对象
                    , stockType == (int)StockType.BookStock ? "gs.Qty" : "(gs.Qty - gs.LockNumber) AS Qty " //商品库存数量
                    );
            }
            else if (DefaultSetting.Product == ERPProduct.cosun)
            {
                // The cosun query has no wrapping subquery, so the filter repeats the whole key
                // expression, since SELECT-list aliases cannot be referenced in the WHERE of the
                // same query.
                string tempsql = string.Empty;

                tempsql = @" SELECT s.Rec AS WhsErpID, p.Rec AS GoodsErpID, CONVERT(VARCHAR(24),p.Rec,113) + '-' + CONVERT(VARCHAR(24),gsdetail.ColorID,113) + '-' + CONVERT(VARCHAR(24),gsdetail.SizeId,113)  AS Sku_ErpID, '' AS Position_ErpID,gsdetail.Qty FROM goodsstocks gs
	                            INNER JOIN dbo.goodsstockdetail gsdetail ON gs.OrderId = gsdetail.OrderId
                                INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
                                INNER JOIN dbo.Stock s ON gs.KTypeID = s.typeId
                                WHERE p.UpFlag = 1 AND s.parid<> '0' {0}
                        ";
                where += string.Format(@"  AND CONVERT(VARCHAR(24),s.Rec) + CONVERT(VARCHAR(24),p.Rec) + CONVERT(VARCHAR(24),p.Rec,113) + '-' + CONVERT(VARCHAR(24),gsdetail.ColorID,113) + '-' + CONVERT(VARCHAR(24),gsdetail.SizeId,113) IN ({0}) ", codeWhere.ToString().TrimEnd(','));
                sql = tempsql;
            }
            else if (DefaultSetting.Product == ERPProduct.tg)
            {
                // tg uses the same query and repeated key expression as cosun.
                string tempsql = string.Empty;

                tempsql = @" SELECT s.Rec AS WhsErpID, p.Rec AS GoodsErpID, CONVERT(VARCHAR(24),p.Rec,113) + '-' + CONVERT(VARCHAR(24),gsdetail.ColorID,113) + '-' + CONVERT(VARCHAR(24),gsdetail.SizeId,113)  AS Sku_ErpID, '' AS Position_ErpID,gsdetail.Qty FROM goodsstocks gs
	                            INNER JOIN dbo.goodsstockdetail gsdetail ON gs.OrderId = gsdetail.OrderId
                                INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
                                INNER JOIN dbo.Stock s ON gs.KTypeID = s.typeId
                                WHERE p.UpFlag = 1 AND s.parid<> '0' {0}
                        ";
                where += string.Format(@"  AND CONVERT(VARCHAR(24),s.Rec) + CONVERT(VARCHAR(24),p.Rec) + CONVERT(VARCHAR(24),p.Rec,113) + '-' + CONVERT(VARCHAR(24),gsdetail.ColorID,113) + '-' + CONVERT(VARCHAR(24),gsdetail.SizeId,113) IN ({0}) ", codeWhere.ToString().TrimEnd(','));
                sql = tempsql;
            }
            // Products without a branch here leave sql empty; the others run with the key
            // placeholders added at the top.
            return Db.ExecuteSQL(string.Format(sql, where));
        }

        /// <summary>
        /// 查询序列号
        /// </summary>
        /// <param name="objList"></param>
        /// <returns></returns>
        public List<string> GetSerialNumByWhsCode(List<string> objList, int stockType)
        {
            // Returns only the serial numbers in the listed warehouses, using the same joins and
            // filters as GetSerialNumData without the detail columns or ordering.
            DataTable ds = new DataTable();
            string sql = string.Empty;
            string where = string.Empty;
            List<string> pyGuidLst = new List<string>();
            StringBuilder codeWhere = new StringBuilder();
            int num = 0;
            foreach (string model in objList)
            {
                num++;
                // Numbered from @WhsCode1 as in the other list methods.
                this.Db.AddParameter(string.Format("@WhsCode{0}", num), model);
                codeWhere.AppendFormat("@WhsCode{0},", num);
            }

            if (DefaultSetting.Product == ERPProduct.Direct)
            {
                // Direct lists serials from Sn_GoodsSerial for warehouses other than ktypeid
                // 00000.
                sql = @" SELECT gs.snNO AS SerialNum FROM Sn_GoodsSerial gs 
	                        INNER JOIN dbo.Stock s ON s.ktypeid = gs.ktypeid 
	                        INNER JOIN ptype p ON p.ptypeid = gs.ptypeid  
                            Where s.ktypeid <> '00000' {0} ";
                where += string.Format(@"  AND s.kusercode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.jshcddll)
            {
                sql = @" SELECT gs.snNO AS SerialNum FROM Sn_GoodsSerial gs 
	                        INNER JOIN dbo.Stock s ON s.ktypeid = gs.ktypeid 
	                        INNER JOIN ptype p ON p.ptypeid = gs.ptypeid 
	                        LEFT JOIN sltype pt ON gs.Sltypeid = pt.sltypeid 
                            Where s.ktypeid <> '00000' {0} ";
                where += string.Format(@"  AND s.kusercode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.diantuan)
            {
                // diantuan uses the same three item groups as GetSerialNumData, each keeping only
                // State 1 serials and repeating the warehouse filter.
                sql = @"
                         SELECT Serial AS SerialNum FROM dbo.gp_CruPtypeSerial gs
		                        INNER JOIN ptype p ON p.typeId = gs.PtypeID
	                        INNER JOIN CustomReferenceValue crv ON p.customitemid = crv.itemsid AND gs.ItemID = crv.id 
	                        INNER JOIN dbo.Stock s ON s.typeId = gs.KtypeID 
	                        LEFT JOIN dbo.CargoType pt ON gs.CargoID = pt.CargoID
	                        WHERE gs.Iscombined = 1 AND gs.State = 1 {0}
                        UNION ALL 
                        SELECT Serial AS SerialNum FROM dbo.gp_CruPtypeSerial gs
		                    INNER JOIN ptype p ON p.typeId = gs.PtypeID
	                        INNER JOIN xw_SelfData crv ON p.customitemid = crv.DataTypeId AND gs.ItemID = crv.[_Id] AND crv.ParTypeId <> 'root'
	                        INNER JOIN dbo.Stock s ON s.typeId = gs.KtypeID 
	                        LEFT JOIN dbo.CargoType pt ON gs.CargoID = pt.CargoID
	                        WHERE gs.Iscombined = 0 AND gs.State = 1 {0}
                        UNION ALL
                        SELECT Serial AS SerialNum FROM dbo.gp_CruPtypeSerial gs
		                        INNER JOIN ptype p ON p.typeId = gs.PtypeID
	                        INNER JOIN dbo.Stock s ON s.typeId = gs.KtypeID 
	                        LEFT JOIN dbo.CargoType pt ON gs.CargoID = pt.CargoID
	                        WHERE gs.ItemID = 0 AND gs.State = 1 {0} 
                        ";
                where += string.Format(@"  AND s.UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.jfg || DefaultSetting.Product == ERPProduct.zgjt)
            {
                // stockType 3 reads FactGoodsStocksSN and any other value GoodsStocksSN, the same
                // choice CheckSerialIsExist makes.
                if (stockType == 3)
                {
                    sql = @" SELECT gs.SN AS SerialNum FROM FactGoodsStocksSN gs 
	                        INNER JOIN dbo.Stock s ON s.typeid = gs.KtypeId 
	                        INNER JOIN ptype p ON p.typeid = gs.ptypeid 
	                       -- LEFT JOIN dbo.Position pt ON pt.KtypeID = s.typeId 
                            Where s.typeId <> '00000' {0} ";
                }
                else
                {
                    sql = @" SELECT gs.SN AS SerialNum FROM GoodsStocksSN gs 
	                        INNER JOIN dbo.Stock s ON s.typeid = gs.KtypeId 
	                        INNER JOIN ptype p ON p.typeid = gs.ptypeid 
	                       -- LEFT JOIN dbo.Position pt ON pt.KtypeID = s.typeId 
                            Where s.typeId <> '00000' {0} ";
                }
                where += string.Format(@"  AND s.UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.yonghaiguan)
            {
                // yonghaiguan lists only snlist serials whose Status is 0.
                sql = @" SELECT gs.SN AS SerialNum from snlist gs
							INNER JOIN ptype p ON p.Rec = gs.Prec  
							INNER join dbo.Stock s ON s.Rec = gs.KRec 
							LEFT JOIN dbo.klocation pt ON pt.Rec = gs.GRec
                            Where s.typeId <> '00000' and gs.Status = 0  {0} ";
                where += string.Format(@"  AND s.UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }

            // Collects SerialNum from each row as text, in the order the server returns the rows.
            foreach (DataRow dr in Db.ExecuteSQL(string.Format(sql, where)).Rows)
            {
                pyGuidLst.Add(dr["SerialNum"].ToString());
            }
            return pyGuidLst;
        }
        #endregion


        /// <summary>
        /// Looks up serial details by serial number instead of by warehouse, returning the same
        /// columns as GetSerialNumData. Most branches cap the result at 100 rows through TOP 100;
        /// the diantuan branch has no such cap.
        /// </summary>
        public DataTable GetSerialNumDataBySerial(List<string> objList, int stockType)
        {
            DataTable ds = new DataTable();
            string sql = string.Empty;
            string where = string.Empty;
            StringBuilder codeWhere = new StringBuilder();
            int num = 0;
            foreach (string model in objList)
            {
                num++;
                // The @Serial prefix keeps these names apart from the warehouse placeholders;
                // numbering again starts at 1.
                this.Db.AddParameter(string.Format("@Serial{0}", num), model);
                codeWhere.AppendFormat("@Serial{0},", num);
            }

            if (DefaultSetting.Product == ERPProduct.Direct)
            {
                // Direct and jshcddll return at most 100 rows, ordered by warehouse id.
                sql = @" SELECT TOP 100 gs.snNO AS SerialNum,s.kfullname AS WhsName,s.ktypeid AS WhsErpID,p.ptypeid+'_0_' AS SKUErpID,
		                        p.pfullname GoodsName,p.ptypeid AS GoodsErpID,'' AS WhsPTErpID,'' AS WhsPtName,'' AS Remark FROM Sn_GoodsSerial gs 
	                        INNER JOIN dbo.Stock s ON s.ktypeid = gs.ktypeid 
	                        INNER JOIN ptype p ON p.ptypeid = gs.ptypeid  
                            Where s.ktypeid <> '00000' {0} 
	                        ORDER BY s.ktypeid ";
                where += string.Format(@"  AND gs.snNO IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.jshcddll)
            {
                sql = @" SELECT TOP 100 gs.snNO AS SerialNum,s.kfullname AS WhsName,s.ktypeid AS WhsErpID,p.ptypeid+'_0_' AS SKUErpID,
		                        p.pfullname GoodsName,p.ptypeid AS GoodsErpID,pt.sltypeid AS WhsPTErpID,pt.slfullname AS WhsPtName,'' AS Remark FROM Sn_GoodsSerial gs 
	                        INNER JOIN dbo.Stock s ON s.ktypeid = gs.ktypeid 
	                        INNER JOIN ptype p ON p.ptypeid = gs.ptypeid 
	                        LEFT JOIN sltype pt ON gs.Sltypeid = pt.sltypeid 
                            Where s.ktypeid <> '00000' {0} 
	                        ORDER BY s.ktypeid ";
                where += string.Format(@"  AND gs.snNO IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.diantuan)
            {
                // diantuan repeats the serial filter in each of its three item groups and returns
                // every matching serial.
                sql = @"
                         SELECT Serial AS SerialNum,s.FullName AS WhsName,s.Kid AS WhsErpID,CONVERT(VARCHAR,Pid)+'_'+CONVERT(VARCHAR,customitemfrom)+'_'+CONVERT(VARCHAR,crv.id)+'_'+CONVERT(VARCHAR,p.baseUnitId) AS SKUErpID,
		                        p.FullName AS GoodsName,p.Pid AS GoodsErpID,pt.CargoID AS WhsPTErpID,pt.FullName AS WhsPtName,'' AS Remark FROM dbo.gp_CruPtypeSerial gs
		                        INNER JOIN ptype p ON p.typeId = gs.PtypeID
	                        INNER JOIN CustomReferenceValue crv ON p.customitemid = crv.itemsid AND gs.ItemID = crv.id 
	                        INNER JOIN dbo.Stock s ON s.typeId = gs.KtypeID 
	                        LEFT JOIN dbo.CargoType pt ON gs.CargoID = pt.CargoID
	                        WHERE gs.Iscombined = 1 AND gs.State = 1 {0}
                        UNION ALL 
                        SELECT Serial AS SerialNum,s.FullName AS WhsName,s.Kid AS WhsErpID,CONVERT(VARCHAR,Pid)+'_'+CONVERT(VARCHAR,customitemfrom)+'_'+CONVERT(VARCHAR,crv._Id)+'_'+CONVERT(VARCHAR,p.baseUnitId) AS SKUErpID,
		                        p.FullName AS GoodsName,p.Pid AS GoodsErpID,pt.CargoID AS WhsPTErpID,pt.FullName AS WhsPtName,'' AS Remark FROM dbo.gp_CruPtypeSerial gs
		                        INNER JOIN ptype p ON p.typeId = gs.PtypeID
	                        INNER JOIN xw_SelfData crv ON p.customitemid = crv.DataTypeId AND gs.ItemID = crv.[_Id] AND crv.ParTypeId <> 'root'
	                        INNER JOIN dbo.Stock s ON s.typeId = gs.KtypeID 
	                        LEFT JOIN dbo.CargoType pt ON gs.CargoID = pt.CargoID
	                        WHERE gs.Iscombined = 0 AND gs.State = 1 {0}
                        UNION ALL
                        SELECT Serial AS SerialNum,s.FullName AS WhsName,s.Kid AS WhsErpID,CONVERT(VARCHAR,p.Pid) AS SKUErpID,
		                        p.FullName AS GoodsName,p.Pid AS GoodsErpID,pt.CargoID AS WhsPTErpID,pt.FullName AS WhsPtName,'' AS Remark FROM dbo.gp_CruPtypeSerial gs
		                        INNER JOIN ptype p ON p.typeId = gs.PtypeID
	                        INNER JOIN dbo.Stock s ON s.typeId = gs.KtypeID 
	                        LEFT JOIN dbo.CargoType pt ON gs.CargoID = pt.CargoID
	                        WHERE gs.ItemID = 0 AND gs.State = 1 {0}
	                        ORDER BY s.Kid
                        ";
                where += string.Format(@"  AND Serial IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.jfg || DefaultSetting.Product == ERPProduct.zgjt)
            {
                // For jfg and zgjt, stockType 3 reads FactGoodsStocksSN with its position joined
                // on gs.Position and ISNULLed to empty strings; other values read GoodsStocksSN
                // with empty position columns.
                if (stockType == 3)
                {
                    sql = @" SELECT TOP 100 gs.SN AS SerialNum,s.FullName AS WhsName,s.Rec AS WhsErpID,p.Rec AS SKUErpID,
		                        p.FullName GoodsName,p.Rec AS GoodsErpID,isnull(pt.Rec,'') AS WhsPTErpID,isnull(pt.FullName,'') AS WhsPtName,'' AS Remark FROM FactGoodsStocksSN gs 
	                        INNER JOIN dbo.Stock s ON s.typeid = gs.KtypeId 
	                        INNER JOIN ptype p ON p.typeid = gs.ptypeid 
                            LEFT JOIN dbo.Position pt ON pt.typeID = gs.Position 
                            Where s.typeid <> '00000' {0} 
	                        ORDER BY s.typeid ";
                }
                else
                {
                    sql = @" SELECT TOP 100 gs.SN AS SerialNum,s.FullName AS WhsName,s.Rec AS WhsErpID,p.Rec AS SKUErpID,
		                        p.FullName GoodsName,p.Rec AS GoodsErpID,'' AS WhsPTErpID,'' AS WhsPtName,'' AS Remark FROM GoodsStocksSN gs 
	                        INNER JOIN dbo.Stock s ON s.typeid = gs.KtypeId 
	                        INNER JOIN ptype p ON p.typeid = gs.ptypeid 
                            Where s.typeid <> '00000' {0} 
	                        ORDER BY s.typeid ";
                }
                where += string.Format(@"  AND gs.SN IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.yonghaiguan)
            {
                // yonghaiguan returns only serials whose Status is 0, with Comment as Remark.
                sql = @" SELECT TOP 100 gs.SN AS SerialNum,s.FullName AS WhsName,s.Rec AS WhsErpID,p.Rec AS SKUErpID,
		                        p.FullName GoodsName,p.Rec AS GoodsErpID,pt.Rec AS WhsPTErpID,pt.FullName AS WhsPtName,gs.Comment AS Remark from snlist gs
							INNER JOIN ptype p ON p.Rec = gs.Prec  
							INNER join dbo.Stock s ON s.Rec = gs.KRec 
							LEFT JOIN dbo.klocation pt ON pt.Rec = gs.GRec
                            Where s.typeid <> '00000' and gs.Status = 0 {0} 
	                        ORDER BY s.typeid ";
                where += string.Format(@"  AND gs.SN IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }

            return Db.ExecuteSQL(string.Format(sql, where));
        }

        /// <summary>
        /// 获取仓库库存数据
        /// </summary>
        /// <param name="objList"></param>
        /// <returns></returns>
        public DataTable GetStockData(List<string> objList, int stockType)
        {
            // Returns current quantities per warehouse, goods, SKU and position for the listed
            // warehouse codes. stockType changes the quantity source for Direct, diantuan, tg, jfg
            // and zgjt; the other products ignore it.
            DataTable ds = new DataTable();
            string sql = string.Empty;
            string where = string.Empty;
            StringBuilder codeWhere = new StringBuilder();
            int num = 0;
            #region
            // Holds the same codes as quoted literals rather than parameters, for the diantuan
            // virtual branch, whose filter runs inside dynamic SQL started by EXEC, where the
            // outer batch's parameters cannot be referenced.
            string codeWherehas = string.Empty;

            #endregion
            foreach (string model in objList)
            {
                num++;
                // Binds the codes the same way as the other methods; every branch except the
                // diantuan virtual one filters through these placeholders.
                this.Db.AddParameter(string.Format("@WhsCode{0}", num), model);
                codeWhere.AppendFormat("@WhsCode{0},", num);
                // Each code is wrapped in doubled quotes, and its own quotes become four, because
                // the text passes through two literal levels. Codes A1 and B'2 give
                // ''A1'',''B''''2'', so @WhereSql holds AND k.UserCode IN ('A1','B''2') and the
                // executed statement reads the values A1 and B'2.
                codeWherehas += "''" + (model ?? string.Empty).Replace("'", "''''") + "'',";
            }

            // The Direct filter tests whs.kusercode and is appended after the stockType choice, so
            // both Direct templates must define the whs alias for Stock.
            if (DefaultSetting.Product == ERPProduct.Direct)
            {
                // ActualStockVir fills a temp table from the stored procedure
                // r_GetOrderStockBYQQD, sums its xyqty per warehouse and goods, and drops the temp
                // table at the end of the same batch.
                if (stockType == (int)StockType.ActualStockVir)
                {
                    // INSERT ... EXEC maps columns by position, so the temp table's columns must
                    // match the procedure's result set in count and order. Rows with a null
                    // ktypeid are discarded before the joins.
                    sql = @"  create table #TempVStockTable(
	                                ptypeid varchar(100),
	                                ktypeid varchar(100),
	                                qty numeric(29,8),
	                                total numeric(29,8),
	                                jqty numeric(29,8),
	                                jtoqty numeric(29,8),
	                                jexistqty numeric(29,8),
	                                xqty numeric(29,8),
	                                xtoqty numeric(29,8),
	                                Xexistqty numeric(29,8),
	                                bakqty numeric(29,8),
	                                travelqty numeric(29,8),
	                                xyqty numeric(29,8),
	                                xysideqty varchar(100),
	                                OrdQty numeric(29,8),
                                );
                                declare @p1 numeric(29,8)
                                set @p1=NULL
                                insert into #TempVStockTable exec r_GetOrderStockBYQQD @sumqty=@p1 output,@fiktypeid=N'00000',@fiptypeid=N'00000',@ptypeid=N'00000',@operatorid=N'00000',@cmode=N'L'
                                select a.ktypeid AS WhsErpID,a.ptypeid AS GoodsErpID,a.PtypeId+'_0_' AS Sku_ErpID,'' AS Position_ErpID,SUM(xyqty) AS Qty from (select * from #TempVStockTable where ktypeid is not null) as a
                                inner join ptype p on a.ptypeid = p.ptypeid
                                inner join Stock whs on a.ktypeid = whs.ktypeid
                                where 1=1 {0}
                                group by a.ktypeid,a.ptypeid
                                drop table #TempVStockTable 
                           ";
                }
                else
                {
                    // Under TRADEVERSION 4 the UNION ALL adds zero-quantity lines from
                    // T_GoodsStocksGlide for goods with glide Qty 0 and no GoodsStocks row in the
                    // listed warehouses, so they are still reported; DISTINCT folds repeats. In
                    // the other branch kw rows with a blank or single-space Kwtypeid are not
                    // joined, so those lines fall back to the GoodsStocks quantity, and glide
                    // lines are summed in as 0.
                    sql = @"  IF (SELECT SubValue FROM dbo.sysdata WHERE SubName='TRADEVERSION') = 4
	                            SELECT Whs.ktypeid AS WhsErpID,gs.ptypeid AS GoodsErpID,
                                    CASE WHEN gskd.Kwtypeid IS NULL THEN gs.PtypeId+'_0_' ELSE gs.PtypeId+'_0_'+gskd.Kwtypeid END AS Sku_ErpID,
                                    '' AS Position_ErpID,CASE WHEN gskd.Kwtypeid IS NOT NULL THEN gskd.Qty ELSE gs.Qty END AS Qty FROM dbo.GoodsStocks gs 
	                                LEFT JOIN GoodsStocksKwDetail gskd ON gskd.GOODSORDERID = gs.GOODSORDERID
	                                INNER JOIN dbo.Stock Whs ON Whs.ktypeid = gs.KtypeId 
                                    Where gs.ktypeid <> '00000' {0} 
                                UNION ALL 
					            SELECT distinct Whs.ktypeid AS WhsErpID,gs.ptypeid AS GoodsErpID,
						            CASE WHEN gs.Kwtypeid IS NULL THEN gs.PtypeId+'_0_' ELSE gs.PtypeId+'_0_'+gs.Kwtypeid END AS Sku_ErpID,
						            '' AS Position_ErpID,0 AS Qty FROM dbo.T_GoodsStocksGlide gs 
						            LEFT JOIN GoodsStocksKwDetail gskd ON gskd.GOODSORDERID = gs.GOODSORDERID
						            INNER JOIN dbo.Stock Whs ON Whs.ktypeid = gs.KtypeId 
						            Where gs.ktypeid <> '00000' AND gs.Qty = 0 {0} and gs.ptypeid not in 
									( 
										SELECT gs.ptypeid  FROM dbo.GoodsStocks gs 
	                                        LEFT JOIN GoodsStocksKwDetail gskd ON gskd.GOODSORDERID = gs.GOODSORDERID
	                                        INNER JOIN dbo.Stock Whs ON Whs.ktypeid = gs.KtypeId 
                                            Where gs.ktypeid <> '00000' {0} 
									)
                             ELSE
                             BEGIN
                                    SELECT GoodsErpID,WhsErpID,SUM(Qty)AS Qty,Sku_ErpID,'' AS Position_ErpID FROM(
                                        SELECT
                                        CASE WHEN kw.Kwtypeid IS NULL THEN Whs.ktypeid ELSE WhsKw.ktypeid END AS WhsErpID,
                                        CASE WHEN ( CASE WHEN kw.Kwtypeid IS NULL THEN Stocks.Qty ELSE kw.Qty END) IS NULL THEN 0 ELSE (CASE WHEN kw.Kwtypeid IS NULL THEN Stocks.Qty ELSE kw.Qty END) END AS Qty,
                                        Goods.ptypeid GoodsErpID,
                                        Goods.PtypeId+'_0_'+isnull(kw.Kwtypeid,'') AS Sku_ErpID
                                        FROM
                                        dbo.ptype AS Goods
                                        CROSS JOIN dbo.Stock AS Whs
                                        LEFT JOIN dbo.GoodsStocks AS Stocks ON Goods.ptypeid = Stocks.PtypeId AND Stocks.KtypeId = Whs.ktypeid
                                        LEFT JOIN dbo.GoodsStocksKwDetail AS kw ON Stocks.PtypeId = kw.Ptypeid AND Stocks.KtypeId = kw.KtypeId AND kw.goodsorderID= Stocks.goodsorderid AND kw.Kwtypeid<>'' AND kw.Kwtypeid<>' '
                                        LEFT JOIN dbo.Stock AS WhsKw ON kw.KtypeId = WhsKw.ktypeid AND WhsKw.deleted = 0
                                        WHERE Goods.leveal<>0 AND Goods.deleted=0 AND Whs.ksonnum = 0 AND Whs.UpFlag = 1  AND Whs.deleted = 0 AND Goods.Ptypetype = 0 {0}
                                        
                                        union all 
					                    SELECT Whs.ktypeid AS WhsErpID,
                                        Stocks.Qty AS Qty,
                                        Stocks.ptypeid GoodsErpID,
                                        Stocks.PtypeId+'_0_'+isnull(Stocks.Kwtypeid,'') AS Sku_ErpID FROM dbo.T_GoodsStocksGlide Stocks 
						                    INNER JOIN dbo.Stock Whs ON Whs.ktypeid = Stocks.KtypeId 
						                    Where Stocks.ktypeid <> '00000' and Stocks.Qty = 0 {0}
                                    ) T
                                    GROUP BY GoodsErpID,Sku_ErpID,WhsErpID
                             END  
                           ";
                }
                where += string.Format(@"  AND whs.kusercode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.jshcddll)
            {
                // Under TRADEVERSION 4 jshcddll positions are chosen per line as in
                // GetStockByStockID. Otherwise two UNION ALL halves are summed per warehouse,
                // position, goods and SKU: lines from GoodsStocksSL that carry a position, and
                // GoodsStocks lines kept only when their warehouse has no SlType row, which leaves
                // sltypeid empty.
                sql = @"  IF (SELECT SubValue FROM dbo.sysdata WHERE SubName='TRADEVERSION') = 4
	                            SELECT Whs.ktypeid AS WhsErpID,gs.ptypeid AS GoodsErpID,
                                CASE WHEN gskd.Kwtypeid IS NULL THEN gs.PtypeId+'_0_' ELSE gs.PtypeId+'_0_'+gskd.Kwtypeid END AS Sku_ErpID,
                                CASE WHEN gdkdsl.SLtypeid IS NOT NULL THEN ptkw.sltypeid WHEN gdkdsl.SLtypeid IS NULL AND gskd.Kwtypeid IS NOT NULL THEN null
                                WHEN gssl.SLtypeid IS NOT NULL THEN pt.sltypeid ELSE NULL END AS Position_ErpID, 
                                CASE WHEN gdkdsl.SLtypeid IS NOT NULL THEN gdkdsl.Qty WHEN gdkdsl.SLtypeid IS NULL AND gskd.Kwtypeid IS NOT NULL THEN gskd.Qty
                                WHEN gssl.SLtypeid IS NOT NULL THEN gssl.Qty ELSE gs.Qty END AS Qty 
                                FROM dbo.GoodsStocks gs  
                                LEFT JOIN dbo.GoodsStocksSL gssl ON gssl.GOODSORDERID = gs.GOODSORDERID
                                LEFT JOIN dbo.GoodsStocksKwDetail gskd ON gskd.GOODSORDERID = gs.GOODSORDERID
                                LEFT JOIN dbo.KWGoodsStocksSL gdkdsl ON gdkdsl.KWGOODSORDERID = gskd.KWGOODSORDERID
                                INNER JOIN dbo.Stock Whs ON Whs.ktypeid = gs.KtypeId 
                                LEFT JOIN sltype pt ON gssl.Sltypeid = pt.sltypeid
                                LEFT JOIN sltype ptkw ON gdkdsl.SLtypeid = ptkw.sltypeid
                                Where gs.ktypeid <> '00000' {0} 
                             ELSE
                             BEGIN
                                SELECT WhsErpID,Position_ErpID,SUM(Qty) Qty ,GoodsErpID,Sku_ErpID FROM (
	                                SELECT 
                                        ISNULL(AllStock.ktypeid,'') AS WhsErpID,
                                        ISNULL(AllStock.sltypeid,'') AS Position_ErpID,
                                        AllStock.Qty,
                                        AllStock.ptypeid GoodsErpID,
                                        AllStock.PtypeId+'_0_'+isnull(AllStock.Kwtypeid,'') AS Sku_ErpID
                                         FROM (
	                                        SELECT 
	                                        CASE WHEN isnull(kw.Kwtypeid,'') = 0 THEN ISNULL(Stocks.ptypeid,'') ELSE ISNULL(kw.ptypeid,0) END AS Ptypeid,
	                                        CASE WHEN isnull(kw.Kwtypeid,'') = 0 THEN ISNULL(Stocks.KtypeId,'') ELSE ISNULL(kw.KtypeId,0) END AS KtypeId,
	                                        CASE WHEN isnull(kw.Kwtypeid,'') = 0 THEN ISNULL(Stocks.sltypeid,'') ELSE ISNULL(kw.sltypeid,0) END AS sltypeid,
	                                        kw.kwtypeid,
	                                        CASE WHEN isnull(kw.Kwtypeid,'') = 0 THEN ISNULL(Stocks.Qty,0) ELSE ISNULL(kw.Qty,0) END AS Qty  FROM (
                                                SELECT gsde.ptypeid,gsde.KtypeId,isnull(gsde.sltypeid,'') sltypeid,
			                                        gsde.qty ,gsde.GOODSORDERID 
			                                        FROM GoodsStocksSL gsde 
                                                    INNER JOIN Stock whs ON whs.ktypeid = gsde.KtypeId 
			                                        INNER JOIN dbo.ptype Goods ON gsde.PtypeId = Goods.ptypeid 
                                                    WHERE Goods.leveal<>0 AND Goods.deleted=0 AND Goods.Ptypetype = 0 {0} 
			                                         ) Stocks 
			                                        LEFT JOIN (
			                                          SELECT GOODSORDERID,gsd.ptypeid,gsd.ktypeid,kwtypeid,
			                                          CASE WHEN isnull(gsdl.sltypeid,'') = '' THEN gsd.qty ELSE gsdl.qty END qty,
				                                         gsd.Total/gsd.Qty * CASE WHEN isnull(gsdl.sltypeid,'') = '' THEN gsd.qty ELSE gsdl.qty END total,isnull(gsdl.sltypeid,'') sltypeid 
				                                         FROM GoodsStocksKwDetail gsd
				                                         LEFT JOIN KWGoodsStocksSL gsdl ON gsd.kwGOODSORDERID = gsdl.kwGOODSORDERID 
                                                         INNER JOIN Stock whs ON whs.ktypeid = gsd.KtypeId
				                                         INNER JOIN dbo.ptype Goods ON gsd.PtypeId = Goods.ptypeid
                                                         WHERE Goods.leveal<>0 AND Goods.deleted=0 AND Goods.Ptypetype = 0 {0} 
			                                        ) AS kw ON Stocks.PtypeId = kw.Ptypeid AND Stocks.KtypeId = kw.KtypeId AND Stocks.sltypeid = kw.sltypeid AND kw.GOODSORDERID = Stocks.GOODSORDERID
                                            where Stocks.sltypeid <> '' 
                                            UNION ALL 
                                         SELECT 
	                                        CASE WHEN isnull(kw.Kwtypeid,'') = 0 THEN ISNULL(Stocks.ptypeid,'') ELSE ISNULL(kw.ptypeid,0) END AS Ptypeid,
	                                        CASE WHEN isnull(kw.Kwtypeid,'') = 0 THEN ISNULL(Stocks.KtypeId,'') ELSE ISNULL(kw.KtypeId,0) END AS KtypeId,
	                                        CASE WHEN isnull(kw.Kwtypeid,'') = 0 THEN ISNULL(Stocks.sltypeid,'') ELSE ISNULL(kw.sltypeid,'') END AS sltypeid,
	                                        kw.kwtypeid,
	                                        CASE WHEN isnull(kw.Kwtypeid,'') = 0 THEN ISNULL(Stocks.Qty,0) ELSE ISNULL(kw.Qty,0) END AS Qty  FROM (
		                                        SELECT gsde.ptypeid,gsde.KtypeId,isnull(sl.sltypeid,'') sltypeid,
			                                        gsde.qty ,gsde.GOODSORDERID 
			                                        FROM GoodsStocks gsde 
			                                        INNER JOIN Stock whs ON whs.ktypeid = gsde.KtypeId 
			                                        LEFT JOIN dbo.SlType sl ON whs.ktypeid=sl.ktypeid 
			                                        INNER JOIN dbo.ptype Goods ON gsde.PtypeId = Goods.ptypeid 
			                                        WHERE Goods.leveal<>0 AND Goods.deleted=0 AND Goods.Ptypetype = 0 {0} 
				                                        ) Stocks 
			                                        LEFT JOIN (
				                                        SELECT GOODSORDERID,gsd.ptypeid,gsd.ktypeid,kwtypeid,
				                                        CASE WHEN isnull(gsdl.sltypeid,'') = '' THEN gsd.qty ELSE gsdl.qty END qty,
					                                        gsd.Total/gsd.Qty * CASE WHEN isnull(gsdl.sltypeid,'') = '' THEN gsd.qty ELSE gsdl.qty END total,isnull(gsdl.sltypeid,'') sltypeid 
					                                        FROM GoodsStocksKwDetail gsd
					                                        LEFT JOIN KWGoodsStocksSL gsdl ON gsd.kwGOODSORDERID = gsdl.kwGOODSORDERID 
					                                        INNER JOIN Stock whs ON whs.ktypeid = gsd.KtypeId
					                                        INNER JOIN dbo.ptype Goods ON gsd.PtypeId = Goods.ptypeid
					                                        WHERE Goods.leveal<>0 AND Goods.deleted=0 AND Goods.Ptypetype = 0 {0} 
			                                        ) AS kw ON Stocks.PtypeId = kw.Ptypeid AND Stocks.KtypeId = kw.KtypeId AND Stocks.sltypeid = kw.sltypeid AND kw.GOODSORDERID = Stocks.GOODSORDERID
			                                        where Stocks.sltypeid = '' 
                                    
                                        ) AllStock 
                                    ) GroupData 
                                    GROUP BY WhsErpID,Position_ErpID,GoodsErpID,Sku_ErpID
                             END  
                           ";
                where += string.Format(@"  AND whs.kusercode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.diantuan)
            {
                // For diantuan the SKU id is Pid alone when ItemID is 0; otherwise Pid, an item
                // source, the item id and baseUnitId are joined with underscores, so 15, 1, 7 and
                // 2 give 15_1_7_2. The virtual branch uses IsCombined as the source, the other
                // branch customitemfrom.
                string tempsql = string.Empty;

                // ActualStockVir builds the whole query as text and runs it through EXEC. Inside,
                // Data unions four sources that each supply one measure with the rest 0; negative
                // order sums are floored at 0, so 5 ordered against 8 limited counts as 0.
                // InOutstocktable lines with no Data match are added with Qty 0, so goods with
                // movements but no stock still appear.
                if (stockType == (int)StockType.ActualStockVir)
                {
                    // The virtual quantity defaults to qty plus buy orders minus sale orders plus
                    // rqty minus cqty; a non-empty Userconfig value named virtualqtysql replaces
                    // it and is spliced into SUM(...), so it may name any Data column, such as
                    // LendQty. With qty 10, buy orders 5, sale orders 3, rqty 2 and cqty 1 the
                    // default gives 13.
                    sql = @"
                             DECLARE @virtualqtysql VARCHAR(MAX)='isnull(qty,0)+isnull(buyorderqty,0)-isnull(saleorderqty,0)+isnull(rqty,0)-isnull(cqty,0)'
                                IF EXISTS(SELECT 1 FROM dbo.Userconfig WHERE ConfigName='virtualqtysql' AND Value<>'' AND Value IS NOT NULL)
	                                SELECT @virtualqtysql=Value FROM dbo.Userconfig WHERE ConfigName='virtualqtysql'
                                DECLARE @Sql VARCHAR(MAX)=''
                                ,@WhereSql VARCHAR(MAX)='{0}' --主要用户仓库筛选  手工同步需要增  k.Typeid IN('111221','124424214241234') 
                                ,@InoutWhereSql VARCHAR(MAX)='' --主要用于出入库明细数据筛选 手工同步 BillDate>=最近半个月还是一周，和辉煌保持一致 
								                                -- 自动同步inout.Version 时间戳筛选
                                SET @Sql='
                                WITH Data AS(
	                                SELECT	PTypeid,ItemID,IsCombined,KtypeID,CargoID,SUM(Qty) Qty,0 LendQty,0 BorrowQty
			                                ,0 SaleOrderQty,0 BuyOrderQty,0 RQty, 0 CQty
	                                FROM	GOODSSTOCKS_QTY
	                                GROUP BY PTypeid,ItemID,IsCombined,KtypeID,CargoID
	                                UNION ALL
	                                SELECT	PTypeId ,ItemID,IsCombined,KtypeID,CargoID,0 Qty,ISNULL(SUM(Lend-LendBack-saleqty),0) LendQty
		                                ,ISNULL(SUM(Borrow-BorrowBack-buyqty),0) BorrowQty,0 SaleOrderQty,0 BuyOrderQty,0 RQty, 0 CQty
	                                FROM	V_LENDStatus
	                                GROUP BY PTypeid,ItemID,IsCombined,KtypeID,CargoID
	                                UNION ALL
	                                SELECT 	PTypeId ,ItemID,IsCombined,KtypeID,CargoID,0 Qty,0 LendQty,0 BorrowQty,	
			                                CASE WHEN ISNULL(SUM(SaleOrderQty - LimitSaleQty),0)>=0 THEN ISNULL(SUM(SaleOrderQty - LimitSaleQty),0) ELSE 0 END SaleOrderQty, 
			                                CASE WHEN ISNULL(SUM(BuyOrderQty - LimitBuyQty),0)>=0 THEN ISNULL(SUM(BuyOrderQty - LimitBuyQty),0) ELSE 0 END BuyOrderQty,
			                                0 RQty, 0 CQty
	                                FROM 	dbo.GoodsStocks_Order 
	                                GROUP BY PTypeid,ItemID,IsCombined,KtypeID,CargoID
	                                UNION ALL 
	                                SELECT 	PTypeId ,ItemID,IsCombined,KtypeID,	CargoID,0 Qty,0 LendQty,0 BorrowQty,	
		                                0 SaleOrderQty,0 BuyOrderQty,ISNULL(SUM(RQty),0) RQty, ISNULL(SUM(CQty),0) CQty
	                                FROM 	dbo.GoodsStocks_Draft 
	                                GROUP BY PTypeid,ItemID,IsCombined,KtypeID,CargoID
                                )
                                SELECT PID AS GoodsErpID, 
	                                CASE WHEN ItemID=0 THEN CAST(PID AS VARCHAR)
                                    ELSE CAST(p.Pid AS VARCHAR)+ ''_''+CONVERT(VARCHAR,Data.IsCombined)+ ''_''+ +CONVERT(VARCHAR,ItemID)+ ''_''+ CAST(p.baseUnitId AS VARCHAR) 
                                  END Sku_ErpID ,
	                                KID AS WhsErpID,CargoID AS Position_ErpID,ISNULL(SUM('+@virtualqtysql+'),0) Qty
                                FROM Data
                                INNER JOIN PType p ON Data.PTypeID=p.TypeID
                                INNER JOIN Stock k ON Data.KTypeID=k.TypeID
                                WHERE p.isservice=0	and p.iscombinationproduct = 0 AND p.WdSyncFlag=1 AND k.WdSyncFlag=1'+@WhereSql+'
                                GROUP BY PID,baseUnitId,ItemID,IsCombined,Kid,CargoID
                                UNION ALL
                                SELECT PID AS GoodsErpID, 
	                                CASE WHEN ItemID=0 THEN CAST(PID AS VARCHAR)
                                    ELSE CAST(p.Pid AS VARCHAR)+ ''_''+CONVERT(VARCHAR,inout.IsCombined)+ ''_''+ +CONVERT(VARCHAR,ItemID)+ ''_''+ CAST(p.baseUnitId AS VARCHAR) 
                                  END Sku_ErpID ,
	                                KID AS WhsErpID,CargoID AS Position_ErpID,0 Qty FROM dbo.InOutstocktable inout
                                INNER JOIN PType p ON inout.PTypeID=p.TypeID
                                INNER JOIN Stock k ON inout.KTypeID=k.TypeID
                                WHERE p.isservice=0	and p.iscombinationproduct = 0 AND p.WdSyncFlag=1 AND k.WdSyncFlag=1'+@WhereSql+'
                                 AND NOT EXISTS(SELECT 1 FROM data WHERE data.PTypeid=inout.PTypeid AND data.KtypeID=inout.KtypeID AND data.CargoID=inout.CargoID
	                                AND data.ItemID=inout.ItemID AND data.IsCombined=inout.IsCombined)'+@InoutWhereSql+'
                                GROUP BY PID,baseUnitId,ItemID,IsCombined,Kid,CargoID
                                '
                                EXEC(@sql)
                        ";
                    where += string.Format(@"  AND k.UserCode IN ({0}) ", codeWherehas.ToString().TrimEnd(','));
                }
                else
                {
                    // The non-virtual branch runs the same three-group query as GetStockByStockID
                    // but filters on warehouse UserCode instead of stock-row ids.
                    tempsql = @"
                            SELECT WhsErpID,GoodsErpID,Sku_ErpID,Position_ErpID,SUM(Qty) AS Qty FROM                             
                            (
                                        SELECT s.Kid AS WhsErpID, p.Pid AS GoodsErpID, CONVERT(VARCHAR, Pid)+'_'+CONVERT(VARCHAR, customitemfrom)+'_'+CONVERT(VARCHAR, crv.id)+'_'+CONVERT(VARCHAR, p.baseUnitId) AS Sku_ErpID, pt.CargoID AS Position_ErpID,{1} FROM GOODSSTOCKS_QTY gs
                                           INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
                                           INNER JOIN CustomReferenceValue crv ON p.customitemid = crv.itemsid AND gs.ItemID = crv.id 
                                           INNER JOIN dbo.Stock s ON gs.KTypeID = s.typeId
                                           INNER JOIN CargoType pt ON gs.CargoID = pt.CargoID
                                           WHERE gs.Iscombined = 1 AND p.WdSyncFlag = 1 AND s.parid<> 'root' {0}
                                        UNION ALL
                                        SELECT s.Kid AS WhsErpID, p.Pid AS GoodsErpID, CONVERT(VARCHAR, Pid)+'_'+CONVERT(VARCHAR, customitemfrom)+'_'+CONVERT(VARCHAR, crv._Id)+'_'+CONVERT(VARCHAR, p.baseUnitId) AS Sku_ErpID, pt.CargoID AS Position_ErpID,{1} FROM GOODSSTOCKS_QTY gs
                                           INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
                                           INNER JOIN xw_SelfData crv ON p.customitemid = crv.DataTypeId AND crv.[_Id] = gs.ItemID AND crv.ParTypeId<> 'root'
                                           INNER JOIN dbo.Stock s ON gs.KTypeID = s.typeId
                                           INNER JOIN CargoType pt ON gs.CargoID = pt.CargoID
                                           WHERE gs.Iscombined = 0 AND p.WdSyncFlag = 1 AND s.parid<> 'root' {0}
                                        UNION ALL
                                        SELECT s.Kid AS WhsErpID, p.Pid AS GoodsErpID, CONVERT(VARCHAR, p.Pid) AS Sku_ErpID, pt.CargoID AS Position_ErpID,{1} FROM GOODSSTOCKS_QTY gs
                                        INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
                                        INNER JOIN dbo.Stock s ON gs.KTypeID = s.typeId
                                        INNER JOIN CargoType pt ON gs.CargoID = pt.CargoID
                                        WHERE gs.ItemID = 0 AND p.WdSyncFlag = 1 AND s.parid<> 'root' {0}
                            ) T
                            GROUP BY WhsErpID,GoodsErpID,Sku_ErpID,Position_ErpID 
                        ";
                    where += string.Format(@"  AND s.UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
                    // Same two-pass Format as in GetStockByStockID: {1} becomes gs.Qty for
                    // BookStock or gs.Qty minus gs.LockNumber otherwise, and {0} is kept for the
                    // filter.
                    sql = string.Format(tempsql
                    , "{0}"//库存对象
                    , stockType == (int)StockType.BookStock ? "gs.Qty" : "(gs.Qty - gs.LockNumber) AS Qty " //商品库存数量
                    );
                }
            }
            else if (DefaultSetting.Product == ERPProduct.cosun)
            {
                // cosun reports current stock from GoodsStockdetail, plus zero-quantity lines for
                // goods on DlyNdx bills dated within the last 15 days that have no GoodsStocks row
                // in the listed warehouses; DISTINCT keeps one such line per key. The filter text
                // appears three times in this template.
                string tempsql = string.Empty;

                tempsql = @"  SELECT s.Rec AS WhsErpID, p.Rec AS GoodsErpID,cast(p.rec as varchar(50))+'-'+cast(gsdetail.colorid as varchar(50))+'-'+cast(gsdetail.sizeid as varchar(50)) AS Sku_ErpID, '' AS Position_ErpID,isnull(gsdetail.Qty,0) Qty 
	                            from  GoodsStocks gs
		                            inner join ptype as p on gs.ptypeid=p.typeid
		                            --inner join ptypecolor as g on p.typeid = g.ptypeid
		                            --inner join ptypesize as h on p.typeid = h.ptypeid
		                            inner join stock as s on gs.ktypeid = s.typeid and s.deleted= 0 AND s.typeid NOT IN ('00000','00001','00003','00007','99999') AND LEFT (s.TypeID,5)<> '00004' AND LEFT (s.TypeID,5)<> '00003'
		                            inner join GoodsStockdetail as gsdetail on gsdetail.orderid = gs.orderid 					
		                            WHERE p.UpFlag = 1 AND s.parid<> '0' {0}
                                union all
                                    SELECT distinct s.Rec AS WhsErpID, p.Rec AS GoodsErpID,cast(p.rec as varchar(50))+'-'+cast(gsdetail.colorid as varchar(50))+'-'+cast(gsdetail.sizeid as varchar(50)) AS Sku_ErpID, '' AS Position_ErpID,0 AS Qty 
	                            from  DlyData gs
                                    inner join DlyNdx bill ON gs.vchcode = bill.vchcode 
		                            inner join ptype as p on gs.ptypeid=p.typeid
		                            --inner join ptypecolor as g on p.typeid = g.ptypeid
		                            --inner join ptypesize as h on p.typeid = h.ptypeid
		                            inner join stock as s on gs.ktypeid = s.typeid and s.deleted= 0 AND s.typeid NOT IN ('00000','00001','00003','00007','99999') AND LEFT (s.TypeID,5)<> '00004' AND LEFT (s.TypeID,5)<> '00003'
		                            inner join DlyDataDetail as gsdetail on gsdetail.DlyOrder = gs.DlyOrder 
		                            where p.UpFlag = 1 AND s.parid<> '0' and bill.date > DATEADD(day, -15, getdate()) {0} AND gs.ptypeid not in (SELECT gs.ptypeid from  GoodsStocks gs
		                            inner join ptype as p on gs.ptypeid=p.typeid
		                            --inner join ptypecolor as g on p.typeid = g.ptypeid
		                            --inner join ptypesize as h on p.typeid = h.ptypeid
		                            inner join stock as s on gs.ktypeid = s.typeid and s.deleted= 0 AND s.typeid NOT IN ('00000','00001','00003','00007','99999') AND LEFT (s.TypeID,5)<> '00004' AND LEFT (s.TypeID,5)<> '00003'
		                            inner join GoodsStockdetail as gsdetail on gsdetail.orderid = gs.orderid --and gsdetail.sizeid = h.sizeid and gsdetail.colorid =  g.colorid					
		                            WHERE p.UpFlag = 1 AND s.parid<> '0' {0} )  
                        ";
                where += string.Format(@"  AND s.UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
                sql = tempsql;
            }
            else if (DefaultSetting.Product == ERPProduct.tg)
            {
                string tempsql = string.Empty;

                // tg reports VirtualQty for ActualStockVir, VirtualQty + Qty + WayQty for
                // stockType 4 (2 + 10 + 3 gives 15), and Qty for any other value.
                if (stockType == (int)StockType.ActualStockVir)
                {
                    tempsql = @" SELECT s.Rec AS WhsErpID, p.Rec AS GoodsErpID, CONVERT(VARCHAR(24),p.Rec,113) + '-' + CONVERT(VARCHAR(24),gsdetail.ColorID,113) + '-' + CONVERT(VARCHAR(24),gsdetail.SizeId,113)  AS Sku_ErpID, '' AS Position_ErpID,gsdetail.VirtualQty AS Qty FROM goodsstocks gs
	                            INNER JOIN dbo.goodsstockdetail gsdetail ON gs.OrderId = gsdetail.OrderId
                                INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
                                INNER JOIN dbo.Stock s ON gs.KTypeID = s.typeId
                                WHERE p.UpFlag = 1 AND s.parid<> '0' {0}
                        ";
                }
                else if (stockType == 4)
                {
                    tempsql = @" SELECT s.Rec AS WhsErpID, p.Rec AS GoodsErpID, CONVERT(VARCHAR(24),p.Rec,113) + '-' + CONVERT(VARCHAR(24),gsdetail.ColorID,113) + '-' + CONVERT(VARCHAR(24),gsdetail.SizeId,113)  AS Sku_ErpID, '' AS Position_ErpID,(gsdetail.VirtualQty + gsdetail.Qty + gsdetail.WayQty) AS Qty FROM goodsstocks gs
	                            INNER JOIN dbo.goodsstockdetail gsdetail ON gs.OrderId = gsdetail.OrderId
                                INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
                                INNER JOIN dbo.Stock s ON gs.KTypeID = s.typeId
                                WHERE p.UpFlag = 1 AND s.parid<> '0' {0}
                        ";
                }
                else
                {
                    tempsql = @" SELECT s.Rec AS WhsErpID, p.Rec AS GoodsErpID, CONVERT(VARCHAR(24),p.Rec,113) + '-' + CONVERT(VARCHAR(24),gsdetail.ColorID,113) + '-' + CONVERT(VARCHAR(24),gsdetail.SizeId,113)  AS Sku_ErpID, '' AS Position_ErpID,gsdetail.Qty FROM goodsstocks gs
	                            INNER JOIN dbo.goodsstockdetail gsdetail ON gs.OrderId = gsdetail.OrderId
                                INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
                                INNER JOIN dbo.Stock s ON gs.KTypeID = s.typeId
                                WHERE p.UpFlag = 1 AND s.parid<> '0' {0}
                        ";
                }
                where += string.Format(@"  AND s.UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
                sql = tempsql;
            }
            else if (DefaultSetting.Product == ERPProduct.jfg || DefaultSetting.Product == ERPProduct.zgjt)
            {
                string tempsql = string.Empty;

                // For jfg and zgjt, stockType 3 reads factgoods with its optional Position row;
                // other values read GoodsStocks with an empty position. Both need UpFlag 1 on
                // warehouse and goods, and the SKU id is the goods Rec.
                if (stockType == 3)
                {
                    tempsql = @" SELECT s.Rec AS WhsErpID, p.Rec AS GoodsErpID, p.Rec  AS Sku_ErpID, isnull(pt.Rec,'') Position_ErpID ,gs.Qty FROM dbo.factgoods gs
	                            INNER JOIN dbo.Stock s ON s.typeid = gs.KtypeId 
	                            INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
								LEFT JOIN dbo.Position pt ON pt.KtypeID = s.typeId AND gs.Position = pt.TypeId
	                            WHERE  s.UpFlag = 1 AND p.UpFlag = 1 {0} 
                            ";
                }
                else
                {
                    // The commented-out query above the ALL marker also contains {0}, which Format
                    // fills, but the text stays inside the comment and never runs.
                    tempsql = @" --SELECT s.Rec AS WhsErpID, p.Rec AS GoodsErpID, p.Rec AS Sku_ErpID, pt.Rec AS Position_ErpID,gs.Qty FROM factgoods gs
	                         --   INNER JOIN dbo.Stock s ON s.typeid = gs.KtypeId 
	                         --   INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
	                         --   INNER JOIN dbo.Position pt ON pt.KtypeID = s.typeId AND gs.Position = pt.TypeId
	                          --  WHERE s.bPosition = 1 AND s.UpFlag = 1 AND p.UpFlag = 1 AND pt.UpFlag = 1 {0}
                            -- ALL	
                            SELECT s.Rec AS WhsErpID, p.Rec AS GoodsErpID, p.Rec  AS Sku_ErpID, '' AS Position_ErpID,gs.Qty FROM dbo.GoodsStocks gs
	                            INNER JOIN dbo.Stock s ON s.typeid = gs.KtypeId 
	                            INNER JOIN dbo.ptype p ON gs.PtypeId = p.typeId
	                            WHERE  s.UpFlag = 1 AND p.UpFlag = 1  {0} 
                        ";
                }
                where += string.Format(@"  AND s.UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
                sql = tempsql;
            }
            else if (DefaultSetting.Product == ERPProduct.yonghaiguan)
            {
                string tempsql = string.Empty;

                // yonghaiguan sums Qty per warehouse, goods and position; the LEFT JOIN to
                // klocation leaves Position_ErpID null for lines whose GRec has no match.
                tempsql = @" SELECT s.Rec AS WhsErpID, p.Rec AS GoodsErpID, p.Rec AS Sku_ErpID, pt.Rec AS Position_ErpID,SUM(gs.Qty) Qty FROM dbo.goodsstocks gs
                                INNER JOIN dbo.Stock s ON gs.KRec = s.Rec
                                INNER JOIN dbo.ptype p ON gs.PRec = p.Rec
                                LEFT JOIN klocation pt ON gs.GRec = pt.Rec
                                WHERE s.UpFlag = 1 AND p.deleted = 0 AND p.UpFlag = 1 {0}
								group by s.Rec,p.Rec,p.Rec, pt.Rec   
                        ";
                where += string.Format(@"  AND s.UserCode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
                sql = tempsql;
            }
            // Fills {0} with the chosen filter; for the diantuan virtual branch this places the
            // quoted code list inside the @WhereSql literal.
            return Db.ExecuteSQL(string.Format(sql, where));
        }

        #region 序列号逆向使用
        /// <summary>
        /// 查询序列号删除用
        /// </summary>
        /// <param name="vchcodes"></param>
        /// <returns></returns>
        public DataTable GetDeleteSerialNum(List<long> vchcodes)
        {
            // Given bill codes, returns the serials whose bill is among them and is recorded in
            // Plu_EShopBillRelation with LCBillType 11; GetAddSerialNum runs the same queries with
            // type 45.
            string sql = string.Empty;
            string where = string.Empty;
            StringBuilder codeWhere = new StringBuilder();
            int num = 0;
            // The bill codes are long values bound as @Vchcode1, @Vchcode2 and so on, numbered
            // from 1.
            foreach (long model in vchcodes)
            {
                num++;
                this.Db.AddParameter(string.Format("@Vchcode{0}", num), model);
                codeWhere.AppendFormat("@Vchcode{0},", num);
            }

            if (DefaultSetting.Product == ERPProduct.Direct)
            {
                // MAX(vchcode) per goods, warehouse and serial picks each serial's latest bill
                // before the IN filter, so a serial on bills 100 and 120 is returned for the list
                // 120 but not for the list 100.
                sql = @" SELECT p.ptypeid AS GoodsErpID,ktypeid AS WhsErpID,snNo AS SerialNum,'' AS WhsPtErpID,'' AS Remark,p.ptypeid+'_0_' AS SKUErpID,p.pfullname AS GoodsName FROM ( SELECT MAX(vchcode) AS vchcode,ptypeid ,ktypeid,snNo FROM Sn_dlySale GROUP BY ptypeid ,ktypeid,snNo ) sn
                            INNER JOIN (SELECT DISTINCT LCBillNO,LCBillType FROM  Plu_EShopBillRelation ) ebr ON sn.vchcode = ebr.LCBillNO 
                            INNER JOIN dbo.ptype p ON p.ptypeid = sn.ptypeid 
                            WHERE ebr.LCBillType = 11 {0}
                ";
                where += string.Format(@"  AND sn.vchcode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            // This is a separate if rather than else-if; Product holds one value, so only one
            // branch sets sql. jshcddll also groups by Sltypeid, giving one row per serial and
            // position.
            if (DefaultSetting.Product == ERPProduct.jshcddll)
            {
                sql = @" SELECT p.ptypeid AS GoodsErpID,ktypeid AS WhsErpID,snNo AS SerialNum,Sltypeid AS WhsPtErpID,'' AS Remark,p.ptypeid+'_0_' AS SKUErpID,p.pfullname AS GoodsName FROM ( SELECT MAX(vchcode) AS vchcode,ptypeid ,ktypeid,snNo,Sltypeid FROM Sn_dlySale GROUP BY ptypeid ,ktypeid,snNo,Sltypeid ) sn
                            INNER JOIN (SELECT DISTINCT LCBillNO,LCBillType FROM  Plu_EShopBillRelation ) ebr ON sn.vchcode = ebr.LCBillNO 
                            INNER JOIN dbo.ptype p ON p.ptypeid = sn.ptypeid 
                            WHERE ebr.LCBillType = 11 {0}
                ";
                where += string.Format(@"  AND sn.vchcode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.diantuan)
            {
                // diantuan reads gp_inoutPtypeSerial by the outgoing warehouse OutKtyeID in the
                // usual three item groups; grouping includes BillNumberid, so the filter tests
                // BillNumberid directly and each bill keeps its own rows.
                sql = @" SELECT p.Pid AS GoodsErpID,s.Kid AS WhsErpID,Serial AS SerialNum,CargoID AS WhsPtErpID,'' AS Remark,CONVERT(VARCHAR,Pid)+'_'+CONVERT(VARCHAR,customitemfrom)+'_'+CONVERT(VARCHAR,crv.id)+'_'+CONVERT(VARCHAR,p.baseUnitId) AS SKUErpID,p.FullName AS GoodsName FROM (SELECT MAX(ID) AS ID,BillNumberid,PtypeID,OutKtyeID,Serial,CargoID,ItemID FROM dbo.gp_inoutPtypeSerial WHERE IsCombined = 1 GROUP BY BillNumberid,PtypeID,OutKtyeID,Serial,CargoID,ItemID) sn
			                INNER JOIN (SELECT DISTINCT LCBillNO,LCBillType FROM  Plu_EShopBillRelation ) ebr ON sn.BillNumberid = ebr.LCBillNO 
                            INNER JOIN dbo.ptype p ON p.typeId = sn.ptypeid 
                            INNER JOIN CustomReferenceValue crv ON p.customitemid = crv.itemsid AND crv.id = sn.ItemID
                            INNER JOIN dbo.Stock s ON sn.OutKtyeID = s.typeId 
                            WHERE ebr.LCBillType = 11 {0}
                        UNION ALL 
                        SELECT p.Pid AS GoodsErpID,s.Kid AS WhsErpID,Serial AS SerialNum,CargoID AS WhsPtErpID,'' AS Remark,CONVERT(VARCHAR,Pid)+'_'+CONVERT(VARCHAR,customitemfrom)+'_'+CONVERT(VARCHAR,crv._Id)+'_'+CONVERT(VARCHAR,p.baseUnitId) AS SKUErpID,p.FullName AS GoodsName FROM (SELECT MAX(ID) AS ID,BillNumberid,PtypeID,OutKtyeID,Serial,CargoID,ItemID FROM dbo.gp_inoutPtypeSerial WHERE IsCombined = 0 GROUP BY BillNumberid,PtypeID,OutKtyeID,Serial,CargoID,ItemID) sn
			                INNER JOIN (SELECT DISTINCT LCBillNO,LCBillType FROM  Plu_EShopBillRelation ) ebr ON sn.BillNumberid = ebr.LCBillNO 
                            INNER JOIN dbo.ptype p ON p.typeId = sn.ptypeid 
                            INNER JOIN xw_SelfData crv ON p.customitemid = crv.DataTypeId AND crv.ParTypeId <> 'root' AND crv.[_Id] = sn.ItemID
                            INNER JOIN dbo.Stock s ON sn.OutKtyeID = s.typeId 
                            WHERE ebr.LCBillType = 11 {0}
                        UNION ALL 
                        SELECT p.Pid AS GoodsErpID,s.Kid AS WhsErpID,Serial AS SerialNum,CargoID AS WhsPtErpID,'' AS Remark,CONVERT(VARCHAR,p.Pid) AS SKUErpID,p.FullName AS GoodsName FROM (SELECT MAX(ID) AS ID,BillNumberid,PtypeID,OutKtyeID,Serial,CargoID FROM dbo.gp_inoutPtypeSerial WHERE ItemID = 0 GROUP BY BillNumberid,PtypeID,OutKtyeID,Serial,CargoID) sn
			                INNER JOIN (SELECT DISTINCT LCBillNO,LCBillType FROM Plu_EShopBillRelation ) ebr ON sn.BillNumberid = ebr.LCBillNO 
                            INNER JOIN dbo.ptype p ON p.typeId = sn.ptypeid 
                            INNER JOIN dbo.Stock s ON sn.OutKtyeID = s.typeId 
                            WHERE ebr.LCBillType = 11 {0} 
                ";
                where += string.Format(@"  AND sn.BillNumberid IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.jfg || DefaultSetting.Product == ERPProduct.zgjt)
            {
                // jfg and zgjt read DlySN with the same latest-bill rule and LEFT JOIN positions
                // by warehouse, ISNULLed to an empty string.
                sql = @" SELECT p.Rec AS GoodsErpID,s.Rec AS WhsErpID,sn AS SerialNum,ISNULL(pt.Rec,'') AS WhsPtErpID,'' AS Remark,p.Rec AS SKUErpID,p.fullname AS GoodsName 
			  FROM ( SELECT MAX(vchcode) AS vchcode,ptypeid ,ktypeid,sn FROM DlySN GROUP BY ptypeid ,ktypeid,sn ) sn
                            INNER JOIN (SELECT DISTINCT LCBillNO,LCBillType FROM  Plu_EShopBillRelation ) ebr ON sn.vchcode = ebr.LCBillNO 
                            INNER JOIN dbo.ptype p ON p.typeid = sn.ptypeid 
			                inner join Stock s on sn.KtypeId = s.typeId
			                left join Position pt on s.typeId = pt.KtypeID
                            WHERE ebr.LCBillType = 11 {0}
                ";
                where += string.Format(@"  AND sn.vchcode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.yonghaiguan)
            {
                // yonghaiguan derives serials from salebill, SNInout and snlist, taking
                // MAX(BillID) per goods, warehouse, position and serial; warehouse and position
                // ids come straight from KRec and GRec.
                sql = @" SELECT p.Rec AS GoodsErpID,KRec AS WhsErpID,snNo AS SerialNum,GRec AS WhsPtErpID,'' AS Remark,p.Rec AS SKUErpID,p.Fullname AS GoodsName 
			FROM ( SELECT MAX(b.BillID) AS vchcode,a.PRec ,a.KRec,a.GRec,c.SN AS snNo FROM salebill a 
inner join SNInout b on a.BillID = b.BillID
inner join snlist c on b.SNID = c.ID  
GROUP BY a.PRec ,a.KRec,a.PRec,a.GRec,c.SN  ) sn
                            INNER JOIN (SELECT DISTINCT LCBillNO,LCBillType FROM  Plu_EShopBillRelation ) ebr ON sn.vchcode = ebr.LCBillNO 
                            INNER JOIN dbo.ptype p ON p.Rec = sn.PRec 
                            WHERE ebr.LCBillType = 11  {0}
                ";
                where += string.Format(@"  AND sn.vchcode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }

            return Db.ExecuteSQL(string.Format(sql, where));
        }

        /// <summary>
        /// 查询序列号添加
        /// </summary>
        /// <param name="vchcodes"></param>
        /// <returns></returns>
        public DataTable GetAddSerialNum(List<long> vchcodes)
        {
            // Mirrors GetDeleteSerialNum with LCBillType 45 instead of 11; for diantuan it uses
            // the incoming warehouse InKtypeID instead of OutKtyeID.
            string sql = string.Empty;
            string where = string.Empty;
            StringBuilder codeWhere = new StringBuilder();
            int num = 0;
            foreach (long model in vchcodes)
            {
                num++;
                // Bill codes are bound as @Vchcode1 onward, the same names GetDeleteSerialNum
                // uses.
                this.Db.AddParameter(string.Format("@Vchcode{0}", num), model);
                codeWhere.AppendFormat("@Vchcode{0},", num);
            }

            if (DefaultSetting.Product == ERPProduct.Direct)
            {
                sql = @" SELECT p.ptypeid AS GoodsErpID,ktypeid AS WhsErpID,snNo AS SerialNum,'' AS WhsPtErpID,'' AS Remark,p.ptypeid+'_0_' AS SKUErpID,p.pfullname AS GoodsName FROM ( SELECT MAX(vchcode) AS vchcode,ptypeid ,ktypeid,snNo FROM Sn_dlySale GROUP BY ptypeid ,ktypeid,snNo ) sn
                            INNER JOIN (SELECT DISTINCT LCBillNO,LCBillType FROM  Plu_EShopBillRelation ) ebr ON sn.vchcode = ebr.LCBillNO 
                            INNER JOIN dbo.ptype p ON p.ptypeid = sn.ptypeid 
                            WHERE ebr.LCBillType = 45 {0}
                ";
                where += string.Format(@"  AND sn.vchcode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            if (DefaultSetting.Product == ERPProduct.jshcddll)
            {
                sql = @" SELECT p.ptypeid AS GoodsErpID,ktypeid AS WhsErpID,snNo AS SerialNum,Sltypeid AS WhsPtErpID,'' AS Remark,p.ptypeid+'_0_' AS SKUErpID,p.pfullname AS GoodsName FROM ( SELECT MAX(vchcode) AS vchcode,ptypeid ,ktypeid,snNo,Sltypeid FROM Sn_dlySale GROUP BY ptypeid ,ktypeid,snNo,Sltypeid ) sn
                            INNER JOIN (SELECT DISTINCT LCBillNO,LCBillType FROM  Plu_EShopBillRelation ) ebr ON sn.vchcode = ebr.LCBillNO 
                            INNER JOIN dbo.ptype p ON p.ptypeid = sn.ptypeid 
                            WHERE ebr.LCBillType = 45 {0}
                ";
                where += string.Format(@"  AND sn.vchcode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.diantuan)
            {
                // Column names of a UNION ALL come from its first SELECT, so the result column is
                // WhsErpID for every group whatever a later group aliases it as.
                sql = @" SELECT p.Pid AS GoodsErpID,s.Kid AS WhsErpID,Serial AS SerialNum,CargoID AS WhsPtErpID,'' AS Remark,CONVERT(VARCHAR,Pid)+'_'+CONVERT(VARCHAR,customitemfrom)+'_'+CONVERT(VARCHAR,crv.id)+'_'+CONVERT(VARCHAR,p.baseUnitId) AS SKUErpID,p.FullName AS GoodsName FROM (SELECT MAX(ID) AS ID,BillNumberid,PtypeID,InKtypeID,Serial,CargoID,ItemID FROM dbo.gp_inoutPtypeSerial WHERE IsCombined = 1 GROUP BY BillNumberid,PtypeID,InKtypeID,Serial,CargoID,ItemID) sn
			                INNER JOIN (SELECT DISTINCT LCBillNO,LCBillType FROM  Plu_EShopBillRelation ) ebr ON sn.BillNumberid = ebr.LCBillNO 
                            INNER JOIN dbo.ptype p ON p.typeId = sn.ptypeid 
                            INNER JOIN CustomReferenceValue crv ON p.customitemid = crv.itemsid AND crv.id = sn.ItemID 
                            INNER JOIN dbo.Stock s ON sn.InKtypeID = s.typeId 
                            WHERE ebr.LCBillType = 45 {0}
                        UNION ALL 
                        SELECT p.Pid AS GoodsErpID,s.Kid AS WhsErpID,Serial AS SerialNum,CargoID AS WhsPtErpID,'' AS Remark,CONVERT(VARCHAR,Pid)+'_'+CONVERT(VARCHAR,customitemfrom)+'_'+CONVERT(VARCHAR,crv._Id)+'_'+CONVERT(VARCHAR,p.baseUnitId) AS SKUErpID,p.FullName AS GoodsName FROM (SELECT MAX(ID) AS ID,BillNumberid,PtypeID,InKtypeID,Serial,CargoID,ItemID FROM dbo.gp_inoutPtypeSerial WHERE IsCombined = 0 GROUP BY BillNumberid,PtypeID,InKtypeID,Serial,CargoID,ItemID) sn
			                INNER JOIN (SELECT DISTINCT LCBillNO,LCBillType FROM  Plu_EShopBillRelation ) ebr ON sn.BillNumberid = ebr.LCBillNO 
                            INNER JOIN dbo.ptype p ON p.typeId = sn.ptypeid 
                            INNER JOIN xw_SelfData crv ON p.customitemid = crv.DataTypeId AND crv.ParTypeId <> 'root' AND crv.[_Id] = sn.ItemID
                            INNER JOIN dbo.Stock s ON sn.InKtypeID = s.typeId 
                            WHERE ebr.LCBillType = 45 {0}
                        UNION ALL 
                        SELECT p.Pid AS GoodsErpID,s.Kid AS WhsEkrpID,Serial AS SerialNum,CargoID AS WhsPtErpID,'' AS Remark,CONVERT(VARCHAR,p.Pid) AS SKUErpID,p.FullName AS GoodsName FROM (SELECT MAX(ID) AS ID,BillNumberid,PtypeID,InKtypeID,Serial,CargoID FROM dbo.gp_inoutPtypeSerial WHERE ItemID = 0 GROUP BY BillNumberid,PtypeID,InKtypeID,Serial,CargoID) sn
			                INNER JOIN (SELECT DISTINCT LCBillNO,LCBillType FROM  Plu_EShopBillRelation ) ebr ON sn.BillNumberid = ebr.LCBillNO 
                            INNER JOIN dbo.ptype p ON p.typeId = sn.ptypeid 
                            INNER JOIN dbo.Stock s ON sn.InKtypeID = s.typeId 
                            WHERE ebr.LCBillType = 45 {0} 
                ";
                where += string.Format(@"  AND sn.BillNumberid IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.jfg || DefaultSetting.Product == ERPProduct.zgjt)
            {
                // jfg and zgjt use the same DlySN query as the delete case, filtered on type 45.
                sql = @" SELECT p.Rec AS GoodsErpID,s.Rec AS WhsErpID,sn AS SerialNum,ISNULL(pt.Rec,'') AS WhsPtErpID,'' AS Remark,p.Rec AS SKUErpID,p.fullname AS GoodsName 
			  FROM ( SELECT MAX(vchcode) AS vchcode,ptypeid ,ktypeid,sn  FROM DlySN GROUP BY ptypeid ,ktypeid,sn ) sn
                            INNER JOIN (SELECT DISTINCT LCBillNO,LCBillType FROM  Plu_EShopBillRelation ) ebr ON sn.vchcode = ebr.LCBillNO 
                            INNER JOIN dbo.ptype p ON p.typeid = sn.ptypeid 
			                inner join Stock s on sn.KtypeId = s.typeId
			                left join Position pt on s.typeId = pt.KtypeID
                            WHERE ebr.LCBillType = 45  {0}
                ";
                where += string.Format(@"  AND sn.vchcode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }
            else if (DefaultSetting.Product == ERPProduct.yonghaiguan)
            {
                // yonghaiguan uses the same salebill-based query as the delete case, filtered on
                // type 45.
                sql = @" SELECT p.Rec AS GoodsErpID,KRec AS WhsErpID,snNo AS SerialNum,GRec AS WhsPtErpID,'' AS Remark,p.Rec AS SKUErpID,p.Fullname AS GoodsName 
			FROM ( SELECT MAX(b.BillID) AS vchcode,a.PRec ,a.KRec,a.GRec,c.SN AS snNo FROM salebill a 
inner join SNInout b on a.BillID = b.BillID
inner join snlist c on b.SNID = c.ID  
GROUP BY a.PRec ,a.KRec,a.PRec,a.GRec,c.SN ) sn
                            INNER JOIN (SELECT DISTINCT LCBillNO,LCBillType FROM  Plu_EShopBillRelation ) ebr ON sn.vchcode = ebr.LCBillNO 
                            INNER JOIN dbo.ptype p ON p.Rec = sn.PRec 
                            WHERE ebr.LCBillType = 45  {0}
                ";
                where += string.Format(@"  AND sn.vchcode IN ({0}) ", codeWhere.ToString().TrimEnd(','));
            }

            return Db.ExecuteSQL(string.Format(sql, where));
        }
        #endregion

        /// <summary>
        /// 获取当前版本
        /// </summary>
        /// <returns></returns>
        public int CheckIsCommVersion()
        {
            // Returns the TRADEVERSION value from sysdata as an integer, or 0 when no row exists;
            // several queries above test the same value for 4 inside their SQL.
            int isCommVersion = 0;
            string sql = @" SELECT SubValue FROM dbo.sysdata WHERE SubName='TRADEVERSION' ";
            var result = Db.SelectFirstRow(sql);
            if (result != null)
            {
                isCommVersion = Convert.ToInt32(result["SubValue"]);
            }
            return isCommVersion;
        }

        #region 【本地化仓库需求.修改版】
        /// <summary>
        /// 查询界面数据
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public DataTable QueryListData(WhsSyncModel queryParams, string userId, int accountId = 0)
        {
            // Builds the WMS warehouse query, takes filter text and parameters from DoWhere, adds
            // @Oper and runs it. DoWhere must run before ExecuteSQL because it registers its
            // parameters on Db.
            string wmsSql = string.Empty;

            #region 仓库状态是否启用
            // With accountId 0 the WMS join is left unrestricted by account.
            wmsSql = GetWmsSql(userId, accountId);
            #endregion

            string whereSql = this.DoWhere(queryParams);

            this.Db.AddParameter("@Oper", userId);
            // Fills the template's {0} with DoWhere's clauses and runs it with every parameter
            // registered so far.
            return this.Db.ExecuteSQL(string.Format(wmsSql, whereSql));
        }

        /// <summary>
        /// Returns a template listing leaf, non-deleted Stock rows with a non-empty kusercode,
        /// outer-joined to Plu_WMSWhsInfo so UpFlag reads 0 where no WMS row exists. A non-zero
        /// accountId is written into the join as a literal, so 7 gives AND WG.WMSAccountID=7; zero
        /// adds nothing. The {0} slot takes DoWhere's clauses, which refer to the s and WG aliases
        /// defined here.
        /// </summary>
        public string GetWmsSql(string userId, int accountId)
        {
            string wmsSql = @"SELECT 0 AS Mult,s.isStop,ISNULL(WG.UpFlag,0) UpFlag,s.ktypeid,s.kfullname,s.kname,s.kusercode,
			s.kcomment,s.knamepy FROM Stock s
            LEFT JOIN Plu_WMSWhsInfo WG ON WG.WhsERPID=CAST(S.KTYPEID AS VARCHAR)  " + (accountId != 0 ? string.Format(" AND WG.WMSAccountID={0}", accountId) : string.Empty) + @"
            WHERE ktypeid <> '00000' AND s.ksonnum = 0 and s.deleted = 0 and s.Kusercode <> '' {0} ";

            return wmsSql;
        }

        /// <summary>
        /// 根据条件构造SQL语句 1级
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public string DoWhere(WhsSyncModel queryParams)
        {
            // Throws when Db is null because every filter value is bound on it. Clauses are
            // appended in a fixed order (warehouse codes, ktypeids, upload flag, free-text
            // search), each starting with AND.
            if (this.Db == null) throw (new Exception("查询失败，原因：DbHelper不可用！"));
            string strSql = string.Empty;

            #region 仓库条件
            if (!string.IsNullOrEmpty(queryParams.WhsCode))
            {
                // Splits on commas and drops empty pieces, so A,,B binds @WhsCode0 = A and
                // @WhsCode1 = B and adds AND s.kusercode IN (@WhsCode0,@WhsCode1); numbering here
                // starts at 0.
                string[] whserpidList = queryParams.WhsCode.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                List<string> allParam = new List<string>();
                for (int i = 0; i < whserpidList.Length; i++)
                {
                    string id = whserpidList[i];
                    allParam.Add("@WhsCode" + i);
                    this.Db.AddParameter("@WhsCode" + i, id);
                }
                strSql = strSql + " AND  s.kusercode IN (" + string.Join(",", allParam) + ") ";
            }
            #endregion

            #region 仓库
            if (!string.IsNullOrEmpty(queryParams.KTypeID))
            {
                // KTypeID follows the same split with @KTypeID names and tests s.ktypeid.
                string[] whserpidList = queryParams.KTypeID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                List<string> allParam = new List<string>();
                for (int i = 0; i < whserpidList.Length; i++)
                {
                    string id = whserpidList[i];
                    allParam.Add("@KTypeID" + i);
                    this.Db.AddParameter("@KTypeID" + i, id);
                }
                strSql = strSql + " AND  s.ktypeid IN (" + string.Join(",", allParam) + ") ";

            }
            #endregion

            #region uploadflag
            // -1 or less means no flag filter. 0 also keeps warehouses with no WG row, because the
            // LEFT JOIN leaves WG.UPFLAG null for them; any other value needs an exact match.
            if (queryParams.UpFlag > -1)
            {
                if (queryParams.UpFlag == 0)
                {
                    strSql = strSql + " AND (WG.UPFLAG=@flag OR WG.UPFLAG IS NULL) ";
                }
                else
                {
                    strSql = strSql + " AND WG.UPFLAG=@flag ";
                }
                this.Db.AddParameter("@flag", queryParams.UpFlag);

            }
            #endregion

            #region 查找条件
            // Only defined WhsQueryColumns values are used. The field name is the enum value's
            // caption from EnumDescription and is written into the SQL as is, so the caption must
            // be a column expression valid against the s and WG aliases.
            if (Enum.IsDefined(typeof(WhsQueryColumns), queryParams.FindType))
            {
                string fldName = EnumDescription.GetField(queryParams.FindType)?.EnumCaption;
                if (!string.IsNullOrEmpty(fldName) && !string.IsNullOrEmpty(queryParams.FindText))
                {
                    strSql = strSql + "AND (" + fldName + " LIKE @FindText) ";
                    // Adding a char to a string concatenates, so FindText ab becomes %ab%.
                    this.Db.AddParameter("@FindText", '%' + queryParams.FindText + '%');
                }
            }
            #endregion

            // Returns an empty string when no filter is set, leaving the template's base
            // conditions alone.
            return strSql;
        }

        /// <summary>
        ///  查询界面数据
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="accountId"></param>
        /// <returns></returns>
        public DataTable QueryListDataAgain(WhsSyncModel queryParams, int accountId = 0)
        {
            #region 查询条件
            // Unlike GetWmsSql, the join always names an account, so accountId 0 becomes
            // WMSAccountID=0, and ktypeid 00000 is not excluded. When UpFlag is above -1,
            // DoWhere's flag clause is appended too; for a non-zero flag it requires
            // WG.UPFLAG=@flag, so warehouses with no WG row drop out despite the inline OR.
            string whereSql = this.DoWhere(queryParams);

            // WG is joined for the given accountId only and, when an upload flag is given, rows are
            // kept when WG.UPFLAG equals @flag or no WG row exists. Unlike QueryListData, this reads UpFlag from Stock
            // itself.
            string sql = "WITH kdata AS(\r\n" +
                            "                            SELECT 0 AS Mult,s.isStop,s.UpFlag,s.ktypeid,s.kfullname,s.kname,s.kusercode,kcomment,s.knamepy\r\n" +
                            "                            FROM Stock s  \r\n" +
                            "                           " + string.Format("LEFT JOIN Plu_WMSWhsInfo WG ON CAST(s.ktypeid AS VARCHAR) = WG.WhsERPID AND WG.WMSAccountID={0}", accountId) + @"
                           WHERE s.ksonnum = 0 AND s.deleted = 0 AND s.kusercode <> '' " + (queryParams.UpFlag > -1 ? " AND (WG.UPFLAG=@flag OR WG.UPFLAG IS NULL)  " : " ") + whereSql + @"
                           ) 
                           SELECT k.* FROM kdata k  ";
            #endregion

            // @flag and the other parameters were registered by DoWhere at the start of this
            // method, which is why that call comes before the text is run.
            return this.Db.ExecuteSQL(sql);
        }


        #endregion
    }
}
