// Stand-in for Carpa's Button control: only the members this project calls.
namespace Carpa.Web.Script.UI
{
    public class Button : Control
    {
    }
}
