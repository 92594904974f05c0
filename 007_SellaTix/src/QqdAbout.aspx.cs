/*
 * Shows the About page for combined mode. It reuses all of `About`'s data and adds `VersionUrl`,
 * which points to the `Version.gspx` page on the `qqdUrl` host.
 */
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.SysSet;
using SellaTix.Model.Model;
using SellaTix.DAL;
using SellaTix.Interface;
using SellaTix.Utils;
namespace SellaTix
{
    /// <summary>
    /// 开启后的关于系统
    /// </summary>
    public class QqdAbout : About
    {
        public override void Initialize()
        {
            base.Initialize();

            //增加获取奇门版本号的链接
            Context["VersionUrl"] = HttpHelper.qqdUrl + "/Version.gspx";
        }
    }
}
