// Stand-in for Carpa's Report control: only the members this project calls.
using Carpa.Web.Script.UI;

namespace Carpa.Web.UI.Report
{
    public class Report : Control
    {
    }
}
