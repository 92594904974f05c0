/*
 * Loads the area/type tree for tree controls: a full tree for one-shot display, child rows for
 * lazy expansion, a paged list and a single name lookup. Every path reads through DAL.GetTreeData
 * or DAL.GetAreaName. The boolean passed to GetTreeData is false for the full tree and the paged
 * list, and true for QueryTypeChildData. BuildChildrenData turns the child rows into CustomNode
 * objects whose data keeps typed fields plus a copy of every column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Carpa.Web.Script;
using SellaTix.DAL.TCBase;
using SellaTix.Model.TCBase;
using SellaTix.Model.Model;
using StructureMap;
using SellaTix.BLL.Report;
using System.Data;
using SellaTix.Model;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Response;
using SellaTix.Utils;
using SellaTix.Model.Base;
using SellaTix.DAL.Base.Goods;
using SellaTix.Interface.Base;


namespace SellaTix.BLL.TCBase
{
    [Pluggable("TCBType")]
    [AutoCreateDAL]
    public class TCAreaBLL : DbReportBLLParent<TCAreaDAL, TreeNodeQueryModel>
    {
        public override void QueryListData(TreeNodeQueryModel queryParams, ResultData result)
        {
        }

        public override IPagerDataSource PageDataSource(TreeNodeQueryModel queryParams)
        {
            return new GridDbPagerSource<TreeNodeQueryModel>(queryParams, QueryListData);
        }

        public override ResultData QueryListData(TreeNodeQueryModel queryParams, DbHelper db)
        {
            var re = new ResultData();
            // Only the FZ product fills re.Data. For any other product the ResultData comes back
            // without Data being assigned here.
            if (DefaultSetting.Product == ERPProduct.FZ)
            {
                re.Data = DAL.GetTreeData(queryParams, false, db);
            }
            return re;
        }

        public ITreeNode GetTreeData(TreeNodeQueryModel model)
        {
            ITreeNode returnTreeNode = null;
            var dt = new DataTable();
            CreateDbHelper(db =>
            {
                dt = DAL.GetTreeData(model, false, db);
                // Builds the tree from the table, using TypeNameAndCode as the display text,
                // TypeID as the node key and ParID as the parent link.
                returnTreeNode = new DbTreeDataSource(dt, "TypeNameAndCode", "TypeID", "ParID", 0);                                       
            });
            return returnTreeNode;      
        }

        /// <summary>
        /// 分类Tree动态加载
        /// </summary>
        /// <param name="qmodel"></param>
        /// <returns></returns>
        public IList<CustomNode> QueryTypeChildData(TreeNodeQueryModel qmodel)
        {
            IList<CustomNode> returnList = null;
            var dt = new DataTable();
            CreateDbHelper(db =>
            {
                dt = DAL.GetTreeData(qmodel, true, db);
                returnList = BuildChildrenData(dt);
            });
            return returnList;      
        }

        public IList<CustomNode> BuildChildrenData(DataTable dt)
        {
            IList<CustomNode> list = new List<CustomNode>();
            // An empty table yields an empty list, not null.
            foreach (DataRow dr in dt.Rows)
            {
                var cn = new CustomNode();
                cn._text = dr["typenameandcode"].ToString();

                var cd = new CustomNodeData();
                // These conversions need non-null values. Convert.ToInt64 and Convert.ToBoolean
                // throw on DBNull, and int.Parse and Convert.ToInt32 throw on the empty string
                // that DBNull.ToString() gives. A NULL in typeid, parid, haschild, lvl, sonnum or
                // LimitTag therefore aborts the whole build.
                cd.TypeID = Convert.ToInt64(dr["typeid"]);
                cd.ParID = Convert.ToInt64(dr["parid"]);
                cd.TypeName = dr["typename"].ToString();
                cd.TypeCode = dr["typecode"].ToString();
                cd.Path = dr["path"].ToString();
                cd.Haschild = Convert.ToBoolean(dr["haschild"]);
                cd.Lvl = int.Parse(dr["lvl"].ToString());
                cd.Sonnum = Convert.ToInt32(dr["sonnum"].ToString());
                cd.LimitTag = Convert.ToInt32(dr["LimitTag"].ToString());
                // checkState is optional; when the column is absent the field keeps its default.
                if (dt.Columns.Contains("checkState"))
                {
                    cd.checkState = Convert.ToInt32(dr["checkState"]);
                }

                IHashObject hashObj = new HashObject();
                // Copies every column, including those already mapped above, so callers can read
                // extra columns through Param by their table names.
                foreach (DataColumn dc in dt.Columns)
                {
                    hashObj[dc.ColumnName] = dr[dc.ColumnName];
                }

                cd.Param = hashObj;
                cn._data = cd;
                list.Add(cn);
            }

            return list;
        }

        /// <summary>
        /// 查询区域名
        /// </summary>
        /// <param name="areaID"></param>
        /// <returns></returns>
        public string GetAreaName(int areaID)
        {
            string areaName = string.Empty;
            CreateDbHelper(db =>
            {
                areaName = DAL.GetAreaName(areaID);
            });
            return areaName;
        }
    }
}
