/*
 * Grid page for syncing operators, with a builder for signed links into the Qqd service.
 * Initialize adds the OperatorSyncQueryColumns dropdown, and DoSync and DoDelSync forward ERP ids
 * to a fresh OperatorSyncBLL. GetQQDUrl combines the company's AppKey and AppSecret, the login
 * user and the current time into a signed URL sized to the client.
 */
using System;
using System.Collections.Generic;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.Base.Operator;
using SellaTix.BLL.SysSet;
using SellaTix.PageBase;
using SellaTix.Model.Base.Operator;
using Carpa.Web;
using SellaTix.Model.Model;
using System.Text;
using SellaTix.Utils;
using SellaTix.Model;
using System.Web;
namespace SellaTix.Base.Operator
{
    public partial class OperatorSync : GridPageParent<OperatorDbQueryModel>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["QueryFieldList"] = Model.Model.EnumDescription.GetDropdownList(typeof(Model.Enumeration.OperatorSyncQueryColumns), false);
        }

        public override Model.Enumeration.BusinessType GetBusinessType()
        {
            return Model.Enumeration.BusinessType.OperatorSync;
        }

        [WebMethod]
        public ResultData DoSync(List<string> erpIds)
        {
            return new OperatorSyncBLL().Save(erpIds);
        }

        [WebMethod]
        public ResultData DoDelSync(List<string> erpIds)
        {
            return new OperatorSyncBLL().Delete(erpIds);
        }

        public string GetQQDUrl(string qqdMenu)
        {
            CompanyInfo company = BLL.LoginHelper.GetCompanyInfo(true);
            string timestamp = StringHelper.FormatDateTime(DateTime.Now);
            LoginUser user = SessionManager.GetLoginUser(false);
            IHashObject param = new HashObject();
            // Example: with CombineQqd 0 every user is sent as admin; with 1 an admin still maps
            // to admin, and any other user maps to their UserCode.
            string code = SysConfig.ConfigData.CombineQqd == 0 ? "admin" : user.IsAdmin ? "admin" : user.UserCode;
            param["timestamp"] = timestamp;
            param["code"] = code;
            param["app_key"] = company.AppKey;
            param["v"] = "1.0";
            // The sign covers these four plain values and uses AppSecret. In the URL the code is
            // sent RSA-encrypted, and timestamp and redirect are URL-encoded.
            string sign = CryptoUtils.CreateSign(param, company.AppSecret, null);
            string url = string.Format("{0}/RedirectERPLogin.gspx?timestamp={1}&code={2}&app_key={3}&v=1.0&sign={4}&redirect={5}",
                            HttpHelper.qqdUrl, HttpUtility.UrlEncode(timestamp), HttpUtility.UrlEncode(CryptoUtils.RSADefualtEncrypt(code, Encoding.UTF8)), company.AppKey, sign, HttpUtility.UrlEncode(qqdMenu));
            int defaultHeight = Context.GetClientHeight(700);
            int defaultWidth = Context.GetClientWidth(1000);
            // Example: a client 1200 wide and 800 high appends &width=1200&height=800.
            url = string.Format("{0}&width={1}&height={2}", url, defaultWidth, defaultHeight);
            // The integration flag is appended only when CombineQqd is 1.
            if (SysConfig.ConfigData.CombineQqd == 1) url += "&integration=1";
            return url;
        }
    }
}
