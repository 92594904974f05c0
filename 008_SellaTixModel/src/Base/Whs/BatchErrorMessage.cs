
/*
 * Error record for one voucher in a batch: error code, message, voucher code and type, and a
 * handle string.
 */
namespace SellaTix.Model.Base.Whs
{
    public class BatchErrorMessage
    {
        public string ErrCode { get; set; }
        public string Message { get; set; }
        public string Vchcode { get; set; }
        public int Vchtype { get; set; }
        public string Handle { get; set; }
    }
}
