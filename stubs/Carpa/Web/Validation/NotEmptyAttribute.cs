// Stand-in for Carpa's NotEmpty validator (Carpa.Web.Validation.Validators): only the members this project uses.
using System;

namespace Carpa.Web.Validation.Validators
{
    /// <summary>
    /// A web method argument member that must be given: the page host refuses the call when it is
    /// null or an empty string.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter)]
    public class NotEmptyAttribute : Attribute
    {
    }
}
