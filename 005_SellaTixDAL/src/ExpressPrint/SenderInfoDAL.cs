/*
 * Maintains saved senders in Plu_SenderInfo, following the recipient pattern: insert or update,
 * stt toggle, lookups by name or id, and a paged list. Unlike the recipient class, it has no
 * delete method, its name lookup returns a single model, and its list offers only the 修改 action.
 * Lookups and the list take AreaName from TCAreaDAL.GetAreaName on this object's Db.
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
    ///     常用寄件人
    /// </summary>
    public class SenderInfoDAL : DALParent
    {
        /// <summary>
        ///     保存信息
        /// </summary>
        /// <param name="model"></param>
        public void SaveData(SenderInfoModel model)
        {
            Db.AddParameter("@SenderID", model.SenderID);
            Db.AddParameter("@Sender", model.Sender);
            Db.AddParameter("@Tel", model.Tel);
            Db.AddParameter("@MTel", model.MTel);
            Db.AddParameter("@AreaID", model.AreaID);
            Db.AddParameter("@Address", model.Address);
            Db.AddParameter("@PostCode", model.PostCode);
            // A positive SenderID updates that row; zero or less inserts a new one, and the
            // database assigns the id.
            if (model.SenderID > 0)
                Db.ExecuteNonQuerySQL(
                    @"UPDATE [dbo].[Plu_SenderInfo] SET [Sender]= @Sender,[Tel]= @Tel,[MTel]= @MTel,[AreaID]= @AreaID,[Address]= @Address,[PostCode]= @PostCode WHERE [SenderID]=@SenderID;");
            else
                Db.ExecuteNonQuerySQL(
                    @"INSERT INTO [dbo].[Plu_SenderInfo] ([Sender],[Tel],[MTel],[AreaID],[Address],[PostCode]) VALUES (@Sender,@Tel,@MTel,@AreaID, @Address, @PostCode);");
        }

        public void SaveStt(int id)
        {
            Db.AddParameter("@SenderID", id);

            // Flips stt between 0 and 1, so calling it twice restores the original value.
            var sql = @"UPDATE [dbo].[Plu_SenderInfo] SET [Stt] = ABS(stt - 1)  WHERE [SenderID]=@SenderID;";

            Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        ///     根据寄件人获取信息
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        public SenderInfoModel GetSender(string sender)
        {
            var sql = @"SELECT 
si.SenderID,si.Sender,si.Tel,si.MTel,si.AreaID,si.Address,si.PostCode,area.AreaName 
FROM dbo.Plu_SenderInfo AS si LEFT JOIN dbo.PLU_Area_Sys AS area ON si.AreaID =area.AreaID WHERE si.Sender = @Sender";
            Db.AddParameter("@Sender", sender);
            var dt = Db.ExecuteSQL(sql);
            // No match gives null. When several senders share the name, only the first returned
            // row is used.
            if (dt.Rows.Count == 0) return null;
            var model = dt.Rows[0].DataRowToEntiy<SenderInfoModel>();
            // Replaces the joined area name with the one from TCAreaDAL, using the same Db.
            if (model != null) model.AreaName = new TCAreaDAL { Db = Db }.GetAreaName(model.AreaID);

            return model;
        }

        /// <summary>
        ///     根据id获取信息
        /// </summary>
        /// <param name="senderID"></param>
        /// <returns></returns>
        public SenderInfoModel GetSender(int senderID)
        {
            var sql = @"SELECT 
si.SenderID,si.Sender,si.Tel,si.MTel,si.AreaID,si.Address,si.PostCode,area.AreaName 
FROM dbo.Plu_SenderInfo AS si LEFT JOIN dbo.PLU_Area_Sys AS area ON si.AreaID =area.AreaID WHERE si.SenderID = @SenderID";
            Db.AddParameter("@SenderID", senderID);
            // AreaName is filled only when a model was produced.
            var model = Db.ExecuteSingleRowSQL(sql).DataRowToEntiy<SenderInfoModel>();
            if (model != null) model.AreaName = new TCAreaDAL { Db = Db }.GetAreaName(model.AreaID);

            return model;
        }

        /// <summary>
        ///     获取数据列表
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public DataTable QueryListData(SenderInfoQueryModel queryParams)
        {
            // This is the same paging as the recipient list. PageNo 2 with PageSize 10 keeps ROWID
            // 11 to 20, newest SenderID first, and RowCount carries the total match count on each
            // row.
            string sql = @"SELECT * FROM 
(
SELECT 
ROW_NUMBER () OVER (ORDER BY si.SenderID DESC) [ROWID],
COUNT (1) OVER () AS [RowCount],
si.SenderID,si.Sender,si.Tel,si.MTel,si.AreaID,si.Address,si.PostCode,area.AreaName, si.stt 
FROM dbo.Plu_SenderInfo AS si LEFT JOIN dbo.PLU_Area_Sys AS area ON si.AreaID =area.AreaID where 1=1 {0}
) B 
WHERE B.ROWID > (@PageNO-1)* @PageSize AND B.ROWID <= @PageNO* @PageSize";
            string strWhere = string.Empty;
            // The search covers sender name, mobile number and address; the stt filter can be
            // combined with it.
            if (!string.IsNullOrWhiteSpace(queryParams.SearchStr)) strWhere = " AND (Sender like @SearchStr OR MTel like @SearchStr OR Address like @SearchStr ) ";
            if (queryParams.Stt) strWhere += " AND si.stt = 1 ";
            sql = string.Format(sql, strWhere);

            // Leading and trailing % signs are stripped before wrapping, so "abc%" becomes
            // "%abc%".
            Db.AddParameter("@SearchStr", "%" + queryParams?.SearchStr?.TrimEnd('%')?.TrimStart('%') + "%");
            Db.AddParameter("@PageNO", queryParams.PageNo);
            Db.AddParameter("@PageSize", queryParams.PageSize);

            DataTable dt = Db.ExecuteSQL(sql);

            var dao = new TCAreaDAL() { Db = Db };
            dt.Columns.Add("Handle", typeof(string));
            foreach (DataRow row in dt.Rows)
            {
                row["AreaName"] = dao.GetAreaName(Convert.ToInt32(row["AreaID"]));
                List<DynamicColumnModel> handles = new List<DynamicColumnModel>();
                handles.Add(new DynamicColumnModel() { Title = "修改" });
                // Each row gets only the 修改 action; senders have no delete action here.
                row["Handle"] = handles.CreateDynamicColumn();
            }
            return dt;
        }
    }
}
