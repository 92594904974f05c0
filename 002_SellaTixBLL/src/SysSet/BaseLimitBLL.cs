/*
 * Builds and saves a role's base-data limit settings for the five base types in listBaseType, and
 * checks one base record against the session operator's limits. QueryData reads the role's limit
 * tags and works out whether the calling operator has full access to each type. It then loads each
 * type's detail rows, unfiltered or with the operator's id passed to the DAL. Save checks the role
 * first, then writes each type's detail rows before the tags. Every public method wraps any
 * failure in a CallaRaException that carries only the inner message.
 */
using Carpa.Web.Script;
using SellaTix.BLL.Report;
using SellaTix.DAL;
using SellaTix.DAL.SysSet;
using SellaTix.Interface.SysSet;
using SellaTix.Model;
using SellaTix.Model.Model;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using StructureMap;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SellaTix.BLL.SysSet
{
    [AutoCreateDAL]
    public class BaseLimitBLL : DbReportBLLParent<BaseLimitDAL,RoleQueryParams>
    {
        /// <summary>
        /// Filled once by the static constructor and shared by all instances. Each entry must also
        /// be a key of CurrentOperLimitAllKeys in QueryData, or the indexer there throws
        /// KeyNotFoundException. The list is also returned to the caller as DetailKeys.
        /// </summary>
        private static List<string> listBaseType = new List<string>();

        static BaseLimitBLL()
        {
            Init();
        }

        /// <summary>
        /// When the caller passes a DbHelper, the query runs on it instead of opening a new one.
        /// QueryData relies on this to stay inside its own CreateDbHelper callback.
        /// </summary>
        public IEnumerable<RoleDbModel> QueryRoleLimitsByOperator(LoginUser user, DbHelper dbhelper = null)
        {
            IEnumerable<RoleDbModel> roles = null;
            if (dbhelper == null)
            {
                CreateDbHelper(db =>
                {
                    roles = new RoleDAL(db).QueryRoleLimitsByOperator(user.UserId);
                });
            }
            else
            {
                roles = new RoleDAL(dbhelper).QueryRoleLimitsByOperator(user.UserId);
            }
            return roles;
        }

		public IHashObject QueryData(int roleID , LoginUser user)
		{
			try
			{
				IHashObject result = new HashObject();
				CreateDbHelper(db =>
				{
					// The model carries only the RoleID, so the DAL calls below identify the role
					// by id alone.
					RoleLimitModel model = GetModel(roleID);
					// A null result means the role is missing. Otherwise each value is read as an
					// int, where 1 marks full access for that type.
					IHashObject LimitAllKeys = DAL.QueryLimitTag(model);
					if (LimitAllKeys == null)
					{
						throw new Exception("该角色不存在或已删除");
					}
					// Stays true only when every tag is 1 and is true for an empty set. For
					// example, {EShop:1, BType:0} gives false.
					bool HasAll = true;
					foreach (var item in LimitAllKeys)
					{
						HasAll = HasAll && Convert.ToInt32(item.Value) == 1;
					}

					result["LimitAllKeys"] = LimitAllKeys;
					result["HasAll"] = HasAll;

					Dictionary<string, bool> CurrentOperLimitAllKeys = null;

					// For a non-admin, a type counts as fully open if any one of the operator's
					// roles has tag 1 for it. For example, roles with WhsLimitTag 0 and 1 give Whs
					// true.
					if (!user.IsAdmin)
					{
						var roles = QueryRoleLimitsByOperator(user, db);
						CurrentOperLimitAllKeys = new Dictionary<string, bool>()
						{
							{ "EShop", roles.Any(x => x.EShopLimitTag == 1) },
							{ "BType", roles.Any(x => x.BTypeLimitTag == 1) },
							{ "Whs", roles.Any(x => x.WhsLimitTag == 1) },
							{ "Store", roles.Any(x => x.StoreLimitTag == 1) },
							{ "Employee", roles.Any(x => x.EmployeeLimitTag == 1) },
						};
					}
					else
					{
						CurrentOperLimitAllKeys = new Dictionary<string, bool>()
						{
							{ "EShop", true },
							{ "BType", true },
							{ "Whs", true },
							{ "Store", true },
							{ "Employee", true },
						};
					}
					// True only when the operator has full access to all five types; an admin
					// always gets true.
					result["CurrentOperLimitHasAll"] = CurrentOperLimitAllKeys?.All(x => x.Value);
					result["CurrentOperLimitAllKeys"] = CurrentOperLimitAllKeys;
					// EShop goes to QueryEShop and every other type to QueryBase with its key. The
					// overload with the operator's id is used only when the operator is not an
					// admin and lacks full access to that type.
					foreach (var lt in listBaseType)
					{
						switch (lt)
						{
							case "EShop":
								if (user.IsAdmin || CurrentOperLimitAllKeys[lt])
								{
									result["EShop"] = DAL.QueryEShop(model);
								}
								else
								{
									result["EShop"] = DAL.QueryEShop(model, user.UserId);
								}
								break;
							default:
								if (user.IsAdmin || CurrentOperLimitAllKeys[lt])
								{
									result[lt] = DAL.QueryBase(model, lt);
								}
								else
								{
									result[lt] = DAL.QueryBase(model, lt, user.UserId);
								}
								break;
						}
					}
				});
				// Set after the callback so the caller knows which result keys hold detail lists.
				result["DetailKeys"] = listBaseType;
				result["RoleID"] = roleID;
				return result;
			}
			catch (Exception ex)
			{
				// The role-missing exception above also ends up here and is wrapped with the same
				// prefix.
				throw new CallaRaException(string.Format("获取角色基本资料权限发生异常:{0}", ex.Message));
			}
		}

		public ResultData Save(IList data , int roleID)
		{
			try
			{
				RoleLimitModel model = GetModel(roleID);
				ResultData result = new ResultData();
				CreateDbHelper(db =>
				{
					LimitDAL limitDAL = new LimitDAL(db);
					// The existence check runs before the ownership check, so a missing role
					// reports the not-found message.
					if (!limitDAL.CheckRoleIsExist(model))
					{
						throw new Exception("该角色不存在或已删除！");
					}
					// Refuses the save when the session user belongs to this role.
					if (limitDAL.QueryIsLoginUserRole(new RoleOperatorModel{ OperID = SessionManager.UserID, RoleID = roleID }))
					{
						throw new Exception("不能操作当前登录用户所属的角色！");
					}

					// Each item must hold a string-convertible "Key" and an IList under "Data",
					// otherwise the cast or lookup throws. Detail rows are saved per item first,
					// then SaveLimitTag writes the tags from the whole list.
					foreach (IHashObject item in data)
					{
						DAL.SaveBaseLimit(model, item["Key"].ToString(), (IList)item["Data"]);
					}
					DAL.SaveLimitTag(model, data);
					result.IsSuccess = true;
					result.CustomData = result.IsSuccess ? "角色基本信息权限保存成功" : "角色基本信息权限保存失败";
				});
				return result;
			}
			catch (Exception ex)
			{
				throw new CallaRaException(string.Format("获取角色基本资料权限发生异常:{0}", ex.Message));
			}
		}

		public bool CheckBaseLimit(int baseID, BaseType baseType)
		{
			try
			{
				IHashObject result = new HashObject();
				bool re = true;
                // EmpCat is checked under the "BType" limit key; any other enum value uses its own
                // name, so BaseType.Whs gives "Whs".
                string baseString = baseType == BaseType.EmpCat ? "BType"  : baseType.ToString() ;
				CreateDbHelper(db =>
				{
					// The check uses the session operator, not a role, so the result depends on
					// who is logged in.
					re = DAL.QueryHasBaseLimit(new RoleOperatorModel { OperID =  SessionManager.UserID }, baseString, baseID);
				});
				return re;
			}
			catch (Exception ex)
			{
				throw new CallaRaException(string.Format("获取基本资料权限发生异常:{0}", ex.Message));
			}
		}

		private static void Init()
		{
			listBaseType.Add("EShop");
			listBaseType.Add("BType");
			listBaseType.Add("Whs");
			listBaseType.Add("Store");
			listBaseType.Add("Employee");
		}

		private RoleLimitModel GetModel(int roleID)
		{
			return new RoleLimitModel { RoleID = roleID };
		  }

        public override void QueryListData(RoleQueryParams queryParams, ResultData result)
        {
        }
    }
}
