/*
 * Reads and writes which records of a base type each role may use, for types such as EShop, BType,
 * Whs, Store and Employee. Table and column names are built from baseType as BD_{baseType},
 * Plu_SS_{baseType}_Jur and {name}ID/Code/Name. Employee becomes Ely in column names but not in
 * table names, and each built name passes through QuoteName while values go in as Db parameters.
 * SaveBaseLimit replaces a role's grant rows and SaveLimitTag sets flag columns on the role row.
 * The query methods left-join grants onto the base table to produce HasLimit, and
 * QueryHasBaseLimit checks an operator against a single record.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using Carpa.Web.Script;

namespace SellaTix.DAL.SysSet
{
    /// <summary>
    /// 角色对各种基础资料的使用限制设置数据访问层
    /// </summary>
    public class BaseLimitDAL : DALParent
    {
        /// <summary>
        /// Replaces the role's grants for one base type. It first clears the role's existing rows
        /// through DBUtils.Delete keyed on RoleID, then inserts one row per list item in a single
        /// multi-row INSERT, and returns true when that INSERT reports an affected row.
        /// </summary>
        public bool SaveBaseLimit(RoleLimitModel model, string baseType, System.Collections.IList listBase)
        {
            //1.删除已存在的角色权限
            //2.新增角色权限
            string tableName = QuoteName(string.Format("Plu_SS_{0}_Jur", baseType));
            // Ely replaces Employee only in the ID column and the item key, so the table stays
            // Plu_SS_Employee_Jur.
            string baseTypeName = baseType == "Employee" ? "Ely" : baseType;
            DBUtils.Delete(this, tableName, model, new string[] { "RoleID" });

            // This check comes after the delete, so a null or empty list removes all of the role's
            // grants of this type and still returns true.
            if (listBase == null || listBase.Count == 0)
                return true;

            System.Text.StringBuilder values = new System.Text.StringBuilder();
            for (int i = 0; i < listBase.Count; i++)
            {
                // Each list item must be an IHashObject, because the cast throws for anything
                // else.
                Carpa.Web.Script.IHashObject ho = (Carpa.Web.Script.IHashObject)listBase[i];

                string parameter = string.Format("@BaseID{0}", i);
                // The ID is read from the item's {name}ID key, for example WhsID for baseType Whs
                // or ElyID for Employee.
                Db.AddParameter(parameter, ho[string.Format("{0}ID", baseTypeName)]);
                // The comma is added only once the builder holds text, so two items produce
                // (@RoleID,@BaseID0),(@RoleID,@BaseID1).
                values.AppendFormat("{0}({1},{2})", values.Length > 0 ? "," : string.Empty, "@RoleID", parameter);
            }
            // A single @RoleID parameter serves every row of the INSERT.
            Db.AddParameter("@RoleID", model.RoleID);
            string sql = string.Format("INSERT INTO {0}(RoleID, {1}) VALUES {2}", tableName, QuoteName(baseTypeName + "ID"), values.ToString());

            return Db.ExecuteNonQuerySQL(sql) > 0;
        }

        /// <summary>
        /// Writes one column per item into Plu_SS_Role for this role. Column names come from LimitTag
        /// and are bracket-quoted, while the values are parameters. An empty list yields "SET "
        /// with no columns, and that SQL fails.
        /// </summary>
        public bool SaveLimitTag(RoleLimitModel model, System.Collections.IList list)
        {
            StringBuilder values = new StringBuilder();
            int index = 0;
            foreach (IHashObject ho in list)
            {
                string parameter = string.Format("@LimitTag{0}", index);
                Db.AddParameter(parameter, ho["LimitTagVal"]);
                // Items {LimitTag: WhsLimitTag, LimitTagVal: 1} and {LimitTag: StoreLimitTag,
                // LimitTagVal: 0} produce SET [WhsLimitTag] = @LimitTag0 , [StoreLimitTag] =
                // @LimitTag1.
                values.AppendFormat("{0} {1} = {2} ", values.Length > 0 ? "," : string.Empty, QuoteName(System.Convert.ToString(ho["LimitTag"])), parameter);
                index++;
            }
            Db.AddParameter("@RoleID", model.RoleID);

            string sql = string.Format("UPDATE Plu_SS_Role SET {0} WHERE RoleID = @RoleID ", values.ToString());
            // Returns false when no Plu_SS_Role row has this RoleID.
            return Db.ExecuteNonQuerySQL(sql) > 0;
        }

        /// <summary>
        /// 查询所有基础资料，同时标记当前角色是否拥有该权限
        /// </summary>
        public System.Data.DataTable QueryBase(RoleLimitModel model, string baseType)
        {
            // Lists every record of BD_{baseType}. HasLimit is 1 where the role has a grant row
            // and 0 otherwise. The RoleID test sits in the LEFT JOIN's ON clause, so records
            // without a grant are still returned. CurrentOperLimit is the constant 1 in this
            // overload.
            Dictionary<string, object> where = new Dictionary<string, object>();
            // Only BType lists are narrowed, to rows with BTypeTypeID 4.
            if (baseType == "BType")
                where["b.BTypeTypeID"] = 4;

            Db.AddParameter("@RoleID", model.RoleID);
            string baseTypeName = baseType == "Employee" ? "Ely" : baseType;
            string baseTable = QuoteName("BD_" + baseType);
            string jurTable = QuoteName("Plu_SS_" + baseType + "_Jur");
            string idColumn = QuoteName(baseTypeName + "ID");
            string codeColumn = QuoteName(baseTypeName + "Code");
            string nameColumn = QuoteName(baseTypeName + "Name");
            return DBUtils.Select(this, string.Format(" {0} b LEFT JOIN {1} j ON b.{2} = j.{2} AND j.RoleID = @RoleID ", baseTable, jurTable, idColumn), new string[] {
                                    string.Format("b.{0}", idColumn),
                                    string.Format("b.{0} AS Code", codeColumn),
                                    string.Format("b.{0} AS Name", nameColumn),
                                    string.Format("CASE WHEN j.{0} IS NULL THEN 0 ELSE 1 END AS HasLimit",idColumn),
                                    "1 AS CurrentOperLimit"
                }, where, new string[] { codeColumn });
        }

        /// <summary>
        /// 查询所有网店，同时标记当前角色是否拥有该权限
        /// </summary>
        public System.Data.DataTable QueryEShop(RoleLimitModel model, string currentOper)
        {
            // Returns every shop in BD_EShop, without a ZTID filter, with two flags. The Curr
            // subquery inner-joins grants to the operator's Plu_SS_Oper_Role rows with Stt = 1, so
            // it has one row for each shop granted by any of those roles. ISNULL turns a shop
            // missing from Curr into CurrentOperLimit 0.
            Db.AddParameter("@RoleID", model.RoleID);
            Db.AddParameter("@OperID", currentOper);
            string sql = @"SELECT e.EShopID, e.EShopName AS Name, e.EShopTypeID, CASE WHEN j.EShopID IS NULL THEN 0 ELSE 1 END AS HasLimit, ISNULL(Curr.HasLimit, 0) CurrentOperLimit 
FROM BD_EShop e LEFT JOIN Plu_SS_EShop_Jur j 
  ON e.EShopID = j.EShopID AND j.RoleID = @RoleID
LEFT JOIN ( 
           SELECT e.EShopID, CASE WHEN MAX (j.EShopID) IS NULL THEN 0 ELSE 1 END AS HasLimit FROM BD_EShop e 
           INNER JOIN Plu_SS_EShop_Jur j 
             ON e.EShopID = j.EShopID
           INNER JOIN Plu_SS_Oper_Role opr 
             ON opr.RoleID = j.RoleID WHERE opr.OperID = @OperID AND opr.[Stt] = 1 GROUP BY e.EShopID 
           ) Curr 
  ON e.EShopID = Curr.EShopID ;";

            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 查询所有基础资料，同时标记当前角色是否拥有该权限
        /// </summary>
        public System.Data.DataTable QueryBase(RoleLimitModel model, string baseType, string currentOper)
        {
            // Applies the shop query's shape to any base type and limits it to b.ZTID = @ZTID. For
            // baseType Whs it reads [BD_Whs] joined to [Plu_SS_Whs_Jur] on [WhsID], and
            // CurrentOperLimit is 1 when an active role of currentOper grants that record.
            Db.AddParameter("@ZTID", model.ZTID);
            Db.AddParameter("@RoleID", model.RoleID);
            Db.AddParameter("@OperID", currentOper);
            string baseTypeName = baseType == "Employee" ? "Ely" : baseType;
            // The filter is appended as fixed text after the ZTID condition, which yields WHERE
            // b.ZTID = @ZTID AND BTypeTypeID=4.
            string filter = (baseType == "BType" ? " AND BTypeTypeID=4" : string.Empty);
            string baseTable = QuoteName("BD_" + baseType);
            string jurTable = QuoteName("Plu_SS_" + baseType + "_Jur");
            string idColumn = QuoteName(baseTypeName + "ID");
            string codeColumn = QuoteName(baseTypeName + "Code");
            string nameColumn = QuoteName(baseTypeName + "Name");
            string sql = "SELECT b." + idColumn + ", b." + codeColumn + " AS Code,b." + nameColumn + " AS Name,CASE WHEN j." + idColumn + " IS NULL THEN 0 ELSE 1 END AS HasLimit,ISNULL(Curr.HasLimit, 0) CurrentOperLimit\r\n" +
                "From " + baseTable + " b \r\nLEFT JOIN " + jurTable + " j \r\n  ON b." + idColumn + " = j." + idColumn + " AND j.RoleID = @RoleID\r\n" +
                "LEFT JOIN ( \r\n           SELECT e." + idColumn + ", CASE WHEN MAX (j." + idColumn + ") IS NULL THEN 0 ELSE 1 END AS HasLimit FROM " + baseTable + " e \r\n           " +
                "INNER JOIN " + jurTable + " j \r\n             ON e." + idColumn + " = j." + idColumn + " \r\n           " +
                "INNER JOIN Plu_SS_Oper_Role opr \r\n             ON opr.RoleID = j.RoleID WHERE opr.OperID = @OperID AND opr.[Stt] = 1 GROUP BY e." + idColumn + " \r\n           " +
                ") Curr \r\n  ON b." + idColumn + " = Curr." + idColumn + " WHERE b.ZTID = @ZTID" + filter + ";";
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 查询所有网店，同时标记当前角色是否拥有该权限
        /// </summary>
        public System.Data.DataTable QueryEShop(RoleLimitModel model)
        {
            // Limited to the model's ZTID. No operator is given here, so CurrentOperLimit is the
            // constant 1.
            Dictionary<string, object> where = new Dictionary<string, object>();
            where["e.ZTID"] = model.ZTID;
            Db.AddParameter("@RoleID", model.RoleID);
            return DBUtils.Select(this, " BD_EShop e LEFT JOIN Plu_SS_EShop_Jur j ON e.EShopID = j.EShopID AND j.RoleID = @RoleID ", new string[] {
                                    "e.EShopID",
                                    "e.EShopName AS Name",
                                    "e.EShopTypeID",
                                    "CASE WHEN j.EShopID IS NULL THEN 0 ELSE 1 END AS HasLimit", 
                                    "1 AS CurrentOperLimit"
                }, where, new string[] { "EShopName", "EShopTypeID" });
        }

        /// <summary>
        /// 查询支持限制核算标识
        /// </summary>
        public IHashObject QueryLimitTag(RoleLimitModel model)
        {
            // Reads the five LimitTag flag columns from the role's Plu_SS_Role row, which is the
            // same row SaveLimitTag updates.
            Dictionary<string, object> where = new Dictionary<string, object>();
            where["RoleID"] = model.RoleID;
            return DBUtils.SelectFirstRow(this, "Plu_SS_Role",
                new string[] { "EShopLimitTag", "BTypeLimitTag", "WhsLimitTag", "StoreLimitTag", "EmployeeLimitTag" }, where, null);
        }

        /// <summary>
        /// 判断指定操作员是否拥有相应的基础资料权限
        /// </summary>
        public bool QueryHasBaseLimit(RoleOperatorModel model, string baseType, int baseID)
        {
            // Runs two lookups over the operator's roles with r.Stt = 1. The first asks whether
            // any of those roles has {baseType}LimitTag = 1, which answers true for every record
            // of the type without checking baseID. Only when none does, the second asks whether
            // any of them holds a grant row for baseID.
            Db.AddParameter("@OperID", model.OperID);
            string sql = "SELECT 1 FROM Plu_SS_Role r INNER JOIN Plu_SS_Oper_Role o ON r.RoleID = o.RoleID WHERE r.Stt = 1 AND o.OperID = @OperID ";
            // The tag column uses baseType as given, so Employee tests EmployeeLimitTag while the
            // grant lookup uses ElyID. For baseType Whs and baseID 7 it tests r.[WhsLimitTag] = 1,
            // then looks in [Plu_SS_Whs_Jur] for [WhsID] = 7.
            string filter = string.Format("{0} AND r.{1} = 1 ", sql, QuoteName(baseType + "LimitTag"));
            if (Db.ExecuteFirstRowSQL(filter) != null)
                return true;

            string baseTypeName = (baseType == "Employee" ? "Ely" : baseType);
            Db.AddParameter("@OperID", model.OperID);
            Db.AddParameter("@BaseID", baseID);
            filter = string.Format("{0} AND EXISTS (SELECT 1 FROM {1} j WHERE j.RoleID = r.RoleID AND {2} = @BaseID) ", sql, QuoteName("Plu_SS_" + baseType + "_Jur"), QuoteName(baseTypeName + "ID"));
            return Db.ExecuteFirstRowSQL(filter) != null;
        }

        /// <summary>
        /// Wraps the name in square brackets and doubles each ], so SQL Server reads the whole
        /// string as one identifier. For example, a]b becomes [a]]b] and null becomes [].
        /// </summary>
        private static string QuoteName(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }
    }
}
