/*
 * Rewrites the driver segment of a bill's Comment in BillIndex and logs the change in
 * Plu_WMSOrderLog, guarding against concurrent edits. Inside one transaction it reads the current
 * comment and builds the new text. It then runs a batch that writes only if the comment still
 * equals what was read, and otherwise raises a fixed error message. The catch block rolls back
 * and, on that exact message, calls itself again with one fewer retry.
 */
using SellaTix.Utils;
using StructureMap;
using System;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;

namespace SellaTix.DAL.Wms.DispatchFeedback
{
    [Pluggable("FenXiao")]
    public class FenXiaoDispatchFeedbackDAL : DispatchFeedbackDAL
    {
        /// <summary>
        /// 更新调度司机
        /// </summary>
        /// <param name="billId">单据ID</param>
        /// <param name="billType">单据类型</param>
        /// <param name="operatorId"></param>
        /// <param name="driver">司机</param>
        /// <param name="retry">版本已变重试次数</param>
        /// <returns></returns>
        public override bool UpdateDispatchDriver(string billId, string billType, string operatorId, string driver, int? retry = 0)
        {
            long lBillId = 0;
            long.TryParse(billId, out lBillId);
            int nBillType = 0;
            int.TryParse(billType, out nBillType);

            // An unparseable, zero or negative ID or type leaves the parsed value at or below zero
            // and returns false before any database work.
            if (lBillId <= 0 || nBillType <= 0) { return false; }
            // Blank operator IDs and "00000" are logged as "00001".
            if (string.IsNullOrWhiteSpace(operatorId) || operatorId == "00000") { operatorId = "00001"; };
            int maxNumberOfRetries = retry.GetValueOrDefault();

            try
            {
                Db.BeginTransaction();


                Db.AddParameter("@BillNumberId", lBillId);
                Db.AddParameter("@BillType", nBillType);
                string sql = @"SELECT TOP 1 ISNULL(Comment,'') AS Comment FROM BillIndex WHERE BillNumberId = @BillNumberId AND BillType=@BillType ORDER BY BillNumberId DESC";
                // ISNULL turns a null Comment into an empty string, matching the ISNULL comparison
                // the write batch makes against @OldSummary.
                object oSummary = Db.ExecuteFirstRowSQL(sql)[0];
                string sOldSummary = oSummary?.ToString();

                string newSummary = sOldSummary;
                string pattern = "司机:.+?;";
                // Each 司机:...; segment is removed by a lazy match up to the first semicolon, then
                // the new one goes in front; e.g. 司机:A;urgent with driver B becomes 司机:B;urgent.
                foreach (Match match in Regex.Matches(sOldSummary, pattern))
                {
                    newSummary = newSummary.Replace(match.Value, string.Empty);
                }
                newSummary = ("司机:" + driver + ";") + newSummary;


                StringBuilder executeSql = new StringBuilder();
                // Comparing with the value read above is an optimistic check: if the comment
                // changed since the read, no update or log row is written.
                executeSql.AppendLine("IF EXISTS( SELECT 1 FROM BillIndex WHERE BillNumberId=@BillNumberId AND BillType=@BillType AND ISNULL(Comment,'')=@OldSummary ) BEGIN ");
                //如果上一个语句影响了行，则说明摘要未被修改
                executeSql.AppendLine("    UPDATE dbo.BillIndex SET Comment=@NewSummary WHERE BillNumberId=@BillNumberId AND ISNULL(Comment,'')=@OldSummary");
                executeSql.AppendLine("    INSERT INTO dbo.Plu_WMSOrderLog ( BillNO, BillType, LogDate, Content, OperatorID ) VALUES ( @BillNumberId, @BillType, @LogDate, @Content, @OperatorID ) ");
                executeSql.AppendLine("END ");
                executeSql.AppendLine("ELSE BEGIN ");
                // Severity 16 returns this to the client as an error, which reaches the catch
                // block as a SqlException whose Message is the @SummaryExpiredMessage text.
                executeSql.AppendLine("    RAISERROR(@SummaryExpiredMessage,16,1)");
                executeSql.AppendLine("END ");

                //重新添加变化的参数
                Db.AddParameter("@BillNumberId", lBillId);
                Db.AddParameter("@BillType", nBillType);
                Db.AddParameter("@OldSummary", sOldSummary);
                Db.AddParameter("@NewSummary", newSummary);
                // This text must stay identical to the string compared in the catch block, or the
                // retry path is never taken.
                Db.AddParameter("@SummaryExpiredMessage", "更新WMS调度信息失败，单据摘要已被修改，请重新编辑");
                Db.AddParameter("@LogDate", DateTime.Now);
                Db.AddParameter("@Content", $"更新调度信息，司机：{driver}");
                Db.AddParameter("@OperatorID", operatorId);
                int rowsAffetcted = Db.ExecuteNonQuerySQL(executeSql.ToString());
                Db.CommitTransaction();

                // A successful batch updates the comment and inserts a log row, so at least one
                // affected row counts as success.
                return 1 <= rowsAffetcted;
            }
            catch (Exception ex)
            {
                if (Db.HasBegunTransaction)
                {
                    Db.RollbackTransaction();
                }
                // Example: retry 2 allows up to two more attempts after a stale-comment error,
                // three in all; each attempt rereads the comment and rebuilds the new text.
                if (ex is SqlException && ex.Message == "更新WMS调度信息失败，单据摘要已被修改，请重新编辑")
                {
                    if (maxNumberOfRetries > 0)
                    {//如果版本不一致，并且重试次数大于0，则自动重试
                        return UpdateDispatchDriver(billId, billType, operatorId, driver, --maxNumberOfRetries);
                    }
                }
                // Any other exception, or a stale comment with no retries left, is logged and
                // reported as false.
                LogUtils.ErrorFormat("调度信息回写erp，更新数据库失败，未处理的异常：{0}", ex);
                return false;
            }

        }


    }
}
