// Stand-in for Carpa's login hooks (IAlternateLogin, ILoginValidation, BusinessLoginInfo): only the members this project uses.
using System.Web;

namespace Carpa.Web.Script
{
    /// <summary>
    /// Run by the page host before it checks a [NeedLogin] page's login, so the application can set
    /// the login session key from its own session data.
    /// </summary>
    public interface IAlternateLogin
    {
        bool CheckAlternateLogin(HttpContext context);
    }

    /// <summary>
    /// A check of whether the request belongs to a logged-in business user.
    /// </summary>
    public interface ILoginValidation
    {
        BusinessLoginInfo CheckHasLogin(HttpContext context, bool needLogin, bool isAsyncRequest);
    }

    /// <summary>
    /// What an ILoginValidation tells of the logged-in business user.
    /// </summary>
    public class BusinessLoginInfo
    {
    }
}
