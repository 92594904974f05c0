/*
 * Builds the permission grid for editing a role, saves a role's checked permissions, and answers
 * permission checks for the logged-in user. A static map from each JurID to its MenuID (JurID /
 * 100) is built once, and listCacheOper records which users already have their limits loaded into
 * the session. QueryData loads a role's limits, filters them in HandleInValid, then walks the kept
 * rows in order. HandleJurListAndGrid and HandleJurItem fill HandleLimitParam's Second and Detail
 * lists, and CreateDataSource moves those lists into Result whenever an OrderID level changes.
 * Admin users never read stored limits: GetJurEnable decides from the JurID's GetFieldAssist value
 * alone.
 */
using Carpa.Web.Script;
using System;
using System.Collections.Generic;
using System.Linq;
using SellaTix.DAL;
using SellaTix.Model;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.SysSet;
using SellaTix.Utils;

namespace SellaTix.BLL
{
    public class LimitBLL
    {
        /// <summary>
        /// 官方AppKey
        /// </summary>
        private const string OfficialAppKey = "YOUR_OFFICIAL_APP_KEY";
        /// <summary>
        /// 操作权限集合
        /// </summary>
        static Dictionary<JurID, MenuID> listJurToMenu = new Dictionary<JurID, MenuID>();
        /// <summary>
        /// 权限类型
        /// </summary>
        static Dictionary<JurType, bool> listJurType = new Dictionary<JurType, bool>();
        /// <summary>
        /// 已缓存的权限
        /// </summary>
        static List<string> listCacheOper = new List<string>();
        /// <summary>
        /// 线程锁
        /// </summary>
        static object lockObj = new object();
        /// <summary>
        /// 权限类型列表
        /// </summary>
        public static Dictionary<JurType, bool> ListJurType
        {
            // Returns the shared static dictionary itself, so changes made by a caller are seen by
            // every later reader; after static init every JurType maps to true.
            get { return listJurType; }
        }

        #region 构造函数
        /// <summary>
        /// 构造函数 
        /// </summary>
        static LimitBLL()
        {
            // The static constructor runs once before any static member is used, so listJurToMenu
            // and listJurType are filled before GetLimit, GetLimits or GetJurTypeLimits read them.
            InitJurToMenu();
        }
        #endregion

        #region 清除当前用户的权限缓存
        /// <summary>
        /// 清除当前用户的权限缓存
        /// </summary>
        /// <param name="userId">当前用户</param>
        public static void ClearCacheOper(string userId)
        {
            // The lock is the same one GetAllLimits takes when adding markers, so removal and
            // addition do not interleave.
            lock (lockObj)
            {
                // Markers have the form "0_{userId}" and are matched by prefix, so string.Empty
                // clears every user, as Save does, and "1" also clears "0_15"; a cleared user's
                // limits are reloaded by the next GetAllLimits call.
                listCacheOper.RemoveAll(c => c.StartsWith(string.Format("0_{0}", userId)));
            }
        }
        #endregion

        #region 处理无效权限
        /// <summary>
        /// 处理无效权限
        /// </summary>
        /// <param name="param">无效权限实体</param>
        private void HandleInValid(HandleLimitParam param)
        {
            // Product info is read once and reused by the ProductType, IsMemberSync and IsPrint
            // checks below; a missing key reads as 0.
            IHashObject result = new LoginHelper().GetProcudtInfo();

            // Every row either hits a continue and is dropped, or reaches the Add at the end;
            // listValid keeps listAll's order, which the OrderID grouping in QueryData depends on.
            foreach (LimitModel limit in param.listAll)
            {
                //同步合并后，线下同步改名为线下同步配置
                if (SysSet.SysConfig.ConfigData.CombineQqd == 1 && limit.MenuID == (int)MenuID.SyncQuagou)
                {
                    // The name is set on the row object itself, so the new name is what the grid
                    // shows for this row.
                    limit.JurName = "线下同步配置";
                }
                //同步合并后，隐藏订单同步权限
                if (SysSet.SysConfig.ConfigData.CombineQqd == 1 && limit.MenuID == (int)MenuID.SyncOrder)
                {
                    continue;
                }
                if (limit.MenuID == (int)MenuID.MemberSmsRemind)
                {
                    // These two menus are kept only when the company's AppKey equals
                    // OfficialAppKey; if GetCompanyInfo returns null the compared value is null
                    // and the row is dropped.
                    if ((LoginHelper.GetCompanyInfo(false)?.AppKey) != OfficialAppKey)
                        continue;
                }
                else if (limit.MenuID == (int)MenuID.MemberEditLog)
                {
                    if ((LoginHelper.GetCompanyInfo(false)?.AppKey) != OfficialAppKey)
                        continue;
                }
                //指定产品隐藏资金使用审核权限
                if (limit.MenuID == (int)MenuID.OrderApproval_UseFund &&
                    (DefaultSetting.Product == ERPProduct.CKOnlineEducation
                    || DefaultSetting.Product == ERPProduct.CKOfflineEducation
                    || DefaultSetting.Product == ERPProduct.CKOnlineOrderExperience
                    || DefaultSetting.Product == ERPProduct.CKOnlineOrderConsume
                    || DefaultSetting.Product == ERPProduct.Mirrorless)
                    )
                {
                    continue;
                }

                //收银台没开通，隐藏收银台权限
                if (limit.MenuID == (int)MenuID.CashierDesk && result.GetValue("ProductType", 0) != 2)
                {
                    // The cashier menu is kept only when ProductType is 2, while the student,
                    // parent and SyncQuagou rows below are dropped in that same case.
                    continue;
                }

                //网校产品，不显示学员与家长相关权限
                if (limit.MenuID == (int)MenuID.SyncQuagou || limit.MenuID / 1000 * 1000 == (int)MenuID.Student
                    || limit.MenuID / 1000 * 1000 == (int)MenuID.Parent)
                {
                    // MenuID / 1000 * 1000 truncates to the module, e.g. 12345 becomes 12000, so
                    // every menu from 12000 to 12999 matches module 12000; the same test is used
                    // for the later module checks.
                    if (result.GetValue("ProductType", 0) == 2)
                    {
                        continue;
                    }
                }

                //订单上传没开启，隐藏名师订单权限
                if (limit.MenuID / 1000 * 1000 == (int)MenuID.Consultant)
                {
                    // Whole module rows are dropped unless order uploading is switched on in the
                    // system config.
                    if (SysSet.SysConfig.ConfigData.IsOrderUpLoading != 1)
                    {
                        continue;
                    }
                }

                //物流系统没开启，隐藏物流系统权限
                if (limit.MenuID / 1000 * 1000 == (int)MenuID.WMS)
                {
                    if (SysSet.SysConfig.ConfigData.OpenWMS != 1)
                    {
                        continue;
                    }
                }
                //指定产品隐藏常规设置权限
                if (DefaultSetting.Product == ERPProduct.CKOnlineOrderExperience || DefaultSetting.Product == ERPProduct.CKOnlineOrderConsume)
                {
                    if (limit.MenuID == (int)MenuID.GeneralConfig)
                    {
                        continue;
                    }
                }
                // 如果是体验服权限
                if (limit.JurID == (int)JurID.Trial)
                {
                    // 不为ERPProduct.CRMAllFunctions
                    if (DefaultSetting.Product != ERPProduct.CRMAllFunctions)
                        continue;
                }
                // 指定库存模式下，指定产品隐藏盘点权限
                if (SysSet.SysConfig.ConfigData.StockType == (int)StockType.InAndOut)
                {
                    // Only under the InAndOut stock mode, and only for the listed product
                    // editions, is the stock-take edit permission removed.
                    if (limit.JurID == (int)JurID.StockTake_Edit)
                    {
                        if (DefaultSetting.Product == ERPProduct.CRMAllFunctions
                            || DefaultSetting.Product == ERPProduct.CRMEnterpriseVersion
                            || DefaultSetting.Product == ERPProduct.YunmageLandUltimateVersion)
                            continue;
                    }
                }

                //如果程序没有物业管理的相关授权, 排除物业管理的相关限制
                if (limit.MenuID / 1000 * 1000 == (int)MenuID.Property)
                {
                    //非授权产品: 无物业管理权限
                    if (DefaultSetting.Product != ERPProduct.CKOfflineEducation
                        && DefaultSetting.Product != ERPProduct.CRMAllFunctions
                        && DefaultSetting.Product != ERPProduct.CRMEnterpriseVersion
                        && DefaultSetting.Product != ERPProduct.YunmageLandUltimateVersion)
                        continue;
                    //非物业管理授权
                    if (!(result.GetValue("IsMemberSync", 0) == 1))
                        continue;

                    //网校产品, 过滤物业管理权限
                    if (result.GetValue("ProductType", 0) == 2)
                    {
                        // Property rows must pass all three checks: a listed product edition,
                        // IsMemberSync equal to 1, and a ProductType other than 2.
                        continue;
                    }
                }

                //未开启打印，隐藏打印客户端设置菜单
                if (limit.MenuID / 1000 * 1000 == (int)MenuID.Print)
                {
                    if (result.GetValue("IsPrint", 0) != 1)
                        continue;
                }
                // Reached only when no filter above matched.
                param.listValid.Add(limit);
            }
        }
        #endregion

        #region 查询角色权限
        /// <summary>
        /// 查询角色权限
        /// </summary>
        /// <param name="roleID">角色编码</param>
        /// <returns></returns>
        public IHashObject QueryData(int roleID)
        {
            // Holds all grouping state for one call; it is created per call, so concurrent
            // QueryData calls do not share it.
            HandleLimitParam param;
            try
            {
                // Result starts out holding RoleID; the Second and Detail accumulators start
                // empty, and BeforeRange and BeforeItem start as fresh LimitModel objects.
                param = CreateHandleLimitParam(roleID);
                param.ConfigData = SysSet.SysConfig.ConfigData;

                // The connection is needed only to load and filter the role's rows; the grid is
                // built afterwards from memory.
                using (DbHelper accessHelper = new DbHelper(DBManager.ConnectString))
                {
                    LimitDAL limitDal = new LimitDAL(accessHelper);

                    //查询角色权限信息
                    param.listAll = limitDal.QueryLimitByRole(roleID);

                    //处理无效权限
                    HandleInValid(param);
                }

                //组织数据源
                foreach (var item in param.listValid)
                {
                    //按OrderID分组
                    if (!param.listOrderID.Exists(c => c.OrderID == item.OrderID))
                    {
                        // Only the first row of each OrderID is processed, because HandleJurItem
                        // already collects every row sharing that OrderID into one detail line.
                        param.listOrderID.Add(item);

                        //处理权限分类列表和权限Grid
                        HandleJurListAndGrid(param, item);

                        //处理权限子数据
                        HandleJurItem(param, item);
                    }
                }

                //参考系统字段
                param.Result["SecondKeys"] = param.SecondKeys;
                // Each key map lists the Result keys that CreateDataSource wrote, with empty
                // values, so the caller can tell which Result entries hold second-level or detail
                // lists.
                param.Result["DetailKeys"] = param.DetailKeys;
            }
            catch (Exception ex)
            {
                // Any failure while loading or grouping, including ConvertJurID's exception, is
                // reported with this message prefix.
                throw new CallaRaException(string.Format("获取角色权限发生异常:{0}", ex.Message));
            }

            return param.Result;
        }

        /// <summary>
        /// 查询是否是登录用户所属角色
        /// </summary>
        /// <param name="roleID">角色Id</param>
        /// <returns></returns>
        public bool QueryIsLoginUserRole(int roleID)
        {
            // Checks membership against the session's connection string rather than DBManager's.
            bool result = true;

            using (DbHelper accessHelper = new DbHelper(SessionManager.ConnectionString))
            {
                LimitDAL limitDal = new LimitDAL(accessHelper);

                RoleOperatorModel model = new RoleOperatorModel()
                {
                    RoleID = roleID,
                    OperID = SessionManager.UserID
                };

                // True when the current session user belongs to the role, as decided by the DAL
                // query.
                result = limitDal.QueryIsLoginUserRole(model);
            }

            return result;
        }

        #endregion

        #region 保存
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="data">权限集合</param>
        /// <param name="roleID">角色Id</param>
        /// <returns></returns>
        public ResultData Save(System.Collections.IList data, int roleID)
        {
            // Each row comes from the detail grid HandleJurItem built: a key "XJurID" holds the
            // permission code and key "X" holds its checkbox. For example "AddJurID" = 1201 with
            // "Add" = true adds (roleID, 1201), and "HasLimitJurID" pairs with "HasLimit". Length
            // - 5 strips the "JurID" suffix, and only checked entries are collected.
            List<RoleLimitModel> limits = new List<RoleLimitModel>();

            foreach (IHashObject hashObject in data)
            {
                foreach (var item in hashObject)
                {
                    if (item.Key.EndsWith("JurID"))
                    {
                        int jurID = Convert.ToInt32(item.Value);
                        string key = item.Key.Substring(0, item.Key.Length - 5);
                        bool hasLimit = Convert.ToBoolean(hashObject[key]);
                        if (hasLimit)
                            limits.Add(new RoleLimitModel() { RoleID = roleID, JurID = jurID });
                    }
                }
            }

            using (DbHelper accessHelper = new DbHelper(DBManager.ConnectString))
            {
                try
                {
                    // Built before the checks, so when the role does not exist IsSuccess keeps
                    // ResultData's initial value and the failure message below is chosen.
                    ResultData result = new ResultData();
                    LimitDAL accessDal = new LimitDAL(accessHelper);
                    RoleLimitModel model = new RoleLimitModel() { RoleID = roleID };

                    //角色是否存在
                    if (accessDal.CheckRoleIsExist(model))
                    {
                        //判断是否是登录用户所属的角色
                        if (accessDal.QueryIsLoginUserRole(new RoleOperatorModel() { OperID = SessionManager.UserID, RoleID = roleID }))
                        {
                            // Thrown before BeginTransaction, so the catch below has nothing to
                            // roll back and only rewraps the message.
                            throw new Exception("不能操作当前登录用户所属的角色！");
                        }

                        // The transaction starts only after both checks pass, so it covers just
                        // the DAL save.
                        accessHelper.BeginTransaction();

                        result.IsSuccess = accessDal.Save(model, limits);

                        // After the commit, ClearCacheOper(string.Empty) drops every user's
                        // marker, so all users reload their limits on their next check.
                        if (accessHelper.HasBegunTransaction)
                            accessHelper.CommitTransaction();

                        //清除权限缓存
                        ClearCacheOper(string.Empty);
                    }

                    result.CustomData = result.IsSuccess ? "角色权限保存成功" : "角色权限保存失败:角色不存在或已删除";
                    return result;
                }
                catch (Exception ex)
                {
                    // Rolls back only when the failure happened after BeginTransaction, e.g.
                    // inside accessDal.Save.
                    if (accessHelper.HasBegunTransaction)
                        accessHelper.RollbackTransaction();

                    throw new CallaRaException(string.Format("角色权限保存失败：{0}", ex.Message));
                }
            }
        }
        #endregion

        #region 判断是否由某个操作权限
        /// <summary>
        /// 判断是否由某个操作权限
        /// </summary>
        /// <param name="jurID">权限编码</param>
        /// <returns></returns>
        public static bool GetLimit(JurID jurID)
        {
            // Admins are never checked against stored limits; GetJurEnable decides from the enum
            // metadata.
            if (SessionManager.GetLoginUser(false).IsAdmin) return GetJurEnable(jurID);

            var listAll = GetAllLimits();
            // A user whose session Limit is null is treated as having no permission.
            if (listAll == null) return false;

            return listAll.Exists(c => c.JurID == jurID);
        }
        #endregion

        #region 判断模块是否存在某个类型的权限
        /// <summary>
        /// 判断模块是否存在某个类型的权限
        /// </summary>
        /// <param name="menuID">模块菜单ID</param>
        /// <param name="jurType">权限类型</param>
        /// <returns></returns>
        public static bool GetLimit(MenuID menuID, JurType jurType)
        {
            // The enum name is used for suffix matching, e.g. JurType.ListStatement gives
            // "ListStatement".
            string jurTypeName = jurType.ToString();

            //如果是登录用户比较所有Key枚举，否则比较权限列表
            if (SessionManager.GetLoginUser(false).IsAdmin)
            {
                // For admins, the first JurID of the menu whose name ends with the type name or
                // with "ListPrintExport" decides. If none matches, the code falls through, and
                // because GetAllLimits returns an empty list for admins the result is false.
                foreach (var jurID in listJurToMenu.ToList().FindAll(c => c.Value == menuID))
                {
                    string key = jurID.Key.ToString();
                    if (key.EndsWith(jurTypeName) || key.EndsWith("ListPrintExport"))
                        return GetJurEnable(jurID.Key);
                }
            }

            // For non-admins any stored limit of the menu with the same JurType counts, except
            // ListStatement, which also needs a JurID name ending in "ListStatement" or
            // "ListPrintExport".
            var limit = (GetAllLimits().FindAll(c => c.MenuID == menuID) ?? new List<LimitItem>()).Exists(c => c.JurType == jurType
                && (jurType != JurType.ListStatement || c.JurID.ToString().EndsWith(jurTypeName) || c.JurID.ToString().EndsWith("ListPrintExport")));
            return limit;
        }
        #endregion

        #region 判断是否具有某一批操作权限
        /// <summary>
        /// 判断是否具有某一批操作权限
        /// </summary>
        /// <param name="jurIDs">权限编码集合</param>
        /// <returns></returns>
        public static Dictionary<JurID, bool> GetLimits(JurID[] jurIDs)
        {
            var hasLimits = new Dictionary<JurID, bool>();

            // A null array gives an empty dictionary rather than an exception.
            if (jurIDs == null) return hasLimits;

            //获取所有的LimitItem
            var listAll = GetAllLimits();

            foreach (var jur in jurIDs)
            {
                // Every requested code gets an entry; for admins listAll is the empty list from
                // GetAllLimits and is not consulted.
                hasLimits[jur] = SessionManager.GetLoginUser(false).IsAdmin ? GetJurEnable(jur) : listAll.Exists(c => c.JurID == jur);
            }
            return hasLimits;
        }
        #endregion

        #region 判断模块的操作权限集合
        /// <summary>
        /// 判断模块的操作权限集合
        /// </summary>
        /// <param name="menuID">操作模块菜单ID</param>
        /// <returns></returns>
        public static Dictionary<JurID, bool> GetLimits(MenuID menuID)
        {
            var hasLimits = new Dictionary<JurID, bool>();

            //获取权限限制
            var listAll = !SessionManager.GetLoginUser(false).IsAdmin ? GetAllLimits()?.FindAll(c => (int)c.JurID / 100 == (int)menuID || c.MenuID == menuID) ?? new List<LimitItem>() : null;
            // The result has one key for every JurID mapped to this menu, so permissions the user
            // lacks appear as false rather than missing. For non-admins the stored limits are
            // first narrowed to JurID / 100 equal to the menu or to a matching MenuID, e.g. JurID
            // 1203 belongs to menu 12.
            foreach (var item in listJurToMenu.ToList().FindAll(c => c.Value == menuID))
            {
                hasLimits[item.Key] = SessionManager.GetLoginUser(false).IsAdmin ? GetJurEnable(item.Key) : listAll.Exists(c => c.JurID == item.Key);
            }

            return hasLimits;
        }
        #endregion

        #region 判断模块的类型权限集合
        /// <summary>
        /// 判断模块的类型权限集合
        /// </summary>
        /// <param name="menuID">操作模块菜单ID</param>
        /// <returns></returns>
        public static Dictionary<JurType, bool> GetJurTypeLimits(MenuID menuID)
        {
            var hasLimits = new Dictionary<JurType, bool>();
            //如果是登录用户比较所有Key枚举，否则比较权限列表
            if (SessionManager.GetLoginUser(false).IsAdmin)
            {
                var types = listJurToMenu.ToList().FindAll(c => c.Value == menuID);

                foreach (var item in listJurType)
                {
                    //查找类型对应的权限集合
                    var items = types.Find(c => c.Key.ToString().EndsWith(item.Key.ToString()));

                    //判断是否拥有类型权限
                    var jurEnable = GetJurEnable(items.Key);

                    // Find returns the default pair when no JurID of the menu ends with the type
                    // name, and the check then runs on (JurID)0. Only enabled types are added, so
                    // a missing key means no permission.
                    if (jurEnable)
                        hasLimits[item.Key] = true;
                }

                return hasLimits;
            }

            //获取权限限制
            var listAll = GetAllLimits()?.FindAll(c => c.MenuID == menuID) ?? new List<LimitItem>();
            foreach (var item in listAll)
            {
                // For non-admins each stored limit of the menu marks its type true; types with no
                // stored limit stay absent.
                hasLimits[item.JurType] = true;
            }

            return hasLimits;
        }
        #endregion

        #region 获取所有的LimitItem
        /// <summary>
        /// 获取所有的LimitItem
        /// </summary>
        /// <returns></returns>
        public static List<LimitItem> GetAllLimits()
        {
            LoginUser loginUser = SessionManager.GetLoginUser(false);

            // Admins and callers without a session get an empty list; admin checks go through
            // GetJurEnable instead.
            if (loginUser == null || loginUser.IsAdmin) return new List<LimitItem>();

            // Same key shape that ClearCacheOper matches by prefix.
            var cacheKey = string.Format("0_{0}", loginUser.UserId);

            // The marker is checked outside the lock and again inside it, so it is added once. It
            // is added before the database load, so a concurrent call for the same user skips the
            // reload and returns the Limit currently in the session.
            if (!listCacheOper.Contains(cacheKey))
            {
                lock (lockObj)
                {
                    if (!listCacheOper.Contains(cacheKey))
                    {
                        listCacheOper.Add(cacheKey);
                    }
                }

                try
                {
                    // 缓存异常时加载数据库
                    using (DbHelper accessHelper = new DbHelper(DBManager.ConnectString))
                    {
                        LoginDAL loginDal = new LoginDAL(accessHelper);

                        //读取操作员信息
                        loginUser.Limit = loginDal.GetOperLimit(loginUser.UserId);
                        // The reloaded limits are written back to the session, and later calls
                        // read them from there until the marker is cleared.
                        SessionManager.SetLoginUser(loginUser);
                    }
                }
                catch
                {
                    // On a failed load the marker is removed so the next call retries; the
                    // exception is swallowed and the Limit the user already had is returned.
                    listCacheOper.Remove(cacheKey);
                }
            }

            return loginUser.Limit;
        }
        #endregion

        #region 初始化权限与菜单映射字典
        /// <summary>
        /// 初始化权限与菜单映射字典
        /// </summary>
        private static void InitJurToMenu()
        {
            foreach (JurID jurID in Enum.GetValues(typeof(JurID)))
            {
                // Integer division maps a permission to its menu, e.g. 1203 goes to menu 12;
                // listJurToMenu.Add throws if a key is added twice.
                MenuID menuID = (MenuID)((int)jurID / 100);
                listJurToMenu.Add(jurID, menuID);
            }
            foreach (JurType jurType in Enum.GetValues(typeof(JurType)))
            {
                // Every JurType value is registered as enabled.
                listJurType[jurType] = true;
            }
        }
        #endregion

        #region 处理权限第二级
        /// <summary>
        /// 处理权限第二级
        /// </summary>
        /// <param name="param">请求实体</param>
        /// <param name="item">权限</param>
        private void HandleJurListAndGrid(HandleLimitParam param, LimitModel item)
        {
            //如果第一级改变
            if (item.OrderID / 10000 != param.BeforeRange.OrderID / 10000)
            {
                // OrderID encodes levels: OrderID / 10000 is the first level and OrderID / 100 the
                // second, e.g. 1020304 gives 102 and 10203. A first-level change flushes both the
                // detail and the second-level lists of the previous range; an OrderID of 0 means
                // no range has started yet.
                if (param.BeforeRange.OrderID != 0)
                    CreateDataSource(param);

                // Both markers move to this row, so the next second-level comparison is made
                // within the new range.
                param.BeforeRange = item;
                param.BeforeItem = item;
            }
            else
            {
                //如果第二级改变
                if (item.OrderID / 100 != param.BeforeItem.OrderID / 100)
                {
                    // A second-level change within the same range flushes only the detail list,
                    // keeping the range's second-level list growing.
                    if (param.BeforeItem.OrderID != 0)
                        CreateDataSource(param, false);

                    param.BeforeItem = item;
                }
            }

            //添加权限列表
            if (param.Second.Find("JurName", item.JurName) == null)
            {
                // Second gets one entry per distinct JurName in the current range, pointing to the
                // grid field named by this row's JurID display value.
                IHashObject hash = new HashObject();
                hash["JurName"] = item.JurName;
                hash["JurGridDataField"] = ConvertJurID(item.JurID).GetFieldDisplay();

                param.Second.Add(hash);
            }
        }
        #endregion

        #region 处理权限子数据
        /// <summary>
        /// 处理权限子数据
        /// </summary>
        /// <param name="param">请求实体</param>
        /// <param name="item">权限</param>
        private void HandleJurItem(HandleLimitParam param, LimitModel item)
        {
            // Siblings come from listAll, not listValid, so all rows stored for this OrderID are
            // gathered into one detail line.
            List<LimitModel> listJur = param.listAll.FindAll(c => c.OrderID == item.OrderID);
            IHashObject subHash = new HashObject();
            var jurItem = ConvertJurID(item.JurID);

            //参考系统逻辑
            foreach (var limit in listJur)
            {
                var jurID = ConvertJurID(limit.JurID);
                // Columns are written only for codes whose GetFieldAssist value is blank.
                var isNotEmpty = string.IsNullOrWhiteSpace(jurID.GetFieldAssist());
                if (isNotEmpty)
                {
                    string caption = jurID.GetFieldCaption();
                    // A lone row without a caption uses the column name "HasLimit"; otherwise the
                    // caption names the column, e.g. "Add".
                    string fieldName = listJur.Count <= 1 && string.IsNullOrWhiteSpace(caption) ? "HasLimit" : caption;

                    // Writes three keys per column: the role's setting, its code under
                    // name+"JurID" (both read back by Save), and whether the current user holds it
                    // under name+"User".
                    subHash[fieldName] = limit.HasLimit;
                    subHash[string.Format("{0}JurID", fieldName)] = limit.JurID;
                    subHash[string.Format("{0}User", fieldName)] = GetLimit(jurID);
                }
            }

            subHash["MenuID"] = item.MenuID;
            // Falls back to JurName when no operation name is set.
            subHash["JurOperName"] = string.IsNullOrWhiteSpace(item.JurOperName) ? item.JurName : item.JurOperName;
            param.Detail.Add(subHash);

            //如果是同一组的最后一次执行，则处理树形结构
            bool isLastDetailJur = param.listValid[param.listValid.Count - 1].OrderID == item.OrderID;
            // The last valid row's group gets no later level change to flush it, so it is flushed
            // here; e.g. when the final row has OrderID 1020304, the detail and second lists are
            // written once that OrderID is handled.
            if (isLastDetailJur)
                CreateDataSource(param);
        }
        #endregion

        #region 创建数据源
        /// <summary>
        /// 创建数据源
        /// </summary>
        /// <param name="param">参数实体</param>
        /// <param name="isCreateSecond">是否创建二级数据源</param>
        private void CreateDataSource(HandleLimitParam param, bool isCreateSecond = true)
        {
            // The detail grid is stored under the display value of the first row of the
            // second-level group.
            var jurID = ConvertJurID(param.BeforeItem.JurID);
            var dataKey = jurID.GetFieldDisplay();
            // CopyHashObjectList also empties Detail, so the next group starts with a fresh
            // accumulator.
            param.Result[dataKey] = CopyHashObjectList(param.Detail);
            param.DetailKeys[dataKey] = string.Empty;

            if (isCreateSecond)
            {
                // A second-level list is published as display+"List" only when the range's first
                // row has an operation name; otherwise it is discarded.
                if (!string.IsNullOrWhiteSpace(param.BeforeRange.JurOperName))
                {
                    JurID jID = ConvertJurID(param.BeforeRange.JurID);
                    string secondKey = jID.GetFieldDisplay();
                    string key = string.Format("{0}List", secondKey);
                    param.Result[key] = CopyHashObjectList(param.Second);
                    param.SecondKeys[key] = string.Empty;
                }
                else
                {
                    //第一级没有操作名称时清空第二级列表
                    param.Second.Clear();
                }
            }
        }
        #endregion

        #region 转换JurID
        /// <summary>
        /// 转换JurID
        /// </summary>
        /// <param name="jurID">权限编码</param>
        /// <returns></returns>
        private JurID ConvertJurID(int jurID)
        {
            JurID jur = (JurID)0;

            // Parses the number's string form into the enum.
            if (!Enum.TryParse(jurID.ToString(), out jur))
            {
                throw new CallaRaException("权限初始化异常");
            }

            return jur;
        }
        #endregion

        #region 复制IHashObjectList
        /// <summary>
        /// 复制IHashObjectList
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private IHashObjectList CopyHashObjectList(IHashObjectList list)
        {
            // Copies each hash into a new list so the stored result is independent of the
            // accumulator.
            IHashObjectList result = new HashObjectList();

            foreach (var c in list)
            {
                var hash = new HashObject();
                c.CopyTo(hash);
                result.Add(hash);
            }

            // Clearing the source is what resets Second or Detail between groups for
            // CreateDataSource.
            list.Clear();

            return result;
        }
        #endregion

        #region 创建一个请求实体
        /// <summary>
        /// 创建一个请求实体
        /// </summary>
        /// <param name="roleID">角色Id</param>
        /// <returns></returns>
        private HandleLimitParam CreateHandleLimitParam(int roleID)
        {
            IHashObject result = new HashObject();
            // RoleID is the first entry, so it is always in QueryData's result.
            result["RoleID"] = roleID;

            HandleLimitParam param = new HandleLimitParam()
            {
                Result = result,
                Second = new HashObjectList(),
                Detail = new HashObjectList(),
                SecondKeys = new HashObject(),
                DetailKeys = new HashObject(),
                listOrderID = new List<LimitModel>(),
                BeforeRange = new LimitModel(),
                BeforeItem = new LimitModel()
            };

            return param;
        }
        #endregion

        #region 判断是否有相应的权限
        /// <summary>
        /// 判断是否有相应的权限
        /// </summary>
        /// <param name="jurID">权限编码</param>
        /// <returns></returns>
        private static bool GetJurEnable(JurID jurID)
        {
            // An admin holds a permission exactly when its JurID's GetFieldAssist value is blank,
            // the same test HandleJurItem uses to choose grid columns.
            return string.IsNullOrWhiteSpace(jurID.GetFieldAssist());
        }
        #endregion

        /// <summary>
        /// 处理无效权限的请求实体
        /// </summary>
        private class HandleLimitParam
        {
            /// <summary>
            /// 返回结果
            /// </summary>
            public IHashObject Result { get; set; }

            /// <summary>
            /// 第二级Keys
            /// </summary>
            public IHashObject SecondKeys { get; set; }

            /// <summary>
            /// 详细权限Keys
            /// </summary>
            public IHashObject DetailKeys { get; set; }

            /// <summary>
            /// 第二级
            /// </summary>
            public IHashObjectList Second { get; set; }

            /// <summary>
            /// 详细权限
            /// </summary>
            public IHashObjectList Detail { get; set; }

            /// <summary>
            /// 有效的第二级
            /// </summary>
            public List<LimitModel> listOrderID { get; set; }

            /// <summary>
            /// 有效的权限集合
            /// </summary>
            public List<LimitModel> listValid { get; set; } = new List<LimitModel>();

            /// <summary>
            /// 全部权限集合
            /// </summary>
            public List<LimitModel> listAll { get; set; }

            /// <summary>
            /// 上级权限
            /// </summary>
            public LimitModel BeforeRange { get; set; }

            /// <summary>
            /// 兄弟同级权限
            /// </summary>
            public LimitModel BeforeItem { get; set; }

            /// <summary>
            /// 权限配置信息
            /// </summary>
            public SysSetModel ConfigData { get; set; }
        }
    }
}
