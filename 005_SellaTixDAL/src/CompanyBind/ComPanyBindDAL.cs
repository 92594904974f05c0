/*
 * Reads version strings from several configuration tables, and writes or clears the stored binding
 * settings: company name, app key, app secret, product type and feature flags. Each binding method
 * sends its statements to Db as one SQL batch. Values go in as named parameters, added to Db
 * before the execute call. The two UpdateCompany overloads act on sysdata, ERPConfig, this
 * database's row in master..graspcwzt, and Plu_SS_SysInfo. The two UpdateCustomCompany overloads
 * act on Plu_SS_SysInfo, and also on QQD_Config through GetErpUpdateSql when
 * DefaultSetting.Product is FZERP. GetCompanyInfo reads back the company name that the binding
 * methods store.
 */
using Carpa.Web.Script;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Response.CompanyBind;
using SellaTix.Utils;
using System;
using System.Data;
using System.Text;

namespace SellaTix.DAL.CompanyBind
{
    /// <summary>
    /// 公司绑定数据处理
    /// </summary>
    public class ComPanyBindDAL : DALParent
    {
        #region 构造函数

        /// <summary>
        /// Leaves Db to the base class; the version readers throw if it ends up null.
        /// </summary>
        public ComPanyBindDAL()
            : base()
        { }

        public ComPanyBindDAL(string connectionString)
            : base(connectionString)
        {
            // Builds a DbHelper on the same connection string, so Db is set once this constructor
            // returns, whatever the base constructor assigned.
            this.Db = new DbHelper(connectionString);
        }

        public ComPanyBindDAL(DbHelper dbHelper)
            : base(dbHelper)
        { }
        #endregion

        #region 方法

        /// <summary>
        /// 获取版本号
        /// </summary>
        /// <returns></returns>
        public DataTable GetVersion()
        {
            // This guard is repeated in all five version readers, so a missing DbHelper fails with
            // a clear exception instead of a null reference inside the query.
            if (this.Db == null)
            {
                throw new Exception("DbHelper不可用！");
            }
            // The version is the SubValue of the sysdata row keyed 'versionno', and the whole
            // result table is returned unchanged.
            string sql = @"SELECT SubValue  FROM dbo.sysdata WHERE  SubName = 'versionno'";
            return this.Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 获取财贸版本号
        /// </summary>
        /// <returns></returns>
        public DataTable GetCaiMaoVersion()
        {
            if (this.Db == null)
            {
                throw new Exception("DbHelper不可用！");
            }
            // Same shape as GetVersion, but reads table T_GBL_SysDataCW under key 'Versionno'.
            string sql = @"select SubValue from T_GBL_SysDataCW where SubName='Versionno'";
            return this.Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 获取钱方版本号
        /// </summary>
        /// <returns></returns>
        public DataTable GetQianFangVersion()
        {
            if (this.Db == null)
            {
                throw new Exception("DbHelper不可用！");
            }
            string sql = @"SELECT SubValue FROM dbo.sysdata WHERE SubName='COPYRIGHT'";
            return this.Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// Returns the cfg_value column of the QQD_Config row whose cfg_key is 'Version', so the
        /// result column name differs from the SubValue returned by the other readers.
        /// </summary>
        public DataTable GetFZVersion()
        {
            if (this.Db == null)
            {
                throw new Exception("DbHelper不可用！");
            }
            string sql = @"select cfg_value from dbo.QQD_Config where cfg_key='Version'";
            return this.Db.ExecuteSQL(sql);
        }

        public DataTable GetFZSVersion()
        {
            if (this.Db == null)
            {
                throw new Exception("DbHelper不可用！");
            }
            // Runs the same sysdata lookup as GetVersion, keyed 'versionno'.
            string sql = @"select SubValue from dbo.SysData where SubName= 'versionno'";
            return this.Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// 除消公司绑定
        /// </summary>
        public void UpdateCompany(string companyName)
        {
            // @Name is the name of the database the open connection points at, which selects this
            // database's row in master..graspcwzt.
            Db.AddParameter("@Name", Db.Connection.Database);

            // In one batch this blanks the app key and secret in sysdata, removes ERPConfig entry
            // 1, sets IsBindERP to 0 for this database, and deletes the plugin settings. The
            // CompanyName and IsMemberSync rows in Plu_SS_SysInfo stay, because they are not in
            // the IN list.
            string sql = @"UPDATE dbo.sysdata SET SubValue='' WHERE  SubName IN ('erp_appkey','erp_appsecret')
                           DELETE FROM ERPConfig WHERE ERP_Number = 1  
                           UPDATE master..graspcwzt SET IsBindERP = 0 WHERE dbname =@Name
                           DELETE FROM Plu_SS_SysInfo WHERE InfoName IN ('AppKey','AppSecret','ProductType','IsWMS','IsPrint','IsErpApi'); ";
            this.Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        /// 完成公司绑定
        /// </summary>
        /// <param name="response"></param>
        public void UpdateCompany(CompanyBindResponse response, string companyName)
        {
            // The current database name identifies this company's row in master..graspcwzt, where
            // IsBindERP is set to 1.
            string CompanyCode = Db.Connection.Database;
            // The sysdata writes are plain UPDATEs, so a SubName row that does not already exist
            // is not created.
            string sql = @"update dbo.sysdata set SubValue=@CompanyName WHERE  SubName='erp_CompanyName'  ";
            sql += @"  update dbo.sysdata set SubValue=@AppKey WHERE  SubName='erp_appkey' ";
            sql += @"  update dbo.sysdata set SubValue=@AppSecret WHERE  SubName='erp_appsecret' ";
            // The unbinding overload deletes ERPConfig entry 1; this one keeps entry 1, sets its
            // ERP_Value to 0, and deletes entry 0.
            sql += @"  DELETE FROM ERPConfig WHERE ERP_Number = 0  UPDATE dbo.ERPConfig SET ERP_Value = 0 WHERE ERP_Number = 1 UPDATE master..graspcwzt set IsBindERP = 1 where dbname =@Name";
            // Each Plu_SS_SysInfo setting is an upsert: the row is updated when the InfoName
            // exists and inserted otherwise. The insert has no column list, so it depends on the
            // table having exactly name, value and description columns in that order.
            sql += @" if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='CompanyName') begin update dbo.plu_ss_sysinfo set InfoValue = @CompanyName WHERE  InfoName = 'CompanyName' end else begin insert into dbo.plu_ss_sysinfo values('CompanyName', @CompanyName,'全渠道公司名称')end ";
            sql += @" if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='AppKey') begin update dbo.plu_ss_sysinfo set InfoValue = @AppKey WHERE  InfoName = 'AppKey' end else begin insert into dbo.plu_ss_sysinfo values('AppKey', @AppKey,'全渠道AppKey')end ";
            sql += @" if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='AppSecret') begin update dbo.plu_ss_sysinfo set InfoValue = @AppSecret WHERE  InfoName = 'AppSecret' end else begin insert into dbo.plu_ss_sysinfo values('AppSecret', @AppSecret,'全渠道AppSercret')end ";
            sql += @"   if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='ProductType') begin update dbo.plu_ss_sysinfo set InfoValue = @ProductType WHERE  InfoName = 'ProductType' end else begin insert into dbo.plu_ss_sysinfo values('ProductType', @ProductType,'产品类型')end  ";
            // The flags are placed into the SQL text as '1' or '0' from a bool, so only those two
            // values can be stored; for example, IsWMS true gives InfoValue '1'.
            sql += string.Format(@"   if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='IsWMS') begin update dbo.plu_ss_sysinfo set InfoValue = '{0}' WHERE  InfoName = 'IsWMS' end else begin insert into dbo.plu_ss_sysinfo values('IsWMS', '{0}','对接WMS')end  ", response.AppInfo.IsWMS ? 1 : 0);
            sql += string.Format(@"   if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='IsPrint') begin update dbo.plu_ss_sysinfo set InfoValue = '{0}' WHERE  InfoName = 'IsPrint' end else begin insert into dbo.plu_ss_sysinfo values('IsPrint', '{0}','线下打印物流')end  ", response.AppInfo.IsPrint ? 1 : 0);
            sql += string.Format(@"   if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='IsErpApi') begin update dbo.plu_ss_sysinfo set InfoValue = '{0}' WHERE  InfoName = 'IsErpApi' end else begin insert into dbo.plu_ss_sysinfo values('IsErpApi', '{0}','ERP开放中心')end  ", response.AppInfo.IsErpApi ? 1 : 0);
            sql += string.Format(@"   if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='IsMemberSync') begin update dbo.plu_ss_sysinfo set InfoValue = '{0}' WHERE  InfoName = 'IsMemberSync' end else begin insert into dbo.plu_ss_sysinfo values('IsMemberSync', '{0}','会员同步')end  ", response.AppInfo.IsMemberSync ? 1 : 0);
            // Parameters are added after the text is built but before execution; every @ name used
            // in the batch needs a matching AddParameter here.
            Db.AddParameter("@Name", CompanyCode);
            // A null company name, secret or product type is stored as an empty string, while
            // AppKey is passed as given.
            Db.AddParameter("@CompanyName", companyName ?? string.Empty);
            Db.AddParameter("@AppKey", response.AppInfo.AppKey);
            Db.AddParameter("@AppSecret", response.AppInfo.AppSecret ?? string.Empty);
            Db.AddParameter("@ProductType", Convert.ToString(response.AppInfo.ProductType) ?? string.Empty);
            this.Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        /// 除消公司绑定
        /// </summary>
        public void UpdateCustomCompany()
        {
            StringBuilder sql = new StringBuilder();
            // Only the FZERP product also blanks the QQD_Config key, secret and password entries;
            // for other products that table is left as it is.
            if (DefaultSetting.Product == ERPProduct.FZERP)
            {
                sql.Append(" UPDATE dbo.QQD_Config SET cfg_value='' WHERE cfg_key IN ('AppKey','appsecret','epwd') ");
            }
            // Always removes the plugin settings, including PassWord, which UpdateCompany's
            // unbinding overload leaves in place. CompanyName and IsMemberSync still remain.
            sql.Append(" DELETE FROM dbo.Plu_SS_SysInfo WHERE InfoName IN ('AppKey','AppSecret','PassWord','ProductType','IsWMS','IsPrint','IsErpApi') ");
            this.Db.ExecuteNonQuerySQL(sql.ToString());
        }

        /// <summary>
        /// 完成公司绑定
        /// </summary>
        /// <param name="response"></param>
        public void UpdateCustomCompany(CompanyBindResponse response, string companyName, string password)
        {
            // Starts empty, so the FZERP statements, when present, run first in the same batch.
            string sql = string.Empty;
            if (DefaultSetting.Product == ERPProduct.FZERP)
            {
                // GetErpUpdateSql registers its four @Erp parameters on Db while building the
                // text, so the execute call below must run on this same Db.
                sql += GetErpUpdateSql(response, companyName, password);
            }

            // Uses the same upsert pattern as UpdateCompany, plus a PassWord entry; sysdata,
            // ERPConfig and master..graspcwzt are not touched here.
            sql += @" if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='CompanyName') begin update dbo.plu_ss_sysinfo set InfoValue = @CompanyName WHERE  InfoName = 'CompanyName' end else begin insert into dbo.plu_ss_sysinfo values('CompanyName', @CompanyName,'全渠道公司名称')end ";
            sql += @" if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='AppKey') begin update dbo.plu_ss_sysinfo set InfoValue = @AppKey WHERE  InfoName = 'AppKey' end else begin insert into dbo.plu_ss_sysinfo values('AppKey', @AppKey,'全渠道AppKey')end ";
            sql += @" if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='AppSecret') begin update dbo.plu_ss_sysinfo set InfoValue = @AppSecret WHERE  InfoName = 'AppSecret' end else begin insert into dbo.plu_ss_sysinfo values('AppSecret', @AppSecret,'全渠道AppSercret')end ";
            sql += @"   if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='PassWord') begin update dbo.plu_ss_sysinfo set InfoValue = @PassWord WHERE  InfoName = 'PassWord' end else begin insert into dbo.plu_ss_sysinfo values('PassWord', @PassWord,'绑定密码')end  ";
            sql += @"   if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='ProductType') begin update dbo.plu_ss_sysinfo set InfoValue = @ProductType WHERE  InfoName = 'ProductType' end else begin insert into dbo.plu_ss_sysinfo values('ProductType', @ProductType,'产品类型')end  ";
            sql += string.Format(@"   if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='IsWMS') begin update dbo.plu_ss_sysinfo set InfoValue = '{0}' WHERE  InfoName = 'IsWMS' end else begin insert into dbo.plu_ss_sysinfo values('IsWMS', '{0}','对接WMS')end  ", response.AppInfo.IsWMS ? 1 : 0);
            sql += string.Format(@"   if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='IsPrint') begin update dbo.plu_ss_sysinfo set InfoValue = '{0}' WHERE  InfoName = 'IsPrint' end else begin insert into dbo.plu_ss_sysinfo values('IsPrint', '{0}','线下打印物流')end  ", response.AppInfo.IsPrint ? 1 : 0);
            sql += string.Format(@"   if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='IsErpApi') begin update dbo.plu_ss_sysinfo set InfoValue = '{0}' WHERE  InfoName = 'IsErpApi' end else begin insert into dbo.plu_ss_sysinfo values('IsErpApi', '{0}','ERP开放中心')end  ", response.AppInfo.IsErpApi ? 1 : 0);
            sql += string.Format(@"   if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='IsMemberSync') begin update dbo.plu_ss_sysinfo set InfoValue = '{0}' WHERE  InfoName = 'IsMemberSync' end else begin insert into dbo.plu_ss_sysinfo values('IsMemberSync', '{0}','会员同步')end  ", response.AppInfo.IsMemberSync ? 1 : 0);
            // A null company name, secret, password or product type is stored as an empty string.
            Db.AddParameter("@CompanyName", companyName ?? string.Empty);
            Db.AddParameter("@AppKey", response.AppInfo.AppKey);
            Db.AddParameter("@AppSecret", response.AppInfo.AppSecret ?? string.Empty);
            Db.AddParameter("@PassWord", password ?? string.Empty);
            Db.AddParameter("@ProductType", Convert.ToString(response.AppInfo.ProductType) ?? string.Empty);
            this.Db.ExecuteNonQuerySQL(sql);
        }

        public string GetErpUpdateSql(CompanyBindResponse response, string companyName, string password)
        {
            string sql = string.Empty;

            // The QQD_Config insert has no column list, so it relies on key and value being the
            // table's only columns, in that order.
            sql += @" if exists(select 1 from dbo.QQD_Config WHERE  cfg_key='companyname') begin update dbo.QQD_Config set cfg_value = @ErpCompanyName WHERE   cfg_key='companyname' end else begin insert into dbo.QQD_Config values('companyname', @ErpCompanyName)end ";
            sql += @" if exists(select 1 from dbo.QQD_Config WHERE cfg_key='AppKey') begin update dbo.QQD_Config set cfg_value = @ErpAppKey WHERE  cfg_key='AppKey' end else begin insert into dbo.QQD_Config values('AppKey', @ErpAppKey)end ";
            sql += @" if exists(select 1 from dbo.QQD_Config WHERE cfg_key='appsecret') begin update dbo.QQD_Config set cfg_value = @ErpAppSecret WHERE  cfg_key='appsecret' end else begin insert into dbo.QQD_Config values('appsecret', @ErpAppSecret)end ";
            sql += @"   if exists(select 1 from dbo.QQD_Config WHERE cfg_key='epwd') begin update dbo.QQD_Config set cfg_value = @ErpPassword WHERE  cfg_key='epwd' end else begin insert into dbo.QQD_Config values('epwd', @ErpPassword)end  ";
            Db.AddParameter("@ErpCompanyName", companyName ?? string.Empty);
            Db.AddParameter("@ErpAppKey", response.AppInfo.AppKey);
            Db.AddParameter("@ErpAppSecret", response.AppInfo.AppSecret ?? string.Empty);
            Db.AddParameter("@ErpPassword", password ?? string.Empty);

            return sql;
        }
        #endregion

        /// <summary>
        /// 获取公司名称
        /// </summary>
        /// <returns></returns>
        public IHashObject GetCompanyInfo()
        {
            // Returns the stored CompanyName as a single row; TOP 1 keeps just one row if
            // duplicates exist.
            return Db.SelectFirstRow(" SELECT top 1  InfoValue AS CompanyName FROM dbo.plu_ss_sysinfo WHERE InfoName='CompanyName' ");
        }

        /// <summary>
        /// Removes the Plu_SS_SysCfg entry whose CfgName equals key; this table is separate from
        /// the Plu_SS_SysInfo settings written by the binding methods.
        /// </summary>
        public void Delete(string key)
        {
            Db.AddParameter("@key", key);
            string sql = @"DELETE FROM Plu_SS_SysCfg WHERE CfgName=@key ;";
            Db.ExecuteNonQuerySQL(sql);
        }
    }
}
