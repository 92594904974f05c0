/*
 * Backs the repeat-print confirmation page with a random addition check, generated on load and
 * again whenever InitValidateCode is called.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using System;

namespace SellaTix.ExpressPrint
{
    /// <summary>
    /// 重复打印物流提示
    /// </summary>
    public class RepeatPrintConfirm : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            InitValidateCode();
        }
        [WebMethod]
        public void InitValidateCode()
        {
            Random ro = new Random();
            // Next's upper bound is exclusive, so each addend is 0 to 99 and the expected
            // ActualResult is 0 to 198.
            int a = ro.Next(0, 100);
            int b = ro.Next(0, 100);
            int x = a + b;
            this.Context["VerificationCode"] = string.Format(" {0} + {1} =   ", a, b);
            this.Context["ActualResult"] = x;
        }
    }
}
