/*
 * Splits pasted goods numbers into an array for the client.
 */
using Carpa.Web;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.Model.Model;

namespace SellaTix.Base.Goods
{
    public partial class GoodsNoAnalysis : Carpa.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        [WebMethod]
        public ResultData Analysis(string goodsNo)
        {
            ResultData data = new ResultData();
            // A null or empty input returns a ResultData whose Data is not set here.
            if (!string.IsNullOrEmpty(goodsNo))
            {
                // Empty entries are dropped, so "A\n\nB\n" yields A and B; a \r before each \n
                // stays on the entry.
                string[] goodsNos = goodsNo.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
                data.Data = goodsNos;
            }

            return data;
        }
    }
}
