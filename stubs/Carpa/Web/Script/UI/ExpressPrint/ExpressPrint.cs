// Stand-in for Carpa's ExpressPrint control: only the members this project calls.
namespace Carpa.Web.Script.UI.ExpressPrint
{
    public class ExpressPrint : Control
    {
    }
}
