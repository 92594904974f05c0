/*
 * Replaces the whole WMS warehouse mapping table with the supplied list inside one transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Carpa.Web.Script;
using SellaTix.Model.WMS.WhsConfig;

namespace SellaTix.DAL.Wms.Whs
{
    public class WmsWhsConfigDAL : DALParent
    {
        public WmsWhsConfigDAL()
        {

        }

        public WmsWhsConfigDAL(DbHelper db) : base(db)
        {

        }

        public void SaveWhsConfig(IEnumerable<WmsWhsConfigGetResponseInfo> wmsWhsList)
        {
            var valsSqlS = wmsWhsList
                .Select((v, i) =>
                {
                    Db.AddParameter($"@{nameof(v.WhsErpID) + i}", v.WhsErpID ?? string.Empty);
                    Db.AddParameter($"@{nameof(v.WmsAccountID) + i}", v.WmsAccountID);
                    Db.AddParameter($"@{nameof(v.WmsWhsCode) + i}", v.WmsWhsCode ?? string.Empty);
                    Db.AddParameter($"@{nameof(v.PaymentAccount) + i}", v.PaymentAccount ?? string.Empty);
                    return $"(@{nameof(v.WhsErpID) + i},@{nameof(v.WmsAccountID) + i},@{nameof(v.WmsWhsCode) + i},@{nameof(v.PaymentAccount) + i})";
                });

            // TRUNCATE and INSERT share one transaction. On any error it is rolled back, keeping
            // the old rows, and the message is re-raised at severity 16.
            var sql =
                 "BEGIN TRY\r\nBEGIN TRAN;\r\nTRUNCATE TABLE Plu_WMSWhs;\r\n"
                + $"INSERT INTO [Plu_WMSWhs] ([WhsERPID],[WMSAccountID],[WMSWhsCode],[PaymentAccount]) VALUES {string.Join(",", valsSqlS)};\r\n"
                + "COMMIT TRAN;\r\nEND TRY\r\nBEGIN CATCH\r\nIF @@TRANCOUNT > 0 ROLLBACK TRAN;\r\nDECLARE @Error NVARCHAR(4000)=ERROR_MESSAGE();\r\nRAISERROR(@Error,16,1);\r\nEND CATCH";
            Db.ExecuteNonQuerySQL(sql);
        }
    }
}
