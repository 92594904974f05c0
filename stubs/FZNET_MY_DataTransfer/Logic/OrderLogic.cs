// Stand-in for FZNET_MY_DataTransfer's OrderLogic (FZNET_MY_DataTransfer.Logic): only the members this project calls.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using CommunicationLib.Entitys;
using FZNET_MY_DataTransfer.Entitys;

namespace FZNET_MY_DataTransfer.Logic
{
    /// <summary>
    /// Bill work on the ERP database of the connection string it is given.
    /// </summary>
    public class OrderLogic
    {
        private readonly string connectString;

        public OrderLogic(string connectString)
        {
            this.connectString = connectString;
        }

        /// <summary>
        /// Posts each voucher through the database's TallyQQDBill procedure (the one the network
        /// edition's own post runs), each in its own transaction. Data is a List of
        /// TallyResponseEntity in the order of Vchcodes; Code is -1 and Data the message when the
        /// database cannot be used.
        /// </summary>
        public ReplyEntity TallyGoodsBill(string billType, TallyRequestEntity request)
        {
            List<TallyResponseEntity> items = new List<TallyResponseEntity>();
            try
            {
                using (SqlConnection conn = new SqlConnection(connectString))
                {
                    conn.Open();
                    foreach (string vchcode in request.Vchcodes)
                    {
                        using (SqlTransaction tran = conn.BeginTransaction())
                        using (SqlCommand cmd = new SqlCommand("TallyQQDBill", conn, tran))
                        {
                            cmd.CommandType = CommandType.StoredProcedure;
                            SqlCommandBuilder.DeriveParameters(cmd);
                            foreach (SqlParameter p in cmd.Parameters)
                            {
                                if (string.Equals(p.ParameterName, "@ErpVchCode", StringComparison.OrdinalIgnoreCase))
                                {
                                    p.Value = Convert.ToInt64(vchcode);
                                }
                            }
                            cmd.ExecuteNonQuery();
                            TallyResponseEntity item = new TallyResponseEntity();
                            foreach (SqlParameter p in cmd.Parameters)
                            {
                                if (p.Direction == ParameterDirection.ReturnValue)
                                {
                                    item.Status = Convert.ToInt32(p.Value);
                                }
                                else if (string.Equals(p.ParameterName, "@ErrMsg", StringComparison.OrdinalIgnoreCase) && p.Value != DBNull.Value)
                                {
                                    item.Msg = Convert.ToString(p.Value);
                                }
                            }
                            if (item.Status == 0)
                            {
                                tran.Commit();
                            }
                            else
                            {
                                tran.Rollback();
                            }
                            items.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return new ReplyEntity { Code = -1, Data = ex.Message };
            }
            return new ReplyEntity { Code = 0, Data = items };
        }
    }
}
