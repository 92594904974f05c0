/*
 * Drives the add and edit form for a warehouse docking account. Initialize fills the vendor
 * choices and label style, then branches on the Action parameter. "update" copies the existing
 * account's fields from the page parameters into the context, and any other value resets them to
 * empty defaults. For JDCH accounts it also shows the related-account list, filled through
 * GetRelWMSAccount. Save derives the WMS type from the chosen vendor before passing the model and
 * action to the shared business object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.WMS.AccountSync;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Enumeration.WMS;
using SellaTix.Model.Model;
using SellaTix.Model.WMS.Account;
using SellaTix.Utils;


namespace SellaTix.WMS.Account
{
    public class WmsAccountSyncEdit : Carpa.Web.Script.Page
    {
        /// <summary>
        /// The factory result is cast to the concrete WmsAccountSyncBLL; GetRelWMSAccount and Save
        /// both use this one instance for the life of the page object.
        /// </summary>
        WmsAccountSyncBLL wmsAccountBll = (WmsAccountSyncBLL)BusinessManager.CreateInstall<WMSAccountGetEntity>(BusinessType.WmsAccountSync);
        public override void Initialize()
        {
            base.Initialize();
            Context["WMSVendorList"] = GetWMSVendorList();
            Context["LabelStyle"] = "background-image: url(\"R.axd?v=251134628&r=SellaTix/Image/Other/necItem.gif\");background-repeat: no-repeat;background-position:left center;padding-left:12px;";
            // The related-account field starts hidden with an empty list; only the JDCH edit path
            // below changes either value.
            Context["RelWMSAccountIDVisible"] = false;

            // A missing Action is treated as an empty string and leads to the new-record branch.
            var action = pageParams.ContainsKey("Action") ? pageParams["Action"].ToString() : string.Empty;
            Context["RelWMSAccountIDList"] = new object[]{};
            if (action == "update")
            {
                // Update mode relies on the caller passing the account's fields as page
                // parameters; the numeric ones go through Convert.ToInt32.
                Context["WMSVendorID"] = Convert.ToInt32(pageParams["WMSVendorID"]);
                Context["WMSTypeID"] = Convert.ToInt32(pageParams["WMSTypeID"]);
                Context["ShipperName"] = pageParams["ShipperName"];
                Context["ShipperCode"] = pageParams["ShipperCode"];
                Context["RelWMSAccountID"] = Convert.ToInt32(pageParams["RelWMSAccountID"]);
                Context["Supplier"] = pageParams["Supplier"];
                Context["UserID"] = pageParams["UserID"];
                Context["IsEdit"] = true;
                // The type check reads WMSTypeID from the parameters again rather than from the
                // context value set above.
                if (Convert.ToInt32(pageParams["WMSTypeID"]) == (int)SellaTix.Model.Enumeration.WMS.WMSType.JDCH)
                {
                    Context["RelWMSAccountIDVisible"] = true;
                    // The related accounts are looked up by the WMSAccountID parameter, which this
                    // method reads only here.
                    Context["RelWMSAccountIDList"] = GetRelWMSAccount(Convert.ToInt32(pageParams["WMSAccountID"]));
                }
            }
            else
            {
                    Context["WMSVendorID"] = 0;
                    Context["WMSTypeID"] = 0;
                    Context["ShipperName"] = string.Empty;
                    Context["ShipperCode"] = string.Empty;
                    Context["RelWMSAccountID"] = 0;
                Context["Supplier"] = string.Empty;
                Context["UserID"] = string.Empty;
                Context["IsEdit"] = false;
            }
        }
        /// <summary>
        /// 特定对接仓库枚举
        /// </summary>
        /// <returns></returns>
        private HashObjectList GetWMSVendorList()
        {
            // Builds one row per WMSVendor field: its value as WMSVendorID, its display text as
            // the name, and its caption as WMSTypeID. The caption links each vendor to a type, and
            // Save reads it again.
            var enumItems = EnumDescription.GetAllFields(typeof(WMSVendor));
            var result = new HashObjectList();
            if (enumItems != null)
            {
                foreach (var item in enumItems)
                {
                    result.Add(new HashObject { { "WMSVendorID", item.EnumValue }, { "WMSVendorName", item.EnumDisplayText }, { "WMSTypeID", item.EnumCaption } });
                }
            }

            return result;
        }
        /// <summary>
        /// 获取采集仓对接账号
        /// </summary>
        /// <param name="wmsAccountID"></param>
        /// <returns></returns>
        [WebMethod]
        public IEnumerable<object> GetRelWMSAccount(int wmsAccountID)
        {
            // Only accounts of type JDCH related to the given ID are returned, each reduced to an
            // anonymous object holding just WMSAccountID and ShipperName.
            return wmsAccountBll.GetRelWMSAccounts(wmsAccountID, (int)WMSType.JDCH).Select(x => new { x.WMSAccountID, x.ShipperName });
        }
        /// <summary>
        /// 保存仓库对接账号
        /// </summary>
        /// <param name="model"></param>
        /// <param name="Action"></param>
        /// <returns></returns>
        [WebMethod]
        public WMSAccountSyncResponse Save(WMSAccountSyncInfo model, string Action)
        {

            WMSAccountSyncResponse json = null;
            try
            { 

                // The vendor's caption is parsed with ToInt into the type ID, so a caption of "3"
                // gives WMSTypeID 3, and an empty or null caption gives 0. Any WMSTypeID sent by
                // the client is overwritten.
                var wmsTypeID = EnumDescription.GetFieldCaption((WMSVendor)model.WMSVendorID);
                model.WMSTypeID = string.IsNullOrEmpty(wmsTypeID) ? 0 : wmsTypeID.ToInt();
                // Action is passed through unchanged, so the business layer decides between insert
                // and update from it, as Stop does with "update".
                return json = wmsAccountBll.Save(model, Action);
            }
            finally
            {
            }
        }
    }
}
