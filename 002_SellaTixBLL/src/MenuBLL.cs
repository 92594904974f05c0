/*
 * Builds the navigation menu tree for the logged-in user. GetMenuList loads the user's menu rows
 * through the DAL inside a database scope and prunes them by configuration and product flags. When
 * combined mode is on, it also merges rows mapped from the full menu (MergeMenu) with rows allowed
 * by a remote limit service (ValidQqdMenu). HandleMenu then keeps the valid rows, pulling in
 * missing parents and children from the invalid ones, and GetMenus turns the flat list into nested
 * MenuNode objects by following ParID from 0. The same WebMenu objects are passed along this path
 * and changed in place (IsValid, WebURL).
 */
using Carpa;
using Carpa.Web.Script;
using SellaTix.BLL.SysSet;
using SellaTix.DAL;
using SellaTix.Model;
using SellaTix.Model.Entity.Limit;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Response.Limit;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using MenuID = SellaTix.Model.Enumeration.MenuID;
using JurID = SellaTix.Model.Enumeration.JurID;

namespace SellaTix.BLL
{
    /// <summary>
    /// 菜单业务类
    /// </summary>
    [AutoCreateDAL]
    public class MenuBLL : BLLParent<MenuDAL>
    {
        /// <summary>
        /// 获取菜单列表
        /// </summary>
        /// <returns></returns>
        public RootMenuNode GetMenuList()
        {
            // GetMenus fills this root at the end. If no rows survive the filtering, the root is
            // returned with no children.
            RootMenuNode root = new RootMenuNode();
            List<WebMenu> listMenu = null;
            // The same session user is handed to both DAL queries and to MergeMenu.
            LoginUser user = SessionManager.GetLoginUser(false);

            // The DAL queries run inside the helper's callback so they use the database scope it
            // creates. listMenu is assigned inside the callback and read after it returns.
            this.CreateDbHelper(db =>
            {
                // In combined mode the starting list comes from the other query, and the
                // order-upload menu to drop has ID 30000 instead of 4000.
                if (SysConfig.ConfigData.CombineQqd == 1)
                {
                    listMenu = this.DAL.QueryQqdMenu(user);
                    if (SysConfig.ConfigData.IsOrderUpLoading != 1)
                    {
                        listMenu.RemoveAll(c => c.MenuID == 30000);
                    }
                }
                else
                {
                    listMenu = this.DAL.QueryMenu(user);
                    if (SysConfig.ConfigData.IsOrderUpLoading != 1)
                    {
                        listMenu.RemoveAll(c => c.MenuID == 4000);
                    }
                }
            });

            ///删除会员菜单权限
            var pinformation = new LoginHelper().GetProcudtInfo();
            // Menu 6000 is dropped unless the product info reports IsMemberSync as 1. Product type
            // 2 drops it again below either way.
            if (pinformation.GetValue("IsMemberSync", 0) != 1)
            {
                listMenu.RemoveAll(c => c.MenuID == 6000);
            }

            //如果user为收银员
            if (pinformation["ProductType"].Equals("2"))
            {
                listMenu.RemoveAll(c => c.MenuID == 6000);
            }
            else
            {
                //普通用户没有数据维护
                listMenu.RemoveAll(c => c.MenuID == 5080);
            }

            // These product-dependent removals happen before MergeMenu reads listMenu, so a
            // removed ID cannot be picked up as a merge target.
            if (SysConfig.ConfigData.CombineQqd == 1)
            {
                if (DefaultSetting.Product != ERPProduct.Paipai)
                {
                    listMenu.RemoveAll(c => c.MenuID == 5007);
                }
                if (DefaultSetting.Product != ERPProduct.TaoBaoNoBarcode && DefaultSetting.Product != ERPProduct.KuCun && DefaultSetting.Product != ERPProduct.Paipai)
                {
                    listMenu.RemoveAll(c => c.MenuID == 30000);
                }

                // MergeMenu must run before ValidQqdMenu. ValidQqdMenu checks mergeMenu to decide
                // whether to rewrite a URL, and it may also remove WMS rows from mergeMenu. Both
                // methods return objects taken from listMenu, so the same instance can sit in both
                // lists.
                var mergeMenu = this.MergeMenu(listMenu, user);
                // listMenu is replaced by the rows the limit service allows. If the service
                // returns no items, this is an empty list and only merged rows are added back
                // below.
                listMenu = this.ValidQqdMenu(listMenu, mergeMenu);

                //合并qqd功能菜单
                mergeMenu.ForEach(a =>
                {
                    // Only merged rows whose ID is missing from the allowed list are appended. A
                    // shared row already kept by ValidQqdMenu is therefore neither added twice nor
                    // rewritten here.
                    if (!listMenu.Any(b => b.MenuID == a.MenuID))
                    {
                        int[] menu = { 2001, 8050, 8040, 1004, 1015, 1009, 1016 };

                        if (menu.Any(c => c == a.MenuID))
                        {
                            // The query string is stripped only when "?" is not the first
                            // character. Example: "A/QqdBNew.gspx?x=1" becomes "A/QqdBNew.gspx",
                            // and after the two Replace calls below it becomes "A/B.gspx?isAll=1".
                            if (a.WebURL.IndexOf("?") > 0)
                            {
                                a.WebURL = a.WebURL.Substring(0, a.WebURL.IndexOf("?"));
                            }

                            // Replace removes every occurrence of "Qqd" and "New" anywhere in the
                            // path, not just a prefix or suffix. Any earlier query string is
                            // replaced by isAll=1 alone.
                            a.WebURL = a.WebURL.Replace("Qqd", string.Empty);
                            a.WebURL = a.WebURL.Replace("New", string.Empty) + "?isAll=1";
                        }
                        listMenu.Add(a);
                    }
                });
            }
            else
            {
                if (DefaultSetting.Product != ERPProduct.Paipai)
                {
                    // Outside combined mode, menu 3020 is the only product-dependent removal.
                    listMenu.RemoveAll(c => c.MenuID == 3020);
                }
            }

            //菜单处理
            listMenu = this.HandleMenu(listMenu);

            // Building starts at parent ID 0. A row appears only if its ParID chain reaches 0
            // through rows that HandleMenu kept; any other row is left out of the tree.
            GetMenus(listMenu, 0, root);

            return root;
        }

        /// <summary>
        /// 合并菜单
        /// </summary>
        /// <param name="listMenu"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        private List<WebMenu> MergeMenu(List<WebMenu> listMenu, LoginUser user)
        {
            // Collects the listMenu rows that correspond to valid rows of the full menu. The
            // returned rows are the same objects as in listMenu, and each gets IsValid set to 1.
            var temp = new List<WebMenu>();
            this.CreateDbHelper(db =>
            {
                // The full menu is queried again with the same user, whichever query filled
                // listMenu.
                var allMenu = this.DAL.QueryMenu(user);
                allMenu = allMenu.FindAll(a => a.IsValid == 1);
                if (allMenu != null && allMenu.Any())
                {
                    foreach (var menu in allMenu)
                    {
                        // msg and para are parallel arrays: the full-menu ID at position i selects
                        // the listMenu ID para[i]. Example: a valid full-menu row 5000 is at index
                        // 0, so row 20000 is taken from listMenu; 5010 is at index 3, giving
                        // 20030. Both arrays must keep the same length and order whenever either
                        // one is edited.
                        int[] msg = { 5000, 5050, 5040, 5010, 5020, 5030, 5060, 5070, 1010, 1020, 7000, 7010, 7020, 2070, 1030, 1040, 1060, 2010, 2020, 2030, 2040, 2050, 2060, 2080, 3010, 4000, 3020, 6000, 6010, 6020, 6030, 6040 };
                        if (msg.Contains(menu.MenuID))
                        {
                            // IndexOf returns the first position that matches, so each msg entry
                            // yields exactly one para entry.
                            int index = msg.ToList().IndexOf(menu.MenuID);

                            int[] para = { 20000, 20070, 20060, 20030, 20040, 20050, 20080, 20090, 8010, 8020, 3040, 3041, 3042, 4007, 8020, 8050, 8100, 2001, 2001, 1004, 1009, 8040, 1015, 1016, 3035, 30000, 5007, 40000, 40100, 40200, 40300, 40400 };
                            int jurID = para[index];

                            // The guard against temp compares the full-menu ID, while the row
                            // added carries the mapped ID. Some full-menu IDs share a target: 2010
                            // and 2020 both map to 2001, and 1020 and 1030 both map to 8020.
                            if (listMenu.Any(a => a.MenuID == jurID) && !temp.Any(a => a.MenuID == menu.MenuID))
                            {
                                var data = listMenu.FirstOrDefault(a => a.MenuID == jurID);
                                // Row 8040 is skipped only for the two WinForm product values.
                                // Every other mapped row is taken whenever it exists in listMenu.
                                if (data != null && (data.MenuID != 8040 || (DefaultSetting.Product != ERPProduct.WinForm_Boutique && DefaultSetting.Product != ERPProduct.WinForm)))
                                {
                                    data.IsValid = 1;
                                    temp.Add(data);
                                }                                
                            }
                        }
                    }

                    //补偿：如果没有父菜单，则补充添加该父菜单
                    int[] parIds = temp.Select(a => a.ParID).ToArray();
                    // Parent IDs are collected before this loop runs, so a parent added here does
                    // not get its own parent added; only one level is filled in. A kept row whose
                    // parent row is in listMenu but not yet in temp gets that parent added and
                    // marked valid.
                    foreach (int pid in parIds)
                    {
                        if (!temp.Any(a => a.MenuID == pid) && !temp.Any(a => a.MenuID == pid))
                        {
                            var data = listMenu.FirstOrDefault(a => a.MenuID == pid);
                            if (data != null)
                            {
                                data.IsValid = 1;
                                temp.Add(data);
                            }
                        }
                    }
                }
            });
            // The list is empty when the full menu has no valid rows, or when none of them maps to
            // a row present in listMenu.
            return temp;
        }

        /// <summary>
        /// qqd菜单功能限制
        /// </summary>
        /// <param name="listMenu"></param>
        /// <param name="mergeMenu"></param>
        /// <returns></returns>
        private List<WebMenu> ValidQqdMenu(List<WebMenu> listMenu, List<WebMenu> mergeMenu)
        {
            // The request tells the remote limit service only the user code and the admin flag.
            LimitItemsEntity entity = new LimitItemsEntity();
            var user = SessionManager.GetLoginUser(false);
            entity.UserCode = user.UserCode;
            entity.IsAdmin = user.IsAdmin;

            var result = HttpHelper.DoPost(StringHelper.SerializeJson(entity), "erp.limit.items", LoginHelper.GetCompanyInfo(true));

            // If the reply parses to null or has no items, temp stays empty, and the caller ends
            // up with only the merged rows.
            LimitItemsResponse response = StringHelper.DeserializeJson<LimitItemsResponse>(result);

            List<WebMenu> temp = new List<WebMenu>();
            if (response?.Items?.Any() == true)
            {
                // The WMS switch comes from the reply: it is on when any item has ID 3028 or 3034.
                // The value is written both to the database and to the in-memory config, which
                // GetMenus reads for WMS_Base.
                bool isOpenWMS = response.Items.Any(c => new[] { 3028, 3034 }.Contains(c.MenuID));
                this.CreateDbHelper(db =>
                {
                    this.DAL.UpdateWmsStatus(isOpenWMS);
                    SysConfig.ConfigData.OpenWMS = Convert.ToInt32(isOpenWMS);
                });

                if (!isOpenWMS)
                {
                    // Without WMS, row 20000 and its direct children are removed from both lists.
                    // Deeper descendants do not match this ParID test.
                    listMenu.RemoveAll(c => c.ParID == 20000 || c.MenuID == 20000);
                    mergeMenu.RemoveAll(c => c.ParID == 20000 || c.MenuID == 20000);
                }

                // Each listMenu row is compared with every returned item. The checks against temp
                // stop a row from being added twice inside the inner loop.
                foreach (var menu in listMenu)
                {
                    foreach (var p in response?.Items)
                    {
                        // Rows 8100 and 8101 are kept whatever items come back, as long as at
                        // least one item exists.
                        if (new[] { 8100, 8101 }.Contains(menu.MenuID) && !temp.Any(a => a.MenuID == menu.MenuID))
                        {
                            menu.IsValid = 1;
                            temp.Add(menu);
                        }
                        // menuIDs and menu1 are parallel: the item ID at position i allows the
                        // listMenu row menu1[i]. Example: item 8020 at index 0 allows row 8070,
                        // and item 3028 at index 14 allows 20010. Some IDs map to themselves, such
                        // as 9010 and 3000.
                        int[] menuIDs = { 8020, 8041, 8072, 8050, 8040, 8071, 8012, 8030, 8011, 8013, 8027, 8026, 9010, 9020, 3028, 3034, 1016, 8060, 8042, 1017, 5007, 3000 };
                        if (menuIDs.Contains(p.MenuID))
                        {
                            int index = menuIDs.ToList().IndexOf(p.MenuID);

                            int[] menu1 = { 8070, 8094, 8099, 8095, 8093, 8098, 8050, 8092, 8040, 8060, 8091, 8090, 9010, 9020, 20010, 20020, 1017, 8096, 80101, 1016, 5008, 3000 };

                            int jurID = menu1[index];
                            if (menu.MenuID == jurID && !temp.Any(a => a.MenuID == menu.MenuID))
                            {
                                menu.IsValid = 1;
                                if (mergeMenu?.Any(c => c.MenuID == menu.MenuID) != true)
                                {
                                    // The entry-page rewrite applies only to rows that are not in
                                    // mergeMenu. Example: "A/B.gspx?id=1" becomes
                                    // "QqdMenu/QQdMenuEntry.gspx?id=1&isAll=1". A URL with no "?"
                                    // is left unchanged.
                                    if (new int[] { 2001, 8050, 8040, 1004, 1015, 1009, 1016 }.Any(c => c == menu.MenuID))
                                    {
                                        if (menu.WebURL.IndexOf("?") > 0)
                                        {
                                            menu.WebURL = menu.WebURL.Replace(menu.WebURL.Substring(0, menu.WebURL.IndexOf("?")), "QqdMenu/QQdMenuEntry.gspx") + "&isAll=1";
                                        }
                                    }
                                }
                                temp.Add(menu);
                            }
                        }
                        else if (menu.MenuID == p.MenuID && menu.IsRoot == 0 && p.IsRoot == 0 && !temp.Any(a => a.MenuID == menu.MenuID))
                        {
                            // An item outside the mapping table allows the listMenu row with the
                            // same ID, but only when both are non-root. Root rows come in through
                            // the parent pass below.
                            menu.IsValid = 1;
                            // Items 3012 and 3027 get a fixed entry-page URL in place of the row's
                            // own URL.
                            if (p.MenuID == 3012)
                            {
                                menu.WebURL = "QqdMenu/QQdMenuEntry.gspx?menu=EShopOrder/OrderPrintDIST/OrderPrintDIST1.gspx&title=打单配货(列表)";
                            }
                            if (p.MenuID == 3027)
                            {
                                menu.WebURL = "QqdMenu/QQdMenuEntry.gspx?menu=EShopOrder/OrderPrintDIST/OrderPrintDISTListShows1.gspx&title=打单配货(明细)";
                            }
                            if (mergeMenu?.Any(c => c.MenuID == menu.MenuID) != true)
                            {
                                if (new int[] { 2001, 8050, 8040, 1004, 1015, 1009, 1016 }.Any(c => c == menu.MenuID))
                                {
                                    if (menu.WebURL.IndexOf("?") > 0)
                                    {
                                        menu.WebURL = menu.WebURL.Replace(menu.WebURL.Substring(0, menu.WebURL.IndexOf("?")), "QqdMenu/QQdMenuEntry.gspx") + "&isAll=1";
                                    }
                                }
                            }
                            temp.Add(menu);
                        }
                    }
                }

                // This is the same one-level parent fill as in MergeMenu, drawn from listMenu,
                // which no longer holds any WMS rows removed above.
                int[] parIds = temp.Select(a => a.ParID).ToArray();
                foreach (int pid in parIds)
                {
                    if (!temp.Any(a => a.MenuID == pid) && !temp.Any(a => a.MenuID == pid))
                    {
                        var menu = listMenu.FirstOrDefault(a => a.MenuID == pid);
                        if (menu != null)
                        {
                            menu.IsValid = 1;
                            temp.Add(menu);
                        }
                    }
                }
            }

            return temp;
        }

        /// <summary>
        /// 菜单
        /// </summary>
        /// <param name="listMenu"></param>
        /// <returns></returns>
        private List<WebMenu> HandleMenu(List<WebMenu> listMenu)
        {
            //限制item权限
            var printLimits = LimitBLL.GetLimits(MenuID.Print);
            // Menus 7020 and 7010 are switched on when the print limits grant any of the three
            // listed JurIDs with the value true, even if these menus were invalid before.
            listMenu.ForEach(a =>
            {
                if ((a.MenuID == 7020 || a.MenuID == 7010) && printLimits.Any(b => new[] { (JurID)700002, (JurID)700004, (JurID)700008 }.Contains(b.Key) && b.Value == true))
                {
                    a.IsValid = 1;
                }
            });

            // Rows whose IsValid is neither 0 nor 1 fall into neither list and drop out.
            var validMenu = listMenu.FindAll(c => c.IsValid == 1);
            var inValidMenu = listMenu.FindAll(c => c.IsValid == 0);

            //补偿操作
            List<WebMenu> lastMenus = null;
            if (validMenu != null)
            {
                lastMenus = new List<WebMenu>();
                // The loop runs over a copy because GetChildMenu and GetParMenu append to
                // validMenu, and changing a List during a foreach over it throws
                // InvalidOperationException. Rows those calls add are not visited by this loop.
                lastMenus.AddRange(validMenu);
                foreach (var menu in lastMenus)
                {
                    //如果是父菜单，查找子菜单
                    if (menu.IsRoot > 0)
                    {
                        // A root row with no valid children pulls its children in from the invalid
                        // rows, so a granted group does not appear empty.
                        if (!validMenu.Exists(c => c.ParID == menu.MenuID))
                        {
                            this.GetChildMenu(validMenu, inValidMenu, menu);
                        }
                        // Root rows below the top level (Lvl above 1) also need their parent chain
                        // filled in.
                        if (menu.Lvl > 1 && !validMenu.Exists(c => c.MenuID == menu.ParID))
                        {
                            this.GetParMenu(validMenu, inValidMenu, menu);
                        }
                    }
                    else //子菜单一定会查找父菜单
                    {
                        // A granted leaf pulls in its parent chain so it can be reached from ParID
                        // 0.
                        if (menu.IsRoot == 0 && !validMenu.Exists(c => c.MenuID == menu.ParID))
                        {
                            this.GetParMenu(validMenu, inValidMenu, menu);
                        }
                    }
                }

                // The second OrderBy replaces the first as the sort key. Because LINQ ordering is
                // stable, the list ends up sorted by OrderID, with Lvl order kept among equal
                // OrderIDs. GetMenus keeps this order among siblings.
                validMenu = validMenu.OrderBy(c => c.Lvl).OrderBy(c => c.OrderID).ToList();
            }

            return validMenu;
        }
        /// <summary>
        /// 查找父菜单
        /// </summary>
        /// <param name="listValidMenu">有效菜单列表</param>
        /// <param name="listInValidMenu">无效菜单列表</param>
        /// <param name="menu">当前菜单</param>
        private void GetParMenu(List<WebMenu> listValidMenu, List<WebMenu> listInValidMenu, WebMenu menu)
        {
            if (listValidMenu == null)
                return;

            // Parents are looked up only among the invalid rows; a parent that is already valid
            // needs nothing.
            var parMenu = listInValidMenu.Find(c => c.MenuID == menu.ParID);
            if (parMenu != null)
            {
                if (!listValidMenu.Exists(c => c.MenuID == parMenu.MenuID))
                {
                    listValidMenu.Add(parMenu);

                    // The walk recurses upward until it reaches ParID 0, a parent that is already
                    // valid, or a parent missing from the invalid rows. The Exists check before
                    // each Add keeps the walk finite.
                    if (parMenu.ParID > 0 && !listValidMenu.Exists(c => c.MenuID == parMenu.ParID))
                    {
                        this.GetParMenu(listValidMenu, listInValidMenu, parMenu);
                    }
                }
            }
        }

        /// <summary>
        /// 补偿子菜单
        /// </summary>
        /// <param name="listValidMenu"></param>
        /// <param name="listInValidMenu"></param>
        /// <param name="menu"></param>
        private void GetChildMenu(List<WebMenu> listValidMenu, List<WebMenu> listInValidMenu, WebMenu menu)
        {
            if (listValidMenu == null)
                return;

            // Every invalid direct child is added, not just the first one found.
            var childrenMenu = listInValidMenu.FindAll(c => c.ParID == menu.MenuID);

            if (childrenMenu != null)
            {
                foreach (var child in childrenMenu)
                {
                    if (!listValidMenu.Exists(c => c.MenuID == child.MenuID))
                    {
                        listValidMenu.Add(child);
                        // A child that is itself a root with no valid children is expanded the
                        // same way, so whole subtrees are filled in depth first.
                        if (child.IsRoot > 0 && !listValidMenu.Exists(c => c.ParID == child.MenuID))
                        {
                            this.GetChildMenu(listValidMenu, listInValidMenu, child);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// QQD菜单
        /// </summary>
        /// <param name="listMenu"></param>
        /// <param name="menuID"></param>
        /// <param name="parNode"></param>
        public static void GetQqdMenus(List<WebMenu> listMenu, int menuID, MenuNode parNode)
        {
            if (listMenu == null)
                return;

            MenuNode node = new MenuNode("");
            // First-level rows are added without the name filters and always take the row's own
            // icon. Each node gets DoMenuItemClick, whether it is a root or a leaf.
            var menus = listMenu.FindAll(c => c.ParID == menuID);
            var pInfo = new LoginHelper().GetProcudtInfo();
            var loginUser = SessionManager.GetLoginUser(false);

            if (menus != null && menus.Count > 0)
            {
                foreach (var menu in menus)
                {
                    MenuNode findNode = new MenuNode(menu.Caption);
                    findNode.BeginGroup = menu.IsGroup;
                    findNode.Icon = menu.Icon;
                    findNode.Param = new { MenuName = menu.MenuName, WebURL = menu.WebURL, MenuID = menu.MenuID, Lvl = menu.Lvl, MenuType = menu.MenuType };
                    parNode.AddChild(findNode);
                    if (menu.IsRoot > 0)
                    {
                        // Deeper levels go through GetMenus, so the filters, icon rules and click
                        // handlers there apply below the first level.
                        GetMenus(listMenu, menu.MenuID, findNode);

                    }
                    findNode.OnClick = "DoMenuItemClick";
                }
            }
        }
        /// <summary>
        /// 菜单
        /// </summary>
        /// <param name="listMenu">菜单列表</param>
        /// <param name="menuID">父菜单ID</param>
        /// <param name="parNode">父节点</param>
        public static void GetMenus(List<WebMenu> listMenu, int menuID, MenuNode parNode)
        {
            if (listMenu == null)
                return;

            MenuNode node = new MenuNode("");
            // Each call adds, in list order, the rows whose ParID equals menuID under parNode.
            // Recursing by MenuID builds the rest of the tree.
            var menus = listMenu.FindAll(c => c.ParID == menuID);
            var pInfo = new LoginHelper().GetProcudtInfo();
            var loginUser = SessionManager.GetLoginUser(false);

            if (menus != null && menus.Count > 0)
            {
                foreach (var menu in menus)
                {
                    MenuNode findNode = new MenuNode(menu.Caption);
                    findNode.BeginGroup = menu.IsGroup;
                    // Param carries the row values that the client-side click handler reads.
                    findNode.Param = new { MenuName = menu.MenuName, WebURL = menu.WebURL, MenuID = menu.MenuID, Lvl = menu.Lvl, MenuType = menu.MenuType };

                    //找本体图标
                    if (SysConfig.ConfigData.CombineQqd == 1)
                    {
                        // In combined mode only top-level rows get an icon, read from an embedded
                        // resource named after the MenuID; for 1000 that is
                        // "Image/Menu/MenuIcon_1000.png". A blank icon is used when the resource
                        // is absent, and lower rows get no icon.
                        if (menu.ParID == 0)
                        {
                            string path = string.Format("Image/Menu/MenuIcon_{0}.png", menu.MenuID);
                            findNode.Icon = AssemblyUtils.CheckIsExistResource("SellaTix", path) ? path : "Image/Menu/MenuIcon_Blank.png";
                        }
                    }
                    else
                    {
                        findNode.Icon = menu.Icon;
                    }

                    //权限过滤
                    //1、已申请使用“同步基础数据，同步单据配置”的用户，没有同意前，他户端不应该显示下单的入口
                    if (menu.MenuName == "Sys_SyncBillConfig" || menu.MenuName == "Sync_Base" || menu.MenuName == "EShop_Sync")
                    {
                        // These sync entries are hidden when the product type is 2.
                        if (pInfo.GetValue("ProductType", 0) != 2)
                        {
                            parNode.AddChild(findNode);
                        }
                    }
                    //2、已申请使用QQD，此处展示登录QQD的入口
                    else if (menu.MenuName == "Sys_LoginQQD")
                    {
                        // When the product type is 2, only an admin sees this entry.
                        if (pInfo.GetValue("ProductType", 0) != 2 || loginUser.IsAdmin)
                        {
                            parNode.AddChild(findNode);
                        }
                    }
                    //3、部分产品默认隐藏此菜单
                    else if (menu.MenuName == "Sync_Download")
                    {
                        // Hidden for the five listed product values and shown for all others.
                        if (DefaultSetting.Product != ERPProduct.Rt && DefaultSetting.Product != ERPProduct.Ak && DefaultSetting.Product != ERPProduct.Hema && DefaultSetting.Product != ERPProduct.WinForm && DefaultSetting.Product != ERPProduct.WinForm_Boutique)
                        {
                            parNode.AddChild(findNode);
                        }
                    }
                    //4、开始不用的界面，菜单和按钮默认隐藏
                    else if (menu.MenuName == "Alibaba_Order")
                    {
                        // Shown only when order uploading is switched on in config.
                        if (SysConfig.ConfigData.IsOrderUpLoading == 1)
                        {
                            parNode.AddChild(findNode);
                        }
                    }
                    //5、开通wms的用户才出现对应菜单
                    else if (menu.MenuName == "WMS_Base")
                    {
                        // Reads the OpenWMS value that ValidQqdMenu may have just written.
                        if (SysConfig.ConfigData.OpenWMS == 1)
                        {
                            parNode.AddChild(findNode);
                        }
                    }
                    //5、开通会员的用户才出现对应菜单
                    else if (menu.MenuName == "MemberShip_Base")
                    {
                        // Shown for the four listed products, or for any product when member sync
                        // is reported as 1.
                        if (DefaultSetting.Product == ERPProduct.Ak || DefaultSetting.Product == ERPProduct.Paipai || DefaultSetting.Product == ERPProduct.TaoBaoNoBarcode ||
                            DefaultSetting.Product == ERPProduct.KuCun || pInfo.GetValue("IsMemberSync", 0) == 1)
                        {
                            parNode.AddChild(findNode);
                        }
                    }
                    else if (menu.MenuName == "Sync_Operator")
                    {
                        if (DefaultSetting.Product != ERPProduct.WinForm && DefaultSetting.Product != ERPProduct.WinForm_Boutique)
                        {
                            parNode.AddChild(findNode);
                        }
                    }
                    else if (menu.MenuName == "Print_Logist" || menu.MenuName == "OfflinePrint_Logist" || menu.MenuName == "CustomPrint_Logist")
                    {
                        // The logistics print entries need IsPrint equal to 1 in the product info.
                        if (pInfo.GetValue("IsPrint", 0) == 1)
                        {
                            parNode.AddChild(findNode);
                        }
                    }
                    else if (menu.MenuName == "Sync_Stock")
                    {
                        // StockType 2 hides this entry, except for the Ak product.
                        if (SysConfig.ConfigData.StockType != 2 || DefaultSetting.Product == ERPProduct.Ak)
                        {
                            parNode.AddChild(findNode);
                        }
                    }
                    //WMS仓库管理-门店
                    else if (menu.MenuName == "WMS_BType")
                    {
                        // Shown only when the company AppKey equals this fixed value. A null
                        // company info hides it.
                        if (LoginHelper.GetCompanyInfo(false)?.AppKey == "YOUR_APP_KEY")
                        {
                            parNode.AddChild(findNode);
                        }
                    }
                    //WMS仓库管理-仓库
                    else if (menu.MenuName == "WMS_Whs")
                    {
                        if (LoginHelper.GetCompanyInfo(false)?.AppKey == "YOUR_APP_KEY")
                        {
                            parNode.AddChild(findNode);
                        }
                    }
                    else
                    {
                        // Every menu name not listed above is always shown.
                        parNode.AddChild(findNode);
                    }


                    // A root row is expanded even when its node was not added above. Its children
                    // are built onto the detached node, so hiding a row hides its whole subtree.
                    if (menu.IsRoot > 0)
                    {
                        GetMenus(listMenu, menu.MenuID, findNode);
                    }
                    else
                    {
                        // Only leaf rows get a click handler; root rows just open their submenu.
                        if (menu.MenuName == "Sys_LoginQQD")
                        {
                            findNode.OnClick = "DoLoginQQD";
                        }
                        else
                        {
                            findNode.OnClick = "DoMenuItemClick";
                        }
                    }
                }
            }
        }
    }
}
