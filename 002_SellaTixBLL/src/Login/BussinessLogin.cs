namespace SellaTix.BLL.Login
{
    using System.Web;

    using Carpa.Logging;
    using Carpa.Web.Script;

    /// <summary>
    /// Login validation that never reports a logged-in business user.
    /// </summary>
    public class BussinessLogin : ILoginValidation
    {
        #region Implementation of ILoginValidation

        /// <summary>
        /// Checks the has login.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="needLogin">if set to <c>true</c> [need login].</param>
        /// <param name="isAsyncRequest">if set to <c>true</c> [is async request].</param>
        /// <returns>
        /// The business login info.
        /// </returns>
        public BusinessLoginInfo CheckHasLogin(HttpContext context, bool needLogin, bool isAsyncRequest)
        {
            // Always null, whatever the arguments.
            return null;
        }

        #endregion Implementation of ILoginValidation
    }
}
