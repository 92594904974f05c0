/*
 * Returns, as a static call, the result of CheckIsCommVersion on a newly created WhsSyncBLL, one
 * instance per call.
 */
using SellaTix.BLL.Base.Whs;

namespace SellaTix.BLL
{
   public class ProductUtils
    {
       /// <summary>
       /// 版本辨识  -  1：转运仓库通讯版 2：主仓库服务器版本
       /// </summary>
       /// <returns></returns>
       public static int CheckLorveViaVersion()
       {
           WhsSyncBLL bll = new WhsSyncBLL();
           return bll.CheckIsCommVersion();
       }
    }
}
