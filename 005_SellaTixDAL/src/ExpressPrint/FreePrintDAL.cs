/*
 * Stores free-form shipping bills. SaveData inserts the recipient, address and logistics fields
 * and returns the new row's identity. SaveLog appends a log line for a bill number, and
 * SavePackageData records a package against a bill. Each method adds its parameters to Db and then
 * runs one statement.
 */
using SellaTix.Model.ExpressPrint;
using SellaTix.Utils;
using System;

namespace SellaTix.DAL.ExpressPrint
{
    public class FreePrintDAL : DALParent
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="model"></param>
        public int SaveData(FreePrintModel model)
        {
            // CreateTime comes from the application's clock, whereas SavePackageData stamps
            // PrintDate with the database server's GETDATE().
            Db.AddParameter("@CreateTime", DateTime.Now);
            Db.AddParameter("@Receiver", model.Receiver);
            Db.AddParameter("@Tel", model.Tel);
            Db.AddParameter("@MTel", model.MTel);
            Db.AddParameter("@AreaID", model.AreaID);
            Db.AddParameter("@Province", model.Province);
            Db.AddParameter("@City", model.City);
            Db.AddParameter("@District", model.District);
            Db.AddParameter("@Address", model.Address);
            Db.AddParameter("@PostCode", model.PostCode);
            Db.AddParameter("@EShopBillCode", model.EShopBillCode);
            Db.AddParameter("@LogistBillCode", model.LogistBillCode);
            Db.AddParameter("@LogistBTypeID", model.LogistBTypeID);
            Db.AddParameter("@SenderID", model.SenderID);
            Db.AddParameter("@Remark", model.Remark);
            Db.AddParameter("@Remark2", model.Remark2);

            string sql = @"
INSERT INTO [dbo].[Plu_FreePrintBill] ([CreateTime],[Receiver],[Tel],[MTel],[AreaID],[Province],[City],[District],[Address],[PostCode],[EShopBillCode],[LogistBillCode],[LogistBTypeID],[SenderID],[Remark],[Remark2]) VALUES (@CreateTime,@Receiver,@Tel,@MTel,@AreaID,@Province,@City,@District,@Address,@PostCode,@EShopBillCode,@LogistBillCode,@LogistBTypeID,@SenderID,@Remark,@Remark2);
SELECT @@IDENTITY AS ID";

            // The batch inserts the row and then selects @@IDENTITY, so the scalar is the identity
            // value the insert generated; ToInt turns it into the returned int.
            return Db.ExecuteScalerSQL(sql).ToInt();
        }

        /// <summary>
        /// 保存日志
        /// </summary>
        /// <param name="model"></param>
        public void SaveLog(FreePrintLogModel model)
        {
            Db.AddParameter("@BillNO", model.BillNO);
            // The log date is set here at call time, not taken from the model.
            Db.AddParameter("@LogDate", DateTime.Now);
            Db.AddParameter("@Content", model.Content);
            Db.AddParameter("@OperatorID", model.OperatorID);

            Db.ExecuteNonQuerySQL(@"INSERT INTO [dbo].[Plu_FreePrintLog] ([BillNO],[LogDate],[Content],[OperatorID]) VALUES (@BillNO,@LogDate,@Content,@OperatorID)");
        }

        /// <summary>
        /// 保存物流
        /// </summary>
        /// <param name="model"></param>
        public int SavePackageData(FreePrintModel model)
        {
            Db.AddParameter("@BillNO", model.BillNO);
            Db.AddParameter("@LogistBillCode", model.LogistBillCode);

            // ExpressID and TemplateID are fixed at 1, and PackageCode takes the bill's
            // LogistBillCode. The returned value is the new package row's identity.
            string sql = @"
INSERT INTO [dbo].[Plu_FreePrintPackage] (BillNO,ExpressID,TemplateID,PackageCode,PrintDate)  
                    values (@BillNO,1,1,@LogistBillCode,GETDATE())     ;
SELECT @@IDENTITY AS ID";

            return Db.ExecuteScalerSQL(sql).ToInt();
        }
    }
}
