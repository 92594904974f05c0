/*
 * Manages roles. It lists them for a grid with per-row action entries, loads one role with its
 * operators or the roles of given operators, saves a role or toggles its status, and deletes it.
 * Role queries and updates go through CreateDbHelper<RoleDAL> with a factory that calls CreateDAL,
 * which picks the RoleDAL subclass for the configured product. Save and Delete throw for a role
 * held by the logged-in user, checked through LimitDAL. A successful save or status change clears
 * LimitBLL's cached operator permissions, and the grid query keeps the menu's permission map in
 * jurLimit for CreateBaseHandle.
 */
using System;
using System.Collections.Generic;
using SellaTix.DAL;
using SellaTix.Utils;
using Carpa.Web.Script;
using SellaTix.DAL.SysSet;
using SellaTix.Model.Model;
using SellaTix.Model.SysSet;
using SellaTix.Model.WMS;
using SellaTix.Interface;
using SellaTix.Model.Enumeration;
using SellaTix.BLL.Report;
using System.Data;
using Carpa;
using StructureMap;

namespace SellaTix.BLL.SysSet
{
    /// <summary>
    /// 角色管理-BLL
    /// </summary>
    [Pluggable("RoleManage")]
    [AutoCreateDAL]
    public class RoleBLL : DbReportBLLParent<RoleDAL, RoleQueryParams>, IAction<RoleModel>, IBLL
    {
        /// <summary>
        /// Permission map for the current menu. The grid list query fills it from
        /// LimitBLL.GetLimits and CreateBaseHandle reads it; it stays null until that query has run
        /// on this instance.
        /// </summary>
        protected Dictionary<JurID, bool> jurLimit { get; set; }
        #region   重写DAL创建    =====================================================================
        /// <summary>
        /// Two pairs of product values each share one DAL class; any value not listed throws, so a
        /// new product value fails here until it gets a case.
        /// </summary>
        protected override RoleDAL CreateDAL()
        {

            switch (DefaultSetting.Product)
            {
                case ERPProduct.LorveVia:
                case ERPProduct.IMC:
                    return new LorveViaRoleDAL();
                case ERPProduct.FenXiao:
                    return new FenXiaoRoleDAL();
                case ERPProduct.ValviLixS:
                    return new ValviLixSRoleDAL();
                case ERPProduct.ValviLixNet:
                    return new ValviLixNetRoleDAL();
                case ERPProduct.CaiMaoSuite:
                case ERPProduct.CaiMao:
                    return new CaiMaoRoleDAL();
                case ERPProduct.QianFang:
                    return new QianFangRoleDAL();
                default:
                    throw new Exception("ERP产品类型错误");
            }
        }
        #endregion 重写创建DAL    =================================================================

        #region   角色表操作 ======================================================================

        #region   验证是否是当前登录用户拥有的角色    =========================

        private bool QueryIsLoginUserRole(int roleID)
        {
            // Stays false unless the delegate sets it from LimitDAL's answer for this role and the
            // operator in the current session.
            bool isTrue = false;

            CreateDbHelper(delegate(DbHelper db)
            {
                LimitDAL limitDAL = new LimitDAL(db);

                RoleOperatorModel md = new RoleOperatorModel() 
                { 
                    RoleID = roleID,
                    OperID = SessionManager.UserID
                };

                isTrue = limitDAL.QueryIsLoginUserRole(md);

            });

            return isTrue;
        }
        #endregion 验证是否是当前登录用户拥有的角色    ======================

        #region   删除角色    ===================================
        public ResultData Delete(RoleModel model)
        {
            ResultData result = new ResultData();

            // The check runs before any transaction is opened, so refusing a role of the current
            // user touches nothing, and this message is not wrapped by the catch below.
            if (QueryIsLoginUserRole(model.RoleID))
            {
                throw new Exception("不能删除当前登录用户所属的角色！");
            }

            CreateDbHelper<RoleDAL>(delegate(DbHelper db, RoleDAL dal)
            {
                try
                {
                    dal.Db.BeginTransaction();
                    result.IsSuccess = dal.Delete(model);
                    result.CustomData = result.IsSuccess ? "删除成功" : "删除失败";
                    // Commit and rollback are guarded by HasBegunTransaction, so they act only on
                    // a transaction that is still open on this helper.
                    if (dal.Db.HasBegunTransaction)
                    {
                        dal.Db.CommitTransaction();
                    }
                }
                catch (Exception ex)
                {
                    if (dal.Db.HasBegunTransaction)
                    {
                        dal.Db.RollbackTransaction();
                    }
                    // Any failure inside the delegate, including one from the DAL delete, is
                    // rolled back and rethrown as CallaRaException with the original message
                    // appended.
                    throw new CallaRaException(string.Format("删除失败：{0}", ex.Message));
                }

            }, () => { return CreateDAL(); });
            return result;
        }
        #endregion

        #region   导出功能    ===========================================
        /// <summary>
        /// Unlike the DbReportBLLParent version, no summary items are passed to the pager.
        /// </summary>
        public override IPagerDataSource PageDataSource(RoleQueryParams queryParams)
        {
            return new GridDbPagerSource<RoleQueryParams>(queryParams, QueryListData);
        }
        #endregion 导出功能    =======================================

        #region   查询数据    ===========================================
        public ResultData QueryData(RoleModel queryParams)
        {
            ResultData result = new ResultData();
            // IsQueryOperator picks the mode: true returns the roles for the operators on the
            // model, and false loads one role together with its operators.
            if (queryParams.IsQueryOperator)//查询操作员
            {
                result = QueryDataByOperaters(queryParams);
                return result;
            }
            else//查询角色
            {
                result = QueryDataByRole(queryParams);
                return result;
            }
        }
        #region   根据角色ID查询角色 ===================================
        private ResultData QueryDataByRole(RoleModel queryParams)
        {
            ResultData result = new ResultData();
            CreateDbHelper<RoleDAL>(delegate(DbHelper db, RoleDAL dal)
            {
                DataRow drRole = dal.QueryDataByRole(queryParams);
                // A missing role row is reported as an exception rather than as an unsuccessful
                // result.
                if (drRole == null)
                {
                    throw new CallaRaException("该角色不存在或已删除！");
                }
                DataTable dtRoleOper = dal.QueryOperatorByRole(queryParams);
                // The role row and the operator table are mapped to entities, so Data becomes a
                // RoleModel whose Operators list comes from the second query.
                RoleModel model = ConvertUtils.DataRowToEntiy<RoleModel>(drRole);
                model.Operators = ConvertUtils.DataTableToList<RoleOperatorModel>(dtRoleOper);
                result.Data = model;
                result.IsSuccess = true;
            }, () => { return CreateDAL(); });
            return result;
        }
        #endregion 根据角色ID查询角色


        #region   根据操作员ID查询角色    =======================
        /// <summary>
        /// 根据操作员ID查询角色
        /// </summary>
        private ResultData QueryDataByOperaters(RoleModel queryParams)
        {

            ResultData result = new ResultData();

            CreateDbHelper<RoleDAL>(delegate(DbHelper db, RoleDAL dal)
            {

                dal.QueryDataByOperators(queryParams);
                // Data is read from queryParams.Operators after the DAL call, so the returned list
                // is whatever that call leaves in the model.
                result.Data = queryParams.Operators;
                result.IsSuccess = true;

            }, () => { return CreateDAL(); });

            return result;

        }
        #endregion 根据操作员ID查询角色
        #endregion 查询数据    ======================================
        /// <summary>
        /// 查询列表数据
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public override ResultData QueryListData(RoleQueryParams queryParams, DbHelper dbHelper)
        {
            // Without view permission for the menu, the method returns a result with no Data and
            // IsSuccess unset.
            ResultData result = new ResultData();
            //查询权限
            if (!LimitBLL.GetJurTypeLimits(queryParams.MenuID).ContainsKey(JurType.View))
            {
                return result;
            }
            //操作权限
            this.jurLimit = LimitBLL.GetLimits(queryParams.MenuID);
            // jurLimit is assigned above before this query because CreateBaseHandle reads it for
            // every row.
            CreateDbHelper<RoleDAL>(delegate(DbHelper db, RoleDAL dal)
            {
                DataTable dt = dal.QueryListData(queryParams);
                //添加列BaseHandle，表示状态改变操作
                CreateBaseHandle(dt,queryParams);
                result.Data = dt;

            }, () => CreateDAL());
            return result;
        }

        /// <summary>
        /// 表格状态改变操作
        /// </summary>
        private void CreateBaseHandle(DataTable dt,RoleQueryParams queryParams)
        {
            // When IsOnlyQueryRole is set, the table is returned without a BaseHandle column;
            // otherwise every row gets one that holds PageUtils.CreateDynamicColumn output.
            if (queryParams.IsOnlyQueryRole)
            {
            }
            else
            {
                dt.Columns.Add("BaseHandle", typeof(string));
                foreach (DataRow item in dt.Rows)
                {
                    List<DynamicColumnModel> statusData = new List<DynamicColumnModel>();
                    // If jurLimit maps Sys_Role to true, each row's list holds the three action
                    // titles in order; if false, the list stays empty. The map must contain
                    // Sys_Role, because the dictionary indexer throws on a missing key.
                    if (jurLimit[JurID.Sys_Role])
                    {
                        statusData.Add(new DynamicColumnModel { Title = "操作权限" });
                        statusData.Add(new DynamicColumnModel { Title = "修改" });
                        statusData.Add(new DynamicColumnModel { Title = "删除" });
                    }
                    item["BaseHandle"] = PageUtils.CreateDynamicColumn(statusData);
                }
            }
        }


        /// <summary>
        /// 检查用户是否拥有角色
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        internal bool HasRole(string userId)
        {
            // Returns the DAL's answer for the user id; success stays false if the delegate does
            // not assign it.
            bool success = false;

            CreateDbHelper<RoleDAL>(delegate(DbHelper db, RoleDAL dal)
            {
                success = dal.HasRole(userId);
            },
                () => { return CreateDAL(); });
            return success;
        }
        /// <summary>
        /// 查询列表
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="result"></param>
        public override void QueryListData(RoleQueryParams queryParams, ResultData result)
        {

            // Hook overload. Unlike the DbHelper overload above, it applies no permission check
            // and adds no BaseHandle column, and it queries through a fresh DAL from CreateDAL
            // rather than the DAL property.
            CreateDbHelper<RoleDAL>(delegate(DbHelper db, RoleDAL dal)
            {
                result.Data = dal.QueryListData(queryParams);
            },
              () =>
              {
                  return CreateDAL();
              });
        }


        #endregion 角色表操作 =================================================================



        #region   改变角色状态    ===================================
        /// <summary>
        /// 改变角色状态
        /// </summary>
        /// <param name="model"></param>
        private void ChangeStt(RoleModel model, ResultData result)
        {
            // tip takes its wording from the current Stt flag: false gives the enable wording and
            // true the disable wording. It prefixes both the outcome message and any wrapped
            // error.
            string tip = string.Format("角色{0}", !model.Stt ? "启用" : "停用");
            this.CreateDbHelper<RoleDAL>(delegate(DbHelper db, RoleDAL dal)
            {
                try
                {
                    // No transaction is opened for a status change; an exception is rethrown with
                    // tip in front of the original message.
                    result.IsSuccess = dal.ChangeStt(model);
                    result.Data = model;
                    result.CustomData = string.Format(result.IsSuccess ? "{0}成功" : "{0}失败，请稍后重试", tip);
                    if (result.IsSuccess)
                    {
                        // Clears the cached operator permissions of every operator.
                        LimitBLL.ClearCacheOper(string.Empty);//启用角色后，更新角色操作员缓存
                    }
                }
                catch (Exception ex)
                {
                    throw new CallaRaException(string.Format("{0}失败：{1}", tip, ex.Message));
                }

            }, () => { return CreateDAL(); });
        }
        #endregion 改变角色状态

        #region   保存    ===========================================
        /// <summary>
        /// Steps run in a fixed order. The logged-in user's role is refused first, then a status
        /// update short-circuits to ChangeStt, then a duplicate name is rejected with IsSuccess
        /// left false, and only then does the save run in a transaction. Any exception, including
        /// the refusal thrown inside the try, is rolled back if a transaction is open and rewrapped
        /// with the save-failure prefix.
        /// </summary>
        public ResultData Save(RoleModel model)
        {
            var result = new ResultData();
            this.CreateDbHelper(delegate(DbHelper db, RoleDAL dal)
                {
                    try
                    {
                        if (QueryIsLoginUserRole(model.RoleID))
                        {
                            throw new Exception("不能操作当前登录用户所属的角色！");
                        }
                        // A status update returns right after ChangeStt, which fills result
                        // itself, and skips the name check and the transaction.
                        if (model.IsUpdateStt)//修改角色状态
                        {
                            ChangeStt(model, result);
                            return;
                        }
                        //检查是否存在
                        if (dal.CheckIsExistName(model))
                        {
                            result.CustomData = "角色名称已存在";
                            return;
                        }
                        // The transaction starts only after the checks, so the early returns above
                        // never leave one open.
                        dal.Db.BeginTransaction();
                        // GetOperatorID is called on model.Operators before Save, so both run
                        // inside the same transaction.
                        dal.GetOperatorID(model.Operators);
                        result.IsSuccess = dal.Save(model);
                        // A false return from the DAL save is reported as the role being missing
                        // or deleted.
                        result.CustomData = result.IsSuccess ? "保存成功" : "保存失败：该角色不存在或已删除";
                        if (dal.Db.HasBegunTransaction)
                        {
                            dal.Db.CommitTransaction();
                        }
                        // The cache is cleared only after a successful commit, so a rolled-back
                        // save leaves cached permissions as they were.
                        if (result.IsSuccess)
                        {
                            LimitBLL.ClearCacheOper(string.Empty);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (dal.Db.HasBegunTransaction)
                        {
                            dal.Db.RollbackTransaction();
                        }
                        throw new CallaRaException(string.Format("保存失败：{0}", ex.Message));
                    }
                },
                () => { return CreateDAL(); }
            );
            return result;
        }
        #endregion 保存    =======================================
    }
}
