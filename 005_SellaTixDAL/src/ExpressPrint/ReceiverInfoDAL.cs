/*
 * Maintains saved recipients in Plu_ReceiverInfo: insert or update, delete, flipping the stt flag,
 * lookups by name or id, and a paged list for a grid. The lookups and the list replace the joined
 * AreaName with the result of TCAreaDAL.GetAreaName, run on this object's Db.
 */
using Carpa.Web.Script;
using SellaTix.DAL.TCBase;
using SellaTix.Model.ExpressPrint;
using SellaTix.Model.WMS;
using SellaTix.Utils;
using System;
using System.Collections.Generic;
using System.Data;

namespace SellaTix.DAL.ExpressPrint
{
    /// <summary>
    ///     常用收件人
    /// </summary>
    public class ReceiverInfoDAL : DALParent
    {
        /// <summary>
        ///     保存信息
        /// </summary>
        /// <param name="model"></param>
        public void SaveData(ReceiverInfoModel model)
        {
            Db.AddParameter("@ReceiverID", model.ReceiverID);
            Db.AddParameter("@Receiver", model.Receiver);
            Db.AddParameter("@Tel", model.Tel);
            Db.AddParameter("@MTel", model.MTel);
            Db.AddParameter("@AreaID", model.AreaID);
            Db.AddParameter("@Address", model.Address);
            Db.AddParameter("@PostCode", model.PostCode);
            // A positive ReceiverID updates that row; zero or less inserts a new row, and the
            // database assigns the id. @ReceiverID is added in both cases.
            if (model.ReceiverID > 0)
                Db.ExecuteNonQuerySQL(
                    @"UPDATE [dbo].[Plu_ReceiverInfo] SET [Receiver]= @Receiver,[Tel]= @Tel,[MTel]= @MTel,[AreaID]= @AreaID,[Address]= @Address,[PostCode]= @PostCode WHERE [ReceiverID]=@ReceiverID;");
            else
                Db.ExecuteNonQuerySQL(
                    @"INSERT INTO [dbo].[Plu_ReceiverInfo] ([Receiver],[Tel],[MTel],[AreaID],[Address],[PostCode]) VALUES (@Receiver,@Tel,@MTel,@AreaID, @Address, @PostCode);");
        }

        /// <summary>
        ///     删除
        /// </summary>
        /// <param name="id"></param>
        public void Delete(int id)
        {
            Db.AddParameter("@ReceiverID", id);

            var sql = @"DELETE FROM [dbo].[Plu_ReceiverInfo] WHERE ReceiverID=@ReceiverID";

            Db.ExecuteNonQuerySQL(sql);
        }

        public void SaveStt(int id)
        {
            Db.AddParameter("@ReceiverID", id);

            // ABS(stt - 1) flips the flag between 0 and 1: 0 becomes 1, and 1 becomes 0.
            var sql = @"UPDATE [dbo].[Plu_ReceiverInfo] SET [Stt] = ABS(stt - 1)  WHERE [ReceiverID]=@ReceiverID;";

            Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        ///     根据收件人获取信息
        /// </summary>
        /// <param name="receiver"></param>
        /// <returns></returns>
        public IEnumerable<ReceiverInfoModel> GetReceiver(string receiver)
        {
            var sql = @"SELECT 
si.ReceiverID,si.Receiver,si.Tel,si.MTel,si.AreaID,si.Address,si.PostCode,area.AreaName 
FROM dbo.Plu_ReceiverInfo AS si LEFT JOIN dbo.PLU_Area_Sys AS area ON si.AreaID =area.AreaID WHERE si.Receiver = @Receiver";
            Db.AddParameter("@Receiver", receiver);
            var dt = Db.ExecuteSQL(sql);
            // No match gives null rather than an empty list, so callers must check for null.
            if (dt.Rows.Count == 0) return null;
            var list = new List<ReceiverInfoModel>();
            foreach (DataRow row in dt.Rows)
            {
                // Rows that do not map to a model are skipped.
                var model = row.DataRowToEntiy<ReceiverInfoModel>();
                if (model != null)
                {
                    // The TCAreaDAL is given this Db, so the name lookup runs through the same
                    // helper.
                    model.AreaName = new TCAreaDAL { Db = Db }.GetAreaName(model.AreaID);
                    list.Add(model);
                }
            }

            return list;
        }

        /// <summary>
        ///     根据id获取信息
        /// </summary>
        /// <param name="receiverID"></param>
        /// <returns></returns>
        public ReceiverInfoModel GetReceiver(int receiverID)
        {
            var sql = @"SELECT 
si.ReceiverID,si.Receiver,si.Tel,si.MTel,si.AreaID,si.Address,si.PostCode,area.AreaName 
FROM dbo.Plu_ReceiverInfo AS si LEFT JOIN dbo.PLU_Area_Sys AS area ON si.AreaID =area.AreaID WHERE si.ReceiverID = @ReceiverID";
            Db.AddParameter("@ReceiverID", receiverID);
            // AreaName is filled only when a model was produced; otherwise null is returned.
            var model = Db.ExecuteSingleRowSQL(sql).DataRowToEntiy<ReceiverInfoModel>();
            if (model != null) model.AreaName = new TCAreaDAL { Db = Db }.GetAreaName(model.AreaID);

            return model;
        }

        /// <summary>
        ///    获取数据列表
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public DataTable QueryListData(ReceiverInfoQueryModel queryParams)
        {
            // The inner query numbers rows newest id first, and COUNT over the window repeats the
            // total match count in every row as RowCount. The outer filter keeps one page: PageNo
            // 3 with PageSize 20 gives ROWID above 40 and up to 60, so rows 41 to 60.
            string sql = @"SELECT * FROM 
(
SELECT 
ROW_NUMBER () OVER (ORDER BY si.ReceiverID DESC) [ROWID],
COUNT (1) OVER () AS [RowCount],
si.ReceiverID,si.Receiver,si.Tel,si.MTel,si.AreaID,si.Address,si.PostCode,area.AreaName, si.stt 
FROM dbo.Plu_ReceiverInfo AS si LEFT JOIN dbo.PLU_Area_Sys AS area ON si.AreaID =area.AreaID where 1=1 {0}
) B 
WHERE B.ROWID > (@PageNO-1)* @PageSize AND B.ROWID <= @PageNO* @PageSize";

            string strWhere = string.Empty;
            // The search matches name, mobile number or address by LIKE; the stt condition is
            // appended with AND, so both filters can apply at once.
            if (!string.IsNullOrWhiteSpace(queryParams.SearchStr)) strWhere = " AND ( Receiver like @SearchStr OR MTel like @SearchStr OR Address like @SearchStr ) ";
            if (queryParams.Stt) strWhere += " AND si.stt = 1 ";
            sql = string.Format(sql, strWhere);

            // Leading and trailing % signs are stripped before wrapping, so "%abc" and "abc" both
            // become "%abc%".
            Db.AddParameter("@SearchStr", "%" + queryParams?.SearchStr?.TrimEnd('%')?.TrimStart('%') + "%");
            Db.AddParameter("@PageNO", queryParams.PageNo);
            Db.AddParameter("@PageSize", queryParams.PageSize);

            DataTable dt = Db.ExecuteSQL(sql);

            var dao = new TCAreaDAL() { Db = Db };
            // For each row, Handle holds the action buttons built by CreateDynamicColumn, here 修改
            // and 删除.
            dt.Columns.Add("Handle", typeof(string));
            foreach (DataRow row in dt.Rows)
            {
                row["AreaName"] = dao.GetAreaName(Convert.ToInt32(row["AreaID"]));
                List<DynamicColumnModel> handles = new List<DynamicColumnModel>();
                handles.Add(new DynamicColumnModel() { Title = "修改" });
                handles.Add(new DynamicColumnModel() { Title = "删除" });
                row["Handle"] = handles.CreateDynamicColumn();
            }
            return dt;
        }
    }
}
