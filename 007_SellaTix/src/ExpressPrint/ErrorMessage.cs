/*
 * A page that shows error data passed in through page parameters and takes its title from the Type
 * parameter.
 */
using Carpa.Web.Script; 


namespace SellaTix.ExpressPrint
{
    public class ErrorMessage : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["ErrorData"] = pageParams["ErrorData"]; 
            // Type "Declaration" gives the Taobao result title, "Merge" gives the
            // error-information title, and any other or missing Type gives the failure-list title.
            if (pageParams.ContainsKey("Type") && pageParams["Type"].Equals("Declaration"))
            {
               Context["Title"] = "淘宝官方返回结果"; 
            }
            else
            {
                Context["Title"] = (pageParams.ContainsKey("Type") && pageParams["Type"].Equals("Merge")) ? "错误信息" : "失败列表";
            }
        }
    }
}
