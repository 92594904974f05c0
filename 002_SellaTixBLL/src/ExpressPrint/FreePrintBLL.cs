/*
 * Saves a manually created print record, then returns a success result with a fixed message.
 * Inside one CreateDbHelper callback, SaveData's returned bill number is set on the model and the
 * log entry, package data is saved only when a logistics code is given, and the log with the
 * session user is written last.
 */
using SellaTix.DAL.ExpressPrint;
using SellaTix.Interface;
using SellaTix.Model.ExpressPrint;
using SellaTix.Model.Model;
using StructureMap;

namespace SellaTix.BLL.ExpressPrint
{
    [PluggableAttribute("FreePrintInfo")]
    [AutoCreateDAL]
    public class FreePrintBLL : BLLParent<FreePrintDAL>
    {
        public ResultData Save(FreePrintModel model, string content = "手工创建打印信息")
        {
            this.CreateDbHelper(db =>
            {
                model.BillNO = this.DAL.SaveData(model);
                FreePrintLogModel logModel = new FreePrintLogModel { BillNO = model.BillNO, Content = content, OperatorID = SessionManager.UserID };
                if (!string.IsNullOrWhiteSpace(model.LogistBillCode))
                {
                    this.DAL.SavePackageData(model);
                }

                this.DAL.SaveLog(logModel);
            });

            return new ResultData { IsSuccess = true, CustomData = "新增成功! " };
        }
    }
}
