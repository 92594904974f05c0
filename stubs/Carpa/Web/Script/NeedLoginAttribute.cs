// Stand-in for Carpa's NeedLoginAttribute: only the members this project uses.
using System;

namespace Carpa.Web.Script
{
    /// <summary>
    /// A page or web service that only a logged-in user may use; see Page.RegisterLoginPage.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class NeedLoginAttribute : Attribute
    {
    }
}
