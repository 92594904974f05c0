/*
 * Sets the driver segment of a Dlyndx summary and appends a Plu_WMSOrderLog entry in a single
 * transaction. It writes only if the summary still matches what was read, and otherwise retries on
 * the raised stale-summary error while retries remain. Unlike the FenXiao variant, operatorId
 * reaches the log unchanged, blank values included.
 */
using SellaTix.Utils;
using StructureMap;
using System;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;

namespace SellaTix.DAL.Wms.DispatchFeedback
{
    /// <summary>
    /// Chosen by StructureMap under the name "LorveVia"; same flow as the other variant but on
    /// Dlyndx, keyed by Vchcode and VchType.
    /// </summary>
    [Pluggable("LorveVia")]
    public class LorveViaDispatchFeedbackDAL : DispatchFeedbackDAL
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

            // Unparseable or non-positive Vchcode or VchType input returns false without opening a
            // transaction.
            if (lBillId <= 0 || nBillType <= 0) { return false; }
            int maxNumberOfRetries = retry.GetValueOrDefault();

            try
            {
                // The read and the conditional write share this transaction, so a rollback in the
                // catch block undoes both.
                Db.BeginTransaction();


                Db.AddParameter("@Vchcode", lBillId);
                Db.AddParameter("@VchType", nBillType);
                string sql = @"SELECT TOP 1 ISNULL(summary,'') AS summary FROM Dlyndx WHERE Vchcode = @Vchcode AND VchType=@VchType ORDER BY Vchcode DESC";
                // A null summary is read as an empty string, the same form the IF EXISTS check
                // compares against.
                object oSummary = Db.ExecuteFirstRowSQL(sql)[0];
                string sOldSummary = oSummary?.ToString();

                string newSummary = sOldSummary;
                string pattern = "司机:.+?;";
                // For example, a summary of 司机:A;司机:C;note with driver B loses both old segments
                // and becomes 司机:B;note.
                foreach (Match match in Regex.Matches(sOldSummary, pattern))
                {
                    newSummary = newSummary.Replace(match.Value, string.Empty);
                }
                newSummary = ("司机:" + driver + ";") + newSummary;


                StringBuilder executeSql = new StringBuilder();
                // If the summary no longer equals @OldSummary, no update or log insert happens and
                // the ELSE branch raises the error instead.
                executeSql.AppendLine("IF EXISTS( SELECT 1 FROM Dlyndx WHERE Vchcode=@Vchcode AND VchType=@VchType AND ISNULL(summary,'')=@OldSummary ) BEGIN ");
                //如果上一个语句影响了行，则说明摘要未被修改
                executeSql.AppendLine("    UPDATE dbo.Dlyndx SET summary=@NewSummary WHERE Vchcode=@Vchcode AND ISNULL(summary,'')=@OldSummary");
                executeSql.AppendLine("    INSERT INTO dbo.Plu_WMSOrderLog ( BillNO, BillType, LogDate, Content, OperatorID ) VALUES ( @Vchcode, @VchType, @LogDate, @Content, @OperatorID ) ");
                executeSql.AppendLine("END ");
                executeSql.AppendLine("ELSE BEGIN ");
                // The raised text becomes the SqlException message that the catch block tests to
                // decide on a retry.
                executeSql.AppendLine("    RAISERROR(@SummaryExpiredMessage,16,1)");
                executeSql.AppendLine("END ");

                //重新添加变化的参数
                Db.AddParameter("@Vchcode", lBillId);
                Db.AddParameter("@VchType", nBillType);
                Db.AddParameter("@OldSummary", sOldSummary);
                Db.AddParameter("@NewSummary", newSummary);
                // Must match the literal in the catch block exactly, or stale-summary errors are
                // only logged.
                Db.AddParameter("@SummaryExpiredMessage", "更新WMS调度信息失败，单据摘要已被修改，请重新编辑");
                Db.AddParameter("@LogDate", DateTime.Now);
                Db.AddParameter("@Content", $"更新调度信息，司机：{driver}");
                Db.AddParameter("@OperatorID", operatorId);
                int rowsAffetcted = Db.ExecuteNonQuerySQL(executeSql.ToString());
                Db.CommitTransaction();

                // True once the update and log insert report affected rows.
                return 1 <= rowsAffetcted;
            }
            catch (Exception ex)
            {
                if (Db.HasBegunTransaction)
                {
                    Db.RollbackTransaction();
                }
                // Only the stale-summary error is retried; each recursive call passes the count
                // minus one, so retry 1 gives one extra attempt.
                if (ex is SqlException && ex.Message == "更新WMS调度信息失败，单据摘要已被修改，请重新编辑")
                {
                    if (maxNumberOfRetries > 0)
                    {//如果版本不一致，并且重试次数大于0，则自动重试
                        return UpdateDispatchDriver(billId, billType, operatorId, driver, --maxNumberOfRetries);
                    }
                }
                // Other failures, and stale summaries after retries run out, are logged and return
                // false.
                LogUtils.ErrorFormat("调度信息回写erp，更新数据库失败，未处理的异常：{0}", ex);
                return false;

            }
        }


    }
}
