/*
 * Syncs units in the Btype table. GetBtypeList and GetBTypeData copy leaf, non-deleted units whose
 * typeid is not '00000' into #tempB under the output column names, select from it with a filter,
 * sort by btypecode and drop the table. UpdateBTypeData sets UpFlag directly by Rec. Parameters
 * are added to the shared Db helper before each batch runs.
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
    //钱方单位同步DAL层
    [Pluggable("QianFang")]
    public class QFBtypeSyncDAL : BtypeDAL
    {
        /// <summary>
        /// 获取单位列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public override DataTable GetBtypeList(BTypeSyncModel model)
        {
            string sql = @"
            SELECT b.UpFlag, b.UserCode btypecode, b.FullName btypename, b.Person, b.Address Area, b.LinkPhone TelAndAddress, b.Comment remark, b.Rec erpid 
            INTO #tempB
            FROM btype as b
            WHERE b.deleted = 0 AND b.sonnum = 0 AND b.typeid <> '00000'
            SELECT 0 Mult, * FROM #tempB where 1=1 {0} ORDER BY btypecode
            Drop Table #tempB";

            // The filter fills {0} in the SELECT from #tempB, so it must refer to the alias names.
            var where = CreateWhereSql(model);
            sql = string.Format(sql, where);
            return Db.ExecuteSQL(sql);
        }
        /// <summary>
        /// Because the clauses run against #tempB, they use output names: btypecode, btypename,
        /// Person, TelAndAddress (from LinkPhone), Area (from Address) or remark for ColumnName 0
        /// to 5. IsSync 1 or 2 keeps UpFlag 1 or 0. A non-blank Value such as "12" is sent as
        /// "%12%", and unmatched ColumnName values add only the parameter.
        /// </summary>
        public string CreateWhereSql(BTypeSyncModel model)
        {
            StringBuilder strSql = new StringBuilder();

            if (model.IsSync == 1)
            {
                strSql.Append(" AND UpFlag = 1 ");
            }
            else if (model.IsSync == 2)
            {
                strSql.Append(" AND UpFlag = 0 ");
            }
            if (!string.IsNullOrWhiteSpace(model.Value))
            {
                Db.AddParameter("@SearchValue", "%" + model.Value + "%");
                if (model.ColumnName == 0)
                {
                    strSql.Append("  AND btypecode like @SearchValue");
                }
                if (model.ColumnName == 1)
                {
                    strSql.Append("  AND btypename like @SearchValue");
                }

                if (model.ColumnName == 2)
                {
                    strSql.Append("  AND Person like @SearchValue");
                }

                if (model.ColumnName == 3)
                {
                    strSql.Append("  AND TelAndAddress like @SearchValue");
                }

                if (model.ColumnName == 4)
                {
                    strSql.Append("  AND Area like @SearchValue");
                }

                if (model.ColumnName == 5)
                {
                    strSql.Append("  AND remark like @SearchValue");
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
            // Adds isvalid (from deleted) and defemperpid (from ERec) to the listing columns and
            // omits Mult.
            string sql = @"
            SELECT b.UpFlag, b.UserCode btypecode, b.FullName btypename, b.Person, b.Address Area, b.LinkPhone TelAndAddress, b.Comment remark, b.deleted isvalid, b.Rec erpid, b.ERec AS defemperpid 
            INTO #tempB
            FROM btype as b 
            WHERE b.deleted = 0 AND b.sonnum = 0 AND b.typeid <> '00000'
            SELECT * FROM #tempB where 1=1 {0} ORDER BY btypecode
            Drop Table #tempB";
            string strSql = string.Empty;
            StringBuilder builder = new StringBuilder();

            int i = 0;
            // One @BtypeCodeN parameter is added per id. Ids 3 and 4 give " AND erpid IN
            // (@BtypeCode1,@BtypeCode2) ", compared against the erpid alias of b.Rec.
            foreach (T code in objList)
            {
                i++;
                Db.AddParameter(string.Format("@BtypeCode{0}", i), code);
                builder.AppendFormat("@BtypeCode{0},", i);
            }
            strSql += string.Format(" AND erpid IN (" + builder.ToString().TrimEnd(',') + ") ");

            return Db.ExecuteSQL(string.Format(sql, strSql));
        }
        /// <summary>
        /// 更新单位
        /// </summary>
        /// <param name="listBTypeModel">从Tips中取出的单位实体</param>
        /// <param name="tag">是否上传的标记</param>
        public override void UpdateBTypeData(List<BTypeInfo> listBTypeModel, int tag)
        {
            // The WHERE holds only the Rec list, which matches the erpid values GetBTypeData
            // returns. The tag fills {1}, so tag 0 writes UpFlag = 0.
            string sql = @" UPDATE dbo.Btype SET UpFlag = {1} WHERE  {0} ";
            string strSql = string.Empty;
            StringBuilder builder = new StringBuilder();

            int i = 0;
            foreach (BTypeInfo code in listBTypeModel)
            {
                i++;
                Db.AddParameter(string.Format("@BtypeCode{0}", i), code.ErpID);
                builder.AppendFormat("@BtypeCode{0},", i);
            }
            strSql += string.Format(" Rec IN ({0}) ", builder.ToString().TrimEnd(','));

            Db.ExecuteNonQuerySQL(string.Format(sql, strSql, tag));
        }
    }
}
