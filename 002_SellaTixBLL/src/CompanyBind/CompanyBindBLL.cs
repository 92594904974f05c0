/*
 * Binds the installation to a company account and undoes that binding, choosing a path by
 * DefaultSetting.Product. LorveVia and FZHH use the inherited DAL inside CreateDbHelper, FKFX
 * opens its own DbHelper with FenXiaoComPanyBindDAL, and other products read their version through
 * GetCusomVersion. Each bind reads the ERP version and posts the company name, the MD5 of the
 * password and the version to "erp.company.bind". On a response with Code 0 and an AppInfo, it
 * stores the result, may call CloseQqdMenu, and copies the returned AppKey and AppSecret into the
 * session user and LoginHelper. Unbinding follows the same steps but clears the key and secret.
 * Exceptions are logged and swallowed.
 */
using Carpa.Logging;
using Carpa.Web.Script;
using SellaTix.BLL.SysSet;
using SellaTix.DAL.CompanyBind;
using SellaTix.Model;
using SellaTix.Model.Entity.CompanyBind;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.Response.CompanyBind;
using SellaTix.Utils;
using SellaTix.Interface;
using System;
using StructureMap;
using System.Data;
using System.Web;

namespace SellaTix.BLL.CompanyBind
{
    /// <summary>
    /// 公司绑定
    /// </summary>
    [Pluggable("CompanyBind")]
    [AutoCreateDAL]
    public class CompanyBindBLL : BLLParent<SellaTix.DAL.CompanyBind.ComPanyBindDAL>, ICompanyBindBLL<CompanyBindModel>
    {
        /// <summary>
        /// 公司绑定
        /// </summary>
        public ResultData Save(CompanyBindModel param)
        { 
            // Routing matches CancelLock: LorveVia and FZHH share one path, FKFX has its own, and
            // every other product falls through to CustomSave.
            ResultData re = new ResultData();

            if (DefaultSetting.Product == ERPProduct.LorveVia ||
               DefaultSetting.Product == ERPProduct.FZHH)
            {
                return LorveViaSave(param);
            }
            else if ( DefaultSetting.Product == ERPProduct.FKFX)
            {
                return FenXiaoSave(param);
            }
            else
            { 
                return CustomSave(param);
            }
        }

        /// <summary>
        /// Returns the version table for the custom products. The query runs inside the
        /// CreateDbHelper callback, and the captured dt is returned after that callback ends.
        /// </summary>
        public DataTable GetCusomVersion()
        {
            var dt = new DataTable();
            CreateDbHelper(db =>
            {
                // Each product maps to its own version query, and FZHL and CAMH share
                // GetCaiMaoVersion. Any other product leaves dt as the empty table, so CustomSave
                // and CustomCancelLock report the version error instead of throwing.
                if (DefaultSetting.Product == ERPProduct.FZLS)
                {
                    dt = DAL.GetFZVersion();

                }
                else if (SellaTix.Utils.DefaultSetting.Product == ERPProduct.FKMS)
                {
                    dt = DAL.GetFZSVersion();
                }
                else if (SellaTix.Utils.DefaultSetting.Product == ERPProduct.FZHL)
                {
                    dt = DAL.GetCaiMaoVersion();

                }
                else if (SellaTix.Utils.DefaultSetting.Product == ERPProduct.CAMH)
                {
                    dt = DAL.GetCaiMaoVersion();

                }
                else if (SellaTix.Utils.DefaultSetting.Product == ERPProduct.WJR)
                {
                    dt = DAL.GetQianFangVersion();

                }
            });

            return dt;

        }
        /// <summary>
        /// 解除绑定
        /// </summary>
        /// <param name="companyName"></param>
        /// <returns></returns>
        private ResultData LorveViaCancelLock(string companyName)
        {
            ResultData re = new ResultData();
            try
            {
                CreateDbHelper(db =>
                {
                    //获取ERP版本号
                    DataTable dt = new DataTable();

                    // The unbind proceeds only when the version query returns at least one row;
                    // the value itself is not used here.
                    dt = DAL.GetVersion();

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        AppInfoModel appInfo = new AppInfoModel();

                        // UpdateCompany receives the company name. CloseQqdMenu then gets a newly
                        // built AppInfoModel rather than one taken from a server response.
                        DAL.UpdateCompany(companyName);
                        //关闭抢单菜单暂时供应商版支持抢单，其他产品不支
                        CloseQqdMenu(appInfo);

                        // The session user is read, changed and written back, so later requests in
                        // this session see the new company name and empty credentials. The same
                        // empty pair is then passed to LoginHelper.SetCompanyInfo.
                        LoginUser user = SessionManager.GetLoginUser(false);
                        user.CompanyName = companyName;
                        user.AppKey = string.Empty;
                        user.AppSecret = string.Empty;
                        SessionManager.SetLoginUser(user);

                        CompanyInfo info = new CompanyInfo
                        {
                            AppKey = user.AppKey,
                            AppSecret = user.AppSecret
                        };
                        LoginHelper.SetCompanyInfo(info);


                        re.IsSuccess = true;
                    }
                    else
                    {
                        // A missing version leaves the binding untouched and puts the failure text
                        // in CustomData.
                        re.IsSuccess = false;

                        re.CustomData = "获取版本号失败";
                    }
                });
            }
            catch (Exception ex)
            {
                // IsSuccess is set to true only as the last step, so an exception partway through
                // never sets it; re is returned as it stood when the exception was thrown.
                Log.ErrorFormat("解除绑定失败：{0}", ex.Message);
            }
            return re;
        }
        /// <summary>
        /// 解除绑定
        /// </summary>
        /// <param name="companyName"></param>
        /// <returns></returns>
        private ResultData FenXiaoCancelLock(string companyName)
        {
            ResultData re = new ResultData();
            try
            {
                 // This path skips the inherited DAL and opens its own DbHelper on the session
                 // connection string, which the using block disposes. Its UpdateCompany takes no
                 // company name.
                 using (var db = new DbHelper(SessionManager.ConnectionString))
                 {
                     var _DAL = new FenXiaoComPanyBindDAL(db);
                    //获取ERP版本号
                    DataTable dt = new DataTable();

                    dt = _DAL.GetVersion();

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        AppInfoModel appInfo = new AppInfoModel();

                        _DAL.UpdateCompany();
                        //关闭抢单菜单暂时供应商版支持抢单，其他产品不支
                        CloseQqdMenu(appInfo);

                        LoginUser user = SessionManager.GetLoginUser(false);
                        user.CompanyName = companyName;
                        user.AppKey = string.Empty;
                        user.AppSecret = string.Empty;
                        SessionManager.SetLoginUser(user);

                        CompanyInfo info = new CompanyInfo
                        {
                            AppKey = user.AppKey,
                            AppSecret = user.AppSecret
                        };
                        LoginHelper.SetCompanyInfo(info);


                        re.IsSuccess = true;
                    }
                    else
                    {
                        re.IsSuccess = false;

                        re.CustomData = "获取版本号失败";
                    }
                 }
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("解除绑定失败：{0}", ex.Message);
            }
            return re;
        }

        /// <summary>
        /// 解除绑定
        /// </summary>
        /// <param name="companyName"></param>
        /// <returns></returns>
        private ResultData CustomCancelLock(string companyName)
        {
            ResultData re = new ResultData();
            try
            {
                //获取ERP版本号
                DataTable dt = new DataTable();

                // GetCusomVersion opens its own CreateDbHelper scope, so the version is read
                // before the update scope below is entered.
                dt = GetCusomVersion();
                if (dt != null && dt.Rows.Count > 0)
                {
                    CreateDbHelper(db =>
                    {
                    AppInfoModel appInfo = new AppInfoModel();

                    // The argument-less UpdateCustomCompany overload is used here. CustomSave
                    // calls the overload that takes the response, name and password.
                    DAL.UpdateCustomCompany();
                    //关闭抢单菜单暂时供应商版支持抢单，其他产品不支
                    CloseQqdMenu(appInfo);

                    LoginUser user = SessionManager.GetLoginUser(false);
                        user.CompanyName = companyName;
                        user.AppKey = string.Empty;
                        user.AppSecret = string.Empty;
                        SessionManager.SetLoginUser(user);

                        CompanyInfo info = new CompanyInfo
                        {
                            AppKey = user.AppKey,
                            AppSecret = user.AppSecret
                        };
                        LoginHelper.SetCompanyInfo(info);


                        re.IsSuccess = true;
                    });
                }
                else
                {
                    re.IsSuccess = false;

                    re.CustomData = "获取版本号失败";
                }
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("解除绑定失败：{0}", ex.Message);
            }
            return re;
        }

        /// <summary>
        /// Entry point for unbinding, with the same product routing as Save. On success,
        /// companyName becomes the session user's company name.
        /// </summary>
        public ResultData CancelLock(string companyName)
        {
            ResultData re = new ResultData();
            if (DefaultSetting.Product == ERPProduct.LorveVia ||
              DefaultSetting.Product == ERPProduct.FZHH)
            {
                return LorveViaCancelLock(companyName);
            }
            else if (SellaTix.Utils.DefaultSetting.Product == ERPProduct.FKFX)
            {
                return FenXiaoCancelLock(companyName);

            }
            else
            {
                return CustomCancelLock(companyName);
            }
        }

        /// <summary>
        /// 绑定
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public ResultData CustomSave(CompanyBindModel param)
        {
            ResultData re = new ResultData();
            try
            {
                //获取ERP版本号
                DataTable dt = new DataTable();

                dt = GetCusomVersion();

                // For FKMS, Substring(9) drops the first nine characters of the version cell
                // before sending. A value of exactly nine characters becomes empty, and a shorter
                // one throws ArgumentOutOfRangeException, which the catch logs. Product is sent as
                // "LorveVia" on every path.
                if (dt != null && dt.Rows.Count > 0)
                {
                    //绑定
                    CompanyEntity entity = new CompanyEntity
                    {
                        CompanyName = param.CompanyName,
                        Password = CryptoUtils.MD5Encoding(param.PassWord),
                        Product = "LorveVia",
                        PVersion = DefaultSetting.Product == ERPProduct.FKMS ? Convert.ToString(dt.Rows[0][0]).Substring(9) : Convert.ToString(dt.Rows[0][0])
                    };

                    CompanyInfo info = new CompanyInfo();
                    info.AppKey = "000000000";
                    // The bind request goes out with info carrying only the fixed AppKey. If
                    // deserializing the reply yields null, the Code check below throws and the
                    // catch logs it.
                    CompanyBindResponse appInfo = StringHelper.DeserializeJson<CompanyBindResponse>(HttpHelper.DoPostBind(entity, "erp.company.bind", info));


                    // Success needs both Code 0 and an AppInfo, because the key and secret copied
                    // into the session come from AppInfo. Otherwise the server's Message is
                    // returned in CustomData.
                    if (appInfo.Code == 0 && appInfo.AppInfo != null)
                    {
                        CreateDbHelper(db =>
                        {
                            // The database update receives the password as entered, while the
                            // request above carried its MD5 hash.
                            DAL.UpdateCustomCompany(appInfo, Convert.ToString(param.CompanyName), Convert.ToString(param.PassWord));

                        //关闭抢单菜单暂时供应商版支持抢单，其他产品不支
                        CloseQqdMenu(appInfo?.AppInfo);

                            LoginUser user = SessionManager.GetLoginUser(false);
                            user.CompanyName = param.CompanyName;
                            user.AppKey = Convert.ToString(appInfo.AppInfo.AppKey);
                            user.AppSecret = appInfo.AppInfo.AppSecret;
                            SessionManager.SetLoginUser(user);

                            CompanyInfo companyInfo = new CompanyInfo
                            {
                                AppKey = user.AppKey,
                                AppSecret = user.AppSecret
                            };

                            LoginHelper.SetCompanyInfo(companyInfo);


                            re.IsSuccess = true;
                        });
                    }
                    else
                    {
                        re.IsSuccess = false;

                        re.CustomData = appInfo.Message;
                    }
                }
                else
                {
                    re.IsSuccess = false;

                    re.CustomData = "获取版本号失败";
                }
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("绑定失败：{0}", ex.Message);
            }
            return re;
        }

        /// <summary>
        /// 绑定
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public ResultData LorveViaSave(CompanyBindModel param)
        {
            ResultData re = new ResultData();
            try
            {
                CreateDbHelper(db =>
                {
                    //获取ERP版本号
                    DataTable dt = new DataTable();

                    // Unlike CustomSave, this path runs the version query, the HTTP bind and the
                    // update all inside one CreateDbHelper callback.
                    dt = DAL.GetVersion();

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        //绑定
                        CompanyEntity entity = new CompanyEntity
                        {
                            CompanyName = param.CompanyName,
                            Password = CryptoUtils.MD5Encoding(param.PassWord),
                            Product = "LorveVia",
                            PVersion = Convert.ToString(dt.Rows[0][0])
                        };

                        CompanyInfo info = new CompanyInfo();
                        info.AppKey = "000000000";
                        CompanyBindResponse appInfo = StringHelper.DeserializeJson<CompanyBindResponse>(HttpHelper.DoPostBind(entity, "erp.company.bind", info));


                        if (appInfo.Code == 0 && appInfo.AppInfo != null)
                        {
                            // This UpdateCompany overload gets the response and company name but
                            // no password.
                            DAL.UpdateCompany(appInfo, Convert.ToString(param.CompanyName));

                        //关闭抢单菜单暂时供应商版支持抢单，其他产品不支
                        CloseQqdMenu(appInfo?.AppInfo);
                            // The session user and LoginHelper both receive the new key and
                            // secret, so the two hold the same pair.
                            LoginUser user = SessionManager.GetLoginUser(false);
                            user.CompanyName = param.CompanyName;
                            user.AppKey = Convert.ToString(appInfo.AppInfo.AppKey);
                            user.AppSecret = appInfo.AppInfo.AppSecret;
                            SessionManager.SetLoginUser(user);

                            CompanyInfo companyInfo = new CompanyInfo
                            {
                                AppKey = user.AppKey,
                                AppSecret = user.AppSecret
                            };
                            LoginHelper.SetCompanyInfo(companyInfo);


                            re.IsSuccess = true;
                        }
                        else
                        {
                            re.IsSuccess = false;

                            re.CustomData = appInfo.Message;
                        }
                    }
                    else
                    {
                        re.IsSuccess = false;

                        re.CustomData = "获取版本号失败";
                    }
                });
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("绑定失败：{0}", ex.Message);
            }
            return re;
        }

        /// <summary>
        /// 绑定
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public ResultData FenXiaoSave(CompanyBindModel param)
        {
            ResultData re = new ResultData();
            try
            {
                // The FKFX path uses its own DbHelper and FenXiaoComPanyBindDAL, and its
                // UpdateCompany does receive the password as entered.
                using (var db = new DbHelper(SessionManager.ConnectionString))
                {
                     var _DAL = new FenXiaoComPanyBindDAL(db);
                    //获取ERP版本号
                    DataTable dt = new DataTable();

                    dt = _DAL.GetVersion();

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        //绑定
                        CompanyEntity entity = new CompanyEntity
                        {
                            CompanyName = param.CompanyName,
                            Password = CryptoUtils.MD5Encoding(param.PassWord),
                            Product = "LorveVia",
                            PVersion = Convert.ToString(dt.Rows[0][0])
                        };

                        CompanyInfo info = new CompanyInfo();
                        info.AppKey = "000000000";
                        CompanyBindResponse appInfo = StringHelper.DeserializeJson<CompanyBindResponse>(HttpHelper.DoPostBind(entity, "erp.company.bind", info));


                        if (appInfo.Code == 0 && appInfo.AppInfo != null)
                        {
                            _DAL.UpdateCompany(appInfo, Convert.ToString(param.CompanyName), Convert.ToString(param.PassWord));

                        //关闭抢单菜单暂时供应商版支持抢单，其他产品不支
                        CloseQqdMenu(appInfo?.AppInfo);
                            LoginUser user = SessionManager.GetLoginUser(false);
                            user.CompanyName = param.CompanyName;
                            user.AppKey = Convert.ToString(appInfo.AppInfo.AppKey);
                            user.AppSecret = appInfo.AppInfo.AppSecret;
                            SessionManager.SetLoginUser(user);

                            CompanyInfo companyInfo = new CompanyInfo
                            {
                                AppKey = user.AppKey,
                                AppSecret = user.AppSecret
                            };
                            LoginHelper.SetCompanyInfo(companyInfo);


                            re.IsSuccess = true;
                        }
                        else
                        {
                            re.IsSuccess = false;

                            re.CustomData = appInfo.Message;
                        }
                    }
                    else
                    {
                        re.IsSuccess = false;

                        re.CustomData = "获取版本号失败";
                    }
                }
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("绑定失败：{0}", ex.Message);
            }
            return re;
        }


        #region 前端DLL方法
        /// <summary>
        /// 关闭抢单抢单
        /// </summary>
        /// <param name="appInfo"></param>
        private void CloseQqdMenu(AppInfoModel appInfo)
        {
            //删除关闭属性(解绑成功默认关闭抢单)
            if (appInfo?.ProductType == 2)
            {
                // Only a product type of 2 removes the "CombineQqd" entry. A null model or any
                // other type leaves it, because the null-conditional compares null with 2 and
                // yields false. Clearing the SysConfig cache afterwards stops cached configuration
                // from keeping the deleted entry.
                CreateDbHelper(db =>
                {
                    DAL.Delete("CombineQqd");
                    //清空缓存
                    SysConfig.ClearConfigData();
                });
            }
        }
        #endregion

        public IHashObject GetCompanyInfo()
        {
            IHashObject data = new HashObject();
            CreateDbHelper(db =>
            {
                // Unlike Save and CancelLock, only LorveVia and FZHH read through the inherited
                // DAL here. Every other product, including those routed to the custom paths, reads
                // through FenXiaoComPanyBindDAL on a second DbHelper opened inside this callback.
                if (DefaultSetting.Product == ERPProduct.LorveVia ||
               DefaultSetting.Product == ERPProduct.FZHH)
                {
                    data = DAL.GetCompanyInfo();
                }
                else 
                {
                    using (var db1 = new DbHelper(SessionManager.ConnectionString))
                    {
                        var _DAL = new FenXiaoComPanyBindDAL(db1);
                        data = _DAL.GetCompanyInfo();
                    }
                } 
            });
            // data starts as an empty HashObject and is replaced by whatever the chosen DAL
            // returns.
            return data;
        }
    }
}
