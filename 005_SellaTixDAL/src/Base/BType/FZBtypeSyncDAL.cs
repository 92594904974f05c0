/*
 * Syncs units in the Btype table. GetBtypeList lists leaf, non-deleted units under fixed ParID and
 * BranchID prefixes whose TypeId is not '0000', and adds CreateWhereSql's filters. GetBTypeData
 * reloads the same columns for a set of ids, and UpdateBTypeData writes UpFlag for rows matched by
 * rec. Parameters are added to the shared Db helper before the statement that names them runs.
 */
using SellaTix.Model.Base.BType;
using SellaTix.Model.Entity.BType;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace SellaTix.DAL.Base.BType
{
    /// <summary>
    /// Registered with StructureMap under this key, so the container picks this class when the
    /// edition key is "ValviLixS".
    /// </summary>
    [Pluggable("ValviLixS")]
    public class FZBtypeSyncDAL : BtypeDAL
    {
        /// <summary>
        /// 获取单位列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public override DataTable GetBtypeList(BTypeSyncModel model)
        {
            // Columns are renamed to the names callers read: btypecode, erpid, TelAndAddress from
            // Tel1, Area from Address, and isvalid from stop. Mult is the constant 0.
            string sql = @"select 0 Mult, usercode as btypecode,fullname as btypename,comment as remark ,rec as erpid,Person Person, Tel1 TelAndAddress,Address Area, upflag as upflag, stop as isvalid " +
                            "from Btype where  SonNum = 0 and ParID like '00002%' and DELETED = 0 and BranchID like '00001%'  and TypeId<> '0000'";
            sql += CreateWhereSql(model);
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 创建查询语句
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string CreateWhereSql(BTypeSyncModel model)
        {
            // Appends raw Btype column names. IsSync 1 or 2 adds upflag=1 or 0, and other values
            // add nothing. With a non-blank Value, such as "ab" sent as "%ab%", ColumnName 0 to 5
            // selects usercode, fullname, Person, Tel1, Address or comment. The ifs are
            // independent, but a single ColumnName matches at most one of them, and values outside
            // 0 to 5 add no clause.
            StringBuilder strSql = new StringBuilder();

            if (model.IsSync == 1)
            {
                strSql.Append(" AND upflag=1");
            }
            else if (model.IsSync == 2)
            {
                strSql.Append(" AND upflag=0");
            }
            if (!string.IsNullOrWhiteSpace(model.Value))
            {
                Db.AddParameter("@SearchValue", "%" + model.Value + "%");
                if (model.ColumnName == 0)
                {
                    strSql.Append("  AND usercode like @SearchValue");
                }
                if (model.ColumnName == 1)
                {
                    strSql.Append("  AND fullname like @SearchValue");
                }

                if (model.ColumnName == 2)
                {
                    strSql.Append("  AND Person like @SearchValue");
                }

                if (model.ColumnName == 3)
                {
                    strSql.Append("  AND Tel1 like @SearchValue");
                }

                if (model.ColumnName == 4)
                {
                    strSql.Append("  AND Address like @SearchValue");
                }

                if (model.ColumnName == 5)
                {
                    strSql.Append("  AND comment like @SearchValue");
                }
            }
            return strSql.ToString();
        }


        /// <summary>
        /// 获取单位列表
        /// </summary>
        /// <param name="objList">从Tips中取出的单位ERPID</param>
        /// <param name="isErpMsg">查询条件</param>
        /// <returns></returns>
        public override DataTable GetBTypeData<T>(List<T> objList, bool isErpMsg)
        {
            DataTable dt = new DataTable();
            string sql = @"select 0 Mult, usercode as btypecode,fullname as btypename,comment as remark ,rec as erpid,Person Person, Tel1 TelAndAddress,Address Area, upflag as upflag, stop as isvalid " +
                          "from Btype where SonNum = 0 and ParID like  '00002%' and DELETED = 0 and BranchID like '00001%'  and TypeId<> '0000' {0} ";
            string strSql = string.Empty;
            StringBuilder builder = new StringBuilder();

            int i = 0;
            // One numbered @BtypeCodeN parameter is added per id. Three ids give
            // "@BtypeCode1,@BtypeCode2,@BtypeCode3" once the trailing comma is trimmed.
            foreach (T code in objList)
            {
                i++;
                Db.AddParameter(string.Format("@BtypeCode{0}", i), code);
                builder.AppendFormat("@BtypeCode{0},", i);
            }
            // isErpMsg picks the match column: true compares the ids with typeid, and false
            // compares them with rec, the column returned as erpid.
            var str = isErpMsg ? "typeid" : "rec";
            strSql += string.Format(" AND " + str +" IN (" + builder.ToString().TrimEnd(',') + ") ");

            return Db.ExecuteSQL(string.Format(sql, strSql));
        }

        /// <summary>
        /// 更新单位
        /// </summary>
        /// <param name="listBTypeModel">从Tips中取出的单位实体</param>
        /// <param name="tag">是否上传的标记</param>
        public override void UpdateBTypeData(List<BTypeInfo> listBTypeModel, int tag)
        {
            // {0} is the whole WHERE, so the update selects rows only by rec, with none of the
            // listing's ParID or BranchID conditions. The tag fills {1}; for example, 1 gives SET
            // UpFlag = 1.
            string sql = @" UPDATE dbo.btype SET UpFlag = {1} WHERE  {0} ";
            string strSql = string.Empty;
            StringBuilder builder = new StringBuilder();

            int i = 0;
            foreach (BTypeInfo code in listBTypeModel)
            {
                i++;
                Db.AddParameter(string.Format("@BtypeCode{0}", i), code.ErpID);
                builder.AppendFormat("@BtypeCode{0},", i);
            }
            strSql += string.Format("  rec IN ({0}) ", builder.ToString().TrimEnd(','));

            Db.ExecuteNonQuerySQL(string.Format(sql, strSql, tag));
        }
    }
}
