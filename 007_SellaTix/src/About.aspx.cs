/*
 * Builds the data behind the About page. It puts the product's display name with a fixed version
 * suffix, the session's company name and the ZTName value into one `HashObject`. It also picks one
 * of two description texts, depending on whether combined mode (`CombineQqd`) is switched on.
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
    /// 关于系统
    /// </summary>
    [NeedLogin]
    public class About : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            var dataSource = new HashObject();
            dataSource["Version"] = Model.Model.EnumDescription.GetFieldDisplay(DefaultSetting.Product) + " 3.3.0";
            dataSource["CompanyName"] = SessionManager.CompanyName;
            dataSource["ZTName"] = SessionManager.ZTName;
            Context["DataSource"] = dataSource;

            string aboutContent = "管家婆全渠道业务同步中心对接管家婆等知名品牌进销存、ERP系统，实现管家婆全渠道与线下软件的数据互通。"
                + "通过管家婆全渠道业务同步中心更加智能、高效的同步数据。";
            // When `CombineQqd` is 1, the combined-mode text replaces the default text. Any other
            // value keeps the default.
            if (SysConfig.ConfigData.CombineQqd == 1)
            {
                aboutContent = "管家婆全渠道软件可对接各种电子商务平台，整合网店订单处理的前端管理，并通过奇门对接示例软件有限公司旗下“管家婆”"
                    + "等知名品牌线下进销存、ERP系统，实现线上业务与线下业务的一体化管理。";
            }

            Context["AboutContent"] = aboutContent;           
        }
    }
}
