/*
 * Base page for the grid and report pages. After base.Initialize it writes default width, height,
 * page size, a 500-row maximum and a label style into Context. GetOriParamStr reads a parameter
 * directly from the raw query string.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Net.Sockets;
using System.Web;

using SellaTix.Model;

using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.Model.Entity.Order;
using SellaTix.BLL;
using SellaTix.Model.SysSet;
using SellaTix.Model.Enumeration;
using SellaTix.Interface;
using SellaTix.Utils;


namespace SellaTix.PageBase
{
    [NeedLogin]
    public class PageBase<T> : Page<T>
        where T : new()
    {
        public override void Initialize()
        {
            base.Initialize();

            this.DefaultSetttings(Context);
        }

        protected string GetOriParamStr(string paramName)
        {
            // Reads the QUERY_STRING server variable, so the value is returned exactly as sent and
            // still URL-encoded.
            var pstr = Request.Params["QUERY_STRING"].Split('&');

            var paramValue = string.Empty;

            foreach (var k in pstr)
            {
                var v = k.Split('=');

                //取出原始参数值
                if (v.Length==2 && v[0] == paramName)
                {
                    paramValue = v[1];
                    return paramValue;
                }
            }

            return paramValue;
        }

        private void DefaultSetttings(ScriptContext context)
        {
            IDictionary<string, object> dd = new Dictionary<string, object>();
            //DefaultWidth
            if (!string.IsNullOrEmpty(Request.QueryString["width"]))
            {
                // A width query value must be integer text for Convert.ToInt32. DefaultWidthPlus
                // is added whether the width comes from the query or from the client.
                dd.Add("DefaultWidth", Convert.ToInt32(Request.QueryString["width"]) + DefaultSetting.DefaultWidthPlus);
            }
            else
            {
                dd.Add("DefaultWidth", Context.GetClientWidth(1000) + DefaultSetting.DefaultWidthPlus);
            }
            //DefaultHeight
            if (!string.IsNullOrEmpty(Request.QueryString["height"]))
            {
                // A height from the query is used as given, with nothing added.
                dd.Add("DefaultHeight", Convert.ToInt32(Request.QueryString["height"]));
            }
            else
            {
                dd.Add("DefaultHeight", Context.GetClientHeight(700));
            }
            //PagerPageSize
            dd.Add("PagerPageSize", DefaultSetting.DefaultPageSize);
            //最大行数
            dd.Add("MaxRowCount", 500);

            dd.Add("LabelStyle", @"background-image: url(""R.axd?v=251134628&r=SellaTix/Image/Other/necItem.gif"");background-repeat: no-repeat;background-position:left center;padding-left:12px;");

            // Values are gathered first and then copied into Context, so each key is written once
            // per call.
            foreach (KeyValuePair<string, object> k in dd)
            {
                Context[k.Key] = k.Value;
            }
        }
    }
}
