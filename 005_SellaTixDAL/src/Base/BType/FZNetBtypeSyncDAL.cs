/*
 * Syncs units in the Btype table joined to Employee. Listing and fetching share one query over
 * leaf, non-deleted units above level one with brandcal other than 1, whose typeid starts with one
 * prefix or with a second prefix inside a given branch prefix. CreateWhereSql adds alias-qualified
 * filters, GetBTypeData narrows the rows by a.rec, and UpdateBTypeData flags rows by rec. The
 * shared Db helper receives each parameter before the statement that uses it runs.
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
    /// Registered with StructureMap under the key "ValviLixNet".
    /// </summary>
    [Pluggable("ValviLixNet")]
    public class FZNetBtypeSyncDAL : BtypeDAL
    {
        /// <summary>
        /// 获取单位列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public override DataTable GetBtypeList(BTypeSyncModel model)
        {
            // The left join keeps units with no matching employee; for those units defemperpid,
            // taken from Employee.rec, is NULL. Mult is the constant 0.
            string sql = @" select  0 Mult,a.rec as erpid, a.usercode as btypecode, a.FullName btypename, a.comment as remark ,Person Person, Tel1 TelAndAddress,a.Address Area, a.UpFlag , a.stop as isvalid, e.rec defemperpid " +
                        @"
from btype a 
left join Employee as e on a.etypeid = e.typeid
where a.SonNum = 0 and a.leveal > 1 and a.deleted = 0 and a.brandcal<>1  and (a.typeid like '00002%' or (a.typeid like '00006%' and a.BranchID like '00004%')) ";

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
            // Every clause names the a. alias because the query joins Employee. IsSync 1 or 2
            // keeps UpFlag 1 or 0, and other values add none. A non-blank Value becomes %Value%,
            // and ColumnName 0 to 5 compares it with usercode, fullname, Person, Tel1, Address or
            // comment. Any other ColumnName adds only the parameter.
            StringBuilder strSql = new StringBuilder();

            if (model.IsSync == 1)
            {
                strSql.Append(" AND a.UpFlag = 1 ");
            }
            else if (model.IsSync == 2)
            {
                strSql.Append(" AND a.UpFlag = 0 ");
            }
            if (!string.IsNullOrWhiteSpace(model.Value))
            {
                Db.AddParameter("@SearchValue", "%" + model.Value + "%");
                if (model.ColumnName == 0)
                {
                    strSql.Append("  AND a.usercode like @SearchValue");
                }
                if (model.ColumnName == 1)
                {
                    strSql.Append("  AND a.fullname like @SearchValue");
                }

                if (model.ColumnName == 2)
                {
                    strSql.Append("  AND a.Person like @SearchValue");
                }

                if (model.ColumnName == 3)
                {
                    strSql.Append("  AND a.Tel1 like @SearchValue");
                }

                if (model.ColumnName == 4)
                {
                    strSql.Append("  AND a.Address like @SearchValue");
                }

                if (model.ColumnName == 5)
                {
                    strSql.Append("  AND a.comment like @SearchValue");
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
            // This is the same SELECT as GetBtypeList, with {0} at the end to take the id filter.
            string sql =  @" select  0 Mult,a.rec as erpid, a.usercode as btypecode, a.FullName btypename, a.comment as remark ,Person Person, Tel1 TelAndAddress,a.Address Area, a.UpFlag , a.stop as isvalid, e.rec defemperpid " +
                          @"
from btype a 
left join Employee as e on a.etypeid = e.typeid
where a.SonNum = 0 and a.leveal > 1 and a.deleted = 0 and a.brandcal<>1  and (a.typeid like '00002%' or (a.typeid like '00006%' and a.BranchID like '00004%')) {0} ";
            string strSql = string.Empty;
            StringBuilder builder = new StringBuilder();

            int i = 0;
            // Ids become @BtypeCode1 to @BtypeCodeN. For ids 7 and 8 the filter is " AND a.rec IN
            // (@BtypeCode1,@BtypeCode2) ", compared against the rec returned as erpid.
            foreach (T code in objList)
            {
                i++;
                Db.AddParameter(string.Format("@BtypeCode{0}", i), code);
                builder.AppendFormat("@BtypeCode{0},", i);
            }
            strSql += string.Format(" AND a.rec IN (" + builder.ToString().TrimEnd(',') + ") ");

            return Db.ExecuteSQL(string.Format(sql, strSql));
        }

        /// <summary>
        /// 更新单位
        /// </summary>
        /// <param name="listBTypeModel">从Tips中取出的单位实体</param>
        /// <param name="tag">是否上传的标记</param>
        public override void UpdateBTypeData(List<BTypeInfo> listBTypeModel, int tag)
        {
            // The WHERE is just the rec list, so any Btype row with a listed rec is flagged,
            // whether or not the listing query would show it. {1} takes the tag.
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
            strSql += string.Format(" rec IN ({0}) ", builder.ToString().TrimEnd(','));

            Db.ExecuteNonQuerySQL(string.Format(sql, strSql, tag));
        }
    }
}
