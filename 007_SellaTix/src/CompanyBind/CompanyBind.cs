/*
 * Backs the company binding page: Initialize loads the stored company info into the page context,
 * and the two web methods either save a binding model through the handler created for
 * CompanyBindType.CompanyBind or cancel the lock for the session's company.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.CompanyBind;
using SellaTix.Interface;
using SellaTix.Model.Enumeration;

namespace SellaTix.CompanyBind
{
    /// <summary>
    /// 公司绑定
    /// </summary>
    [NeedLogin]
    public class CompanyBind : Carpa.Web.Script.Page
    {
        public override void Initialize()
        {

            var data = new CompanyBindBLL().GetCompanyInfo();
            // Each nested check falls back to an empty string, so a null result, a missing key and
            // an empty value all show as blank.
            Context["CompanyName"]= data==null? string.Empty :!data.ContainsKey("CompanyName")? string.Empty:string.IsNullOrEmpty(data["CompanyName"].ToString())? string.Empty : data["CompanyName"].ToString();
            Context["PassWord"] = data == null ? string.Empty : !data.ContainsKey("PassWord") ? string.Empty : string.IsNullOrEmpty(data["PassWord"].ToString()) ? string.Empty : data["PassWord"].ToString();
            // IsBind is true only when the session already holds a non-empty AppKey.
            Context["IsBind"] = !string.IsNullOrEmpty(SessionManager.AppKey);
            base.Initialize();
        }
        
        private ICompanyBindBLL<Model.Entity.CompanyBind.CompanyBindModel> bll = CompanyBindManage.CreateInstall<Model.Entity.CompanyBind.CompanyBindModel>(CompanyBindType.CompanyBind);

        [WebMethod(ReadOnlySession = false)]
        public Model.Model.ResultData Save(Model.Entity.CompanyBind.CompanyBindModel param)
        {
            return bll.Save(param);
            
        }

        [WebMethod(ReadOnlySession = false)]
        public Model.Model.ResultData CancelLock( )
        {
            return  new CompanyBindBLL().CancelLock(SessionManager.CompanyName);
        }

 
    }
}
