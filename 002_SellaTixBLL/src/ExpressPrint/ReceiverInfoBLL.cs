/*
 * Receiver address-book operations over ReceiverInfoDAL: lookups by ID or by name, delete, the Stt
 * toggle, list queries, and save with a duplicate check. Delete, SaveStt and both GetReceiver
 * overloads each build their own ReceiverInfoDAL on the DbHelper passed in by CreateDbHelper.
 * QueryListData and Save go through the inherited DAL property instead. ReceiverImportHandle calls
 * Save once per imported row.
 */
using System;
using System.Collections.Generic;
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
    [PluggableAttribute("ReceiverInfo")]
    [AutoCreateDAL]
    public class ReceiverInfoBLL : SpReportBLLParent<ReceiverInfoDAL, ReceiverInfoQueryModel>
    {
        public ResultData Delete(int id)
        {
            this.CreateDbHelper(db => {
                var dal = new ReceiverInfoDAL();
                dal.Db = db;
                dal.Delete(id);
            });
            return new ResultData { CustomData = "删除成功" }; ;
        }
        public ResultData SaveStt(int id)
        {
            this.CreateDbHelper(db => {
                var dal = new ReceiverInfoDAL();
                dal.Db = db;
                dal.SaveStt(id);
            });
            return new ResultData()
            {
                IsSuccess = true
            };
        }
        public ReceiverInfoModel GetReceiver(int receiverID)
        {
            ReceiverInfoModel data = null;
            this.CreateDbHelper(db => {
                var dal = new ReceiverInfoDAL();
                dal.Db = db;
                data = dal.GetReceiver(receiverID);
            });
            return data;
        }
        public IEnumerable<ReceiverInfoModel> GetReceiver(string receiver)
        {
            IEnumerable<ReceiverInfoModel> data = null;
            this.CreateDbHelper(db => {
                var dal = new ReceiverInfoDAL();
                dal.Db = db;
                data = dal.GetReceiver(receiver);
            });
            return data;
        }
        public override bool IsFirstQuery()
        {
            return true;
        }
        public override void QueryListData(ReceiverInfoQueryModel queryParams, ResultData result)
        {
            DataTable resultDT = DAL.QueryListData(queryParams);
            // SttImage is added after the query so that each row shows an on or off image path
            // chosen by its Stt value; Stt must convert to bool in every row.
            resultDT.Columns.Add("SttImage", Type.GetType("System.String"));
            for (int i = 0; i < resultDT.Rows.Count; ++i)
            {
                resultDT.Rows[i]["SttImage"] = Convert.ToBoolean(resultDT.Rows[i]["Stt"]) ? "Image/Button/Common/On.png" : "Image/Button/Common/Off.png";
            }
            result.Data = resultDT;
        }
        public ResultData Save(ReceiverInfoModel model)
        {
            ResultData result;
            // Candidates are fetched by name and then compared in memory; if null or nothing comes
            // back, the save goes ahead.
            IEnumerable<ReceiverInfoModel> d = this.GetReceiver(model.Receiver);
            if (d != null)
            {
                foreach (var item in d)
                {
                    // A duplicate is another record (different ReceiverID) with the same Receiver,
                    // MTel, AreaID and Address. Tel is not compared, so two entries that differ
                    // only in Tel count as duplicates, while an entry that differs only in MTel is
                    // saved. Saving a record that matches only itself passes, because its own ID
                    // is skipped.
                    if (item != null && item.ReceiverID != model.ReceiverID && item.Receiver == model.Receiver && item.MTel == model.MTel && item.AreaID == model.AreaID && item.Address == model.Address)
                    {
                        result = new ResultData { IsSuccess = false, CustomData = "[" + model.Receiver + "]已存在! " };
                        return result;
                    }
                }
            }
            this.CreateDbHelper(db => {
                this.DAL.SaveData(model);
            });
            { result = new ResultData { IsSuccess = true, CustomData = "保存成功! " }; };
            return result;
        }
    }
}
