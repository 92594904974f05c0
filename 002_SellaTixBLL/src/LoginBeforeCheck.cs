/*
 * Alternate-login hook that copies the session user's id into a second session key, then returns
 * true.
 */
using Carpa.Web.Script;
using System.Web;

namespace SellaTix.BLL
{
    public class LoginBeforeCheck : IAlternateLogin
    {
        public bool CheckAlternateLogin(HttpContext context)
        {
            SessionManager.SetSessionValue(context, SessionManager.GetLoginUser(true));
            return true;
        }
    }
}
