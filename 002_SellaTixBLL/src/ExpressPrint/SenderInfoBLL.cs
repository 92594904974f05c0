/*
 * Sender operations over SenderInfoDAL: lookups by ID or by name, the Stt toggle, list queries,
 * and save with a name check. Both GetSender overloads and SaveStt each build a SenderInfoDAL on
 * the DbHelper from CreateDbHelper. OrderImportHandle resolves an imported sender name through
 * GetSender(string).
 */
using System;
using SellaTix.Model.Model;
using SellaTix.Model.ExpressPrint;
using System.Data;
using SellaTix.Model;
using Carpa.Web.Script;
using System.Dynamic;
using SellaTix.DAL;
using SellaTix.BLL.Report;
using SellaTix.DAL.ExpressPrint;
using StructureMap;

namespace SellaTix.BLL.ExpressPrint
{
    [PluggableAttribute("SenderInfo")]
    [AutoCreateDAL]
    public class SenderInfoBLL : SpReportBLLParent<SenderInfoDAL, SenderInfoQueryModel>
    {
        public SenderInfoModel GetSender(int senderID)
        {
            SenderInfoModel data = null;
            this.CreateDbHelper(db => {
                var dal = new SenderInfoDAL();
                dal.Db = db;
                data = dal.GetSender(senderID);
            });
            return data;
        }
        public ResultData SaveStt(int id)
        {
            this.CreateDbHelper(db => {
                var dal = new SenderInfoDAL();
                dal.Db = db;
                dal.SaveStt(id);
            });
            return new ResultData()
            {
                IsSuccess = true
            };
        }
        public SenderInfoModel GetSender(string sender)
        {
            // A null result here is what OrderImportHandle treats as an unknown sender, giving
            // SenderID 0.
            SenderInfoModel data = null;
            this.CreateDbHelper(db => {
                var dal = new SenderInfoDAL();
                dal.Db = db;
                data = dal.GetSender(sender);
            });
            return data;
        }
        public override bool IsFirstQuery()
        {
            return true;
        }
        public override void QueryListData(SenderInfoQueryModel queryParams, ResultData result)
        {
            DataTable resultDT = DAL.QueryListData(queryParams);
            resultDT.Columns.Add("SttImage", Type.GetType("System.String"));
            for (int i = 0; i < resultDT.Rows.Count; ++i)
            {
                // Same Stt-to-image mapping as the receiver list: a true Stt gives On.png and a
                // false one gives Off.png.
                resultDT.Rows[i]["SttImage"] = Convert.ToBoolean(resultDT.Rows[i]["Stt"]) ? "Image/Button/Common/On.png" : "Image/Button/Common/Off.png";
            }
            result.Data = resultDT;
        }
        public ResultData Save(SenderInfoModel model)
        {
            var d = this.GetSender(model.Sender);
            // Senders are checked by name alone. A record returned for the same name with a
            // different SenderID blocks the save. A record found with the model's own SenderID
            // passes the check, and so does a name with no match.
            if (d != null && d.SenderID != model.SenderID)
            {
                return new ResultData { IsSuccess = false, CustomData = "[" + model.Sender + "]已存在! " };
            }
            this.CreateDbHelper(db =>
            {
                this.DAL.SaveData(model);
            });
            return new ResultData { IsSuccess = true, CustomData = "保存成功! " };
        }
    }
}
