// Stand-in for FZNET_MY_DataTransfer's tally entities (FZNET_MY_DataTransfer.Entitys): only the members this project calls.
using System.Collections.Generic;

namespace FZNET_MY_DataTransfer.Entitys
{
    /// <summary>
    /// Vouchers to be posted after the warehouse confirms them.
    /// </summary>
    public class TallyRequestEntity
    {
        public List<string> Vchcodes { get; set; }
    }

    /// <summary>
    /// Outcome of one voucher: Status 0 when posted, otherwise the database's message.
    /// </summary>
    public class TallyResponseEntity
    {
        public int Status { get; set; }

        public string Msg { get; set; }
    }
}
