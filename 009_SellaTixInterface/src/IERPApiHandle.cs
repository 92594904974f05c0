using Carpa.Web.Script;
using SellaTix.Model.Enumeration;

namespace SellaTix.Interface
{
    /// <summary>
    /// ERP API handler that ERPApiManager resolves by the method name.
    /// </summary>
    public interface IERPApiHandle
    {
        IHashObject UrlParam { get; set; }

        string BodyParam { get; set; }

        FormatType Format { get; set; }

        string MethodName { get; set; }

        string Execute();
    }
}
