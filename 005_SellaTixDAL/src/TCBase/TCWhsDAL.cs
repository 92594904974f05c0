/*
 * Lists dbo.Stock rows that are not deleted and have a zero sonnum or SonCount, with one method
 * per variant. Each variant returns the columns in its own shape. Every list method builds its
 * SELECT in a StringBuilder, adds optional LIKE filters for SearchStr and ExactSearchStr, and runs
 * it on the DbHelper it is given, so parameters go to that helper and not to this.Db. The variants
 * differ in which Stock column feeds TypeID and WhsID, which column decides inclusion and which
 * type IDs are left out.
 */
using SellaTix.Model.TCBase;
using SellaTix.Utils;
using System;
using System.Data;
using System.Linq;
using System.Text;

namespace SellaTix.DAL.TCBase
{
    /// <summary>
    /// 仓库查询数据访问层
    /// </summary>
    public class TCWhsDAL : DALParent
    {
        public TCWhsDAL() { }

        /// <summary>
        /// Db is assigned after base(connectionString) has run, so the instance ends up holding
        /// this new DbHelper.
        /// </summary>
        public TCWhsDAL(string connectionString)
            : base(connectionString)
        {
            this.Db = new Carpa.Web.Script.DbHelper(connectionString);
        }

        public TCWhsDAL(Carpa.Web.Script.DbHelper dbHelper)
            : base(dbHelper)
        {

        }

        /// <summary>
        /// WhsID comes from Kid and WhsName from FullName. Rows with parid 'root' are excluded, and
        /// Mult is the constant 0.
        /// </summary>
        public DataTable GetFenXiaoWhsList(TCWhsModel model, string userId, Carpa.Web.Script.DbHelper db)
        {
            try
            {
                StringBuilder stb = new StringBuilder("SELECT 0 Mult,\r\n\tdbo.Stock.TypeID ,\r\n\tdbo.Stock.parid,\r\n\tdbo.Stock.leveal,\r\n\tdbo.Stock.sonnum,\r\n\tdbo.Stock.soncount,\r\n\tdbo.Stock.FullName as WhsName,\r\n\tdbo.Stock.Name,\r\n\tdbo.Stock.UserCode AS WhsCode,\r\n\tdbo.Stock.Comment,\r\n\tdbo.Stock.deleted,\r\n\tdbo.Stock.[Add],\r\n\tdbo.Stock.Tel,\r\n\tdbo.Stock.LinkMan,\r\n\tdbo.Stock.PyCode,\r\n\tdbo.Stock.XiWaMaxNumber,\r\n\tdbo.Stock.STypeID,\r\n\tdbo.Stock.Kid as WhsID,\r\n\tdbo.Stock.WdSyncFlag\r\nFROM\r\n\t[dbo].[Stock]\r\nWHERE\r\n\tdbo.Stock.parid <> 'root' AND sonnum = 0\r\nAND deleted = 0");

                // Matches SearchStr as a substring of FullName or UserCode, so ab finds xaby. The
                // value is passed as a parameter and the % wildcards are joined to it inside SQL.
                if (!string.IsNullOrWhiteSpace(model.SearchStr))
                {
                    db.AddParameter("@SearchStr", model.SearchStr);
                    stb.Append(" AND ( FullName like '%' + @SearchStr + '%' OR UserCode like '%' + @SearchStr + '%' ) ");
                }

                // Uses the same substring match. When both strings are set the two conditions are
                // ANDed, so a row must contain both.
                if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
                {
                    db.AddParameter("@ExactSearchStr", model.ExactSearchStr);
                    stb.Append(" AND ( FullName like '%' + @ExactSearchStr + '%' OR UserCode like '%' + @ExactSearchStr + '%' ) ");
                }

                return db.ExecuteSQL(stb.ToString());
            }
            catch (Exception e)
            {
                // Only the message is kept, because the new Exception has no inner exception, so
                // callers do not see the original type or stack trace.
                throw new Exception(e.Message.ToString());
            }

        }

        public DataTable GetQianFangWhsList(TCWhsModel model, string userId, Carpa.Web.Script.DbHelper db)
        {
            try
            {
                // Rec feeds both TypeID and WhsID, so callers get the same value under both names
                // and only four columns.
                StringBuilder stb = new StringBuilder("SELECT dbo.Stock.Rec AS TypeID,dbo.Stock.Rec AS WhsID,dbo.Stock.FullName AS WhsName,dbo.Stock.UserCode AS WhsCode \r\nFROM dbo.Stock WHERE typeid <> '00000' AND Sonnum = 0 AND Deleted = 0 ");

                if (!string.IsNullOrWhiteSpace(model.SearchStr))
                {
                    db.AddParameter("@SearchStr", model.SearchStr);
                    stb.Append(" AND ( FullName like '%' + @SearchStr + '%' OR UserCode like '%' + @SearchStr + '%' ) ");
                }

                if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
                {
                    db.AddParameter("@ExactSearchStr", model.ExactSearchStr);
                    stb.Append(" AND ( FullName like '%' + @ExactSearchStr + '%' OR UserCode like '%' + @ExactSearchStr + '%' ) ");
                }

                return db.ExecuteSQL(stb.ToString());
            }
            catch (Exception e)
            {
                throw new Exception(e.Message.ToString());
            }
        }

        public DataTable GetCaiMaoWhsList(TCWhsModel model, string userId, Carpa.Web.Script.DbHelper db)
        {
            try
            {
                // Unlike the query above, TypeID keeps Stock.TypeID while WhsID comes from Rec.
                StringBuilder stb = new StringBuilder("SELECT dbo.Stock.TypeID,dbo.Stock.Rec AS WhsID,dbo.Stock.FullName AS WhsName,dbo.Stock.UserCode AS WhsCode \r\nFROM dbo.Stock WHERE typeid <> '00000' AND Sonnum = 0 AND Deleted = 0 ");

                if (!string.IsNullOrWhiteSpace(model.SearchStr))
                {
                    db.AddParameter("@SearchStr", model.SearchStr);
                    stb.Append(" AND ( FullName like '%' + @SearchStr + '%' OR UserCode like '%' + @SearchStr + '%' ) ");
                }

                if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
                {
                    db.AddParameter("@ExactSearchStr", model.ExactSearchStr);
                    stb.Append(" AND ( FullName like '%' + @ExactSearchStr + '%' OR UserCode like '%' + @ExactSearchStr + '%' ) ");
                }

                return db.ExecuteSQL(stb.ToString());
            }
            catch (Exception e)
            {
                throw new Exception(e.Message.ToString());
            }
        }

        public DataTable GetValviLixNetWhsList(TCWhsModel model, string userId, Carpa.Web.Script.DbHelper db)
        {
            try
            {
                // Rows qualify by SonCount = 0 rather than SonNum, with no TypeID exclusions. Rec
                // feeds WhsID, and the branch and KCustom1 to KCustom5 columns are passed through.
                StringBuilder stb = new StringBuilder(@"SELECT
                            dbo.Stock.TypeID ,
                            dbo.Stock.Rec AS WhsID,
                            dbo.Stock.ParID,
                            dbo.Stock.Leveal,
                            dbo.Stock.SonNum,
                            dbo.Stock.SonCount,
                            dbo.Stock.FullName AS WhsName,
                            dbo.Stock.Name,
                            dbo.Stock.UserCode AS WhsCode,
                            dbo.Stock.Comment,
                            dbo.Stock.Deleted,
                            dbo.Stock.NamePY,
                            dbo.Stock.BranchID,
                            dbo.Stock.UpdateTag,
                            dbo.Stock.BranchType,
                            dbo.Stock.KCustom1,
                            dbo.Stock.KCustom2,
                            dbo.Stock.KCustom3,
                            dbo.Stock.KCustom4,
                            dbo.Stock.KCustom5,
                            dbo.Stock.IsDefault
                            FROM
                            dbo.Stock
                            WHERE SonCount = 0 AND deleted = 0 ");

                if (!string.IsNullOrWhiteSpace(model.SearchStr))
                {
                    db.AddParameter("@SearchStr", model.SearchStr);
                    stb.Append(" AND ( FullName like '%' + @SearchStr + '%' OR UserCode like '%' + @SearchStr + '%' ) ");
                }

                if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
                {
                    db.AddParameter("@ExactSearchStr", model.ExactSearchStr);
                    stb.Append(" AND ( FullName like '%' + @ExactSearchStr + '%' OR UserCode like '%' + @ExactSearchStr + '%' ) ");
                }
                return db.ExecuteSQL(stb.ToString());
            }
            catch (Exception e)
            {
                throw new Exception(e.Message.ToString());
            }
        }

        public DataTable GetValviLixSWhsList(TCWhsModel model, string userId, Carpa.Web.Script.DbHelper db)
        {
            try
            {
                // Uses the same columns as the query above, but rows qualify by SonNum = 0. It
                // excludes the five listed TypeIDs and any TypeID whose first five characters are
                // 00004 or 00003.
                StringBuilder stb = new StringBuilder(@"SELECT
                            dbo.Stock.TypeID ,
                            dbo.Stock.Rec AS WhsID,
                            dbo.Stock.ParID,
                            dbo.Stock.Leveal,
                            dbo.Stock.SonNum,
                            dbo.Stock.SonCount,
                            dbo.Stock.FullName AS WhsName,
                            dbo.Stock.Name,
                            dbo.Stock.UserCode AS WhsCode,
                            dbo.Stock.Comment,
                            dbo.Stock.Deleted,
                            dbo.Stock.NamePY,
                            dbo.Stock.BranchID,
                            dbo.Stock.UpdateTag,
                            dbo.Stock.BranchType,
                            dbo.Stock.KCustom1,
                            dbo.Stock.KCustom2,
                            dbo.Stock.KCustom3,
                            dbo.Stock.KCustom4,
                            dbo.Stock.KCustom5,
                            dbo.Stock.IsDefault
                            FROM
                            dbo.Stock
                            WHERE SonNum = 0 AND deleted = 0 AND typeid not in ('00000','00001','00003','00007','99999') AND LEFT(TypeID,5) <> '00004' AND LEFT(TypeID,5) <> '00003' ");

                if (!string.IsNullOrWhiteSpace(model.SearchStr))
                {
                    db.AddParameter("@SearchStr", model.SearchStr);
                    stb.Append(" AND ( FullName like '%' + @SearchStr + '%' OR UserCode like '%' + @SearchStr + '%' ) ");
                }

                if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
                {
                    db.AddParameter("@ExactSearchStr", model.ExactSearchStr);
                    stb.Append(" AND ( FullName like '%' + @ExactSearchStr + '%' OR UserCode like '%' + @ExactSearchStr + '%' ) ");
                }
                return db.ExecuteSQL(stb.ToString());
            }
            catch (Exception e)
            {
                throw new Exception(e.Message.ToString());
            }
        }

        public DataTable GetHHWhsList(TCWhsModel model, string userId, Carpa.Web.Script.DbHelper db)
        {
            try
            {
                // This Stock layout has k-prefixed columns, so TypeID and WhsID both come from
                // ktypeid and the search filters test kfullname and kusercode.
                StringBuilder stb = new StringBuilder(" SELECT 0 Mult ,kfullname AS WhsName,kusercode AS WhsCode,UpFlag,ktypeid AS TypeID,ktypeid AS WhsID FROM dbo.Stock k WHERE ktypeid <> '00000' AND ksonnum = 0 AND deleted = 0 ");
                // ShowUpload keeps only rows with UpFlag = 1. The condition goes in before the
                // search filters, and the newline from AppendLine is ordinary whitespace in the
                // SQL.
                if (model.ShowUpload)
                {
                    stb.AppendLine("AND k.UpFlag = 1 ");
                }

                if (!string.IsNullOrWhiteSpace(model.SearchStr))
                {
                    db.AddParameter("@SearchStr", model.SearchStr);
                    stb.Append(" AND ( kfullname like '%' + @SearchStr + '%' OR kusercode like '%' + @SearchStr + '%' ) ");
                }

                if (!string.IsNullOrWhiteSpace(model.ExactSearchStr))
                {
                    db.AddParameter("@ExactSearchStr", model.ExactSearchStr);
                    stb.Append(" AND ( kfullname like '%' + @ExactSearchStr + '%' OR kusercode like '%' + @ExactSearchStr + '%' ) ");
                }
                return db.ExecuteSQL(stb.ToString());
            }
            catch (Exception e)
            {
                throw new Exception(e.Message.ToString());
            }
        }
    }
}
