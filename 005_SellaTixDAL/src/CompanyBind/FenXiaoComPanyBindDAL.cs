/*
 * Reads and writes the company binding settings: a version string built from dbo.sysdata, and the
 * company name, app key, app secret, password and feature flags kept as key/value rows in
 * dbo.WdShopBaseInfo and dbo.plu_ss_sysinfo. Each method builds T-SQL text and runs it through the
 * Db helper from DALParent. The first UpdateCompany stores a bind response, the parameterless
 * overload clears credentials, and GetCompanyInfo reads the name and password back. Only
 * GetVersion checks that Db is set before use.
 */
using System;
using System.Data;
using Carpa.Web.Script;
using SellaTix.Model.Response.CompanyBind;

namespace SellaTix.DAL.CompanyBind
{
    public class FenXiaoComPanyBindDAL : DALParent
    {
        public FenXiaoComPanyBindDAL()
        {
        }

        /// <summary>
        /// Assigns Db itself after the base constructor has run, so this instance gets its own
        /// helper for the given connection string.
        /// </summary>
        public FenXiaoComPanyBindDAL(string connectionString)
            : base(connectionString)
        {
            Db = new DbHelper(connectionString);
        }

        public FenXiaoComPanyBindDAL(DbHelper dbHelper)
            : base(dbHelper)
        {
        }

        /// <summary>
        /// Returns a one-row, one-column table. The part of the 'Version' value before its first
        /// '-' is joined by '.' to the 'MVersion' value, so "5.2-1" and "3" give "5.2.3". If either
        /// row is missing, concatenation with NULL makes the result NULL.
        /// </summary>
        public DataTable GetVersion()
        {
            if (Db==null)
            {
                throw new Exception("DbHelper不可用！");
            }

            string sql = @"DECLARE @Version VARCHAR(100)=''
                            SET @Version = (SELECT SUBSTRING(SubValue, 1, CHARINDEX('-', SubValue) - 1)  FROM dbo.sysdata WHERE  SubName = 'Version')+'.' + (SELECT SubValue FROM dbo.sysdata WHERE  SubName = 'MVersion')
                            SELECT @Version";
            return Db.ExecuteSQL(sql);
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a '...' SQL literal, so O'Neil
        /// becomes O''Neil. Null stays null, and string.Format then inserts it as an empty string.
        /// </summary>
        private static string SqlEscape(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Builds one batch of "update if the key exists, else insert" statements and runs it in a
        /// single call. Four keys go to WdShopBaseInfo, and nine go to plu_ss_sysinfo, where a
        /// description is added when a row is inserted. The inserts give no column list, so they
        /// depend on the tables' column order.
        /// </summary>
        public void UpdateCompany(CompanyBindResponse response, string companyName,string password)
        {
            string sql = string.Format(@" if exists(select 1 from dbo.WdShopBaseInfo WHERE Field='CompanyName') begin update dbo.WdShopBaseInfo set value = '{0}' WHERE  Field = 'CompanyName' end else begin insert into dbo.WdShopBaseInfo values('CompanyName', '{0}')end ", SqlEscape(companyName));
            sql += string.Format(@" if exists(select 1 from dbo.WdShopBaseInfo WHERE Field='AppKey') begin update dbo.WdShopBaseInfo set value = '{0}' WHERE  Field = 'AppKey' end else begin insert into dbo.WdShopBaseInfo values('AppKey', '{0}')end ", SqlEscape(response.AppInfo.AppKey));
            sql += string.Format(@" if exists(select 1 from dbo.WdShopBaseInfo WHERE Field='AppSecret') begin update dbo.WdShopBaseInfo set value = '{0}' WHERE  Field = 'AppSecret' end else begin insert into dbo.WdShopBaseInfo values('AppSecret', '{0}')end ", SqlEscape(response.AppInfo.AppSecret));
            sql += string.Format(@"   if exists(select 1 from dbo.WdShopBaseInfo WHERE Field='PassWord') begin update dbo.WdShopBaseInfo set value = '{0}' WHERE  Field = 'PassWord' end else begin insert into dbo.WdShopBaseInfo values('PassWord', '{0}')end  ", SqlEscape(password));

            sql += string.Format(@" if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='CompanyName') begin update dbo.plu_ss_sysinfo set InfoValue = '{0}' WHERE  InfoName = 'CompanyName' end else begin insert into dbo.plu_ss_sysinfo values('CompanyName', '{0}','全渠道公司名称')end ", SqlEscape(companyName));
            sql += string.Format(@" if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='AppKey') begin update dbo.plu_ss_sysinfo set InfoValue = '{0}' WHERE  InfoName = 'AppKey' end else begin insert into dbo.plu_ss_sysinfo values('AppKey', '{0}','全渠道AppKey')end ", SqlEscape(response.AppInfo.AppKey));
            sql += string.Format(@" if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='AppSecret') begin update dbo.plu_ss_sysinfo set InfoValue = '{0}' WHERE  InfoName = 'AppSecret' end else begin insert into dbo.plu_ss_sysinfo values('AppSecret', '{0}','全渠道AppSercret')end ", SqlEscape(response.AppInfo.AppSecret));
            sql += string.Format(@"   if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='PassWord') begin update dbo.plu_ss_sysinfo set InfoValue = '{0}' WHERE  InfoName = 'PassWord' end else begin insert into dbo.plu_ss_sysinfo values('PassWord', '{0}','绑定密码')end  ", SqlEscape(password));
            sql += string.Format(@"   if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='ProductType') begin update dbo.plu_ss_sysinfo set InfoValue = '{0}' WHERE  InfoName = 'ProductType' end else begin insert into dbo.plu_ss_sysinfo values('ProductType', '{0}','产品类型')end  ", SqlEscape(response.AppInfo.ProductType));
            // The boolean flags are written as the text '1' or '0', and they are not escaped
            // because they can only be digits.
            sql += string.Format(@"   if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='IsWMS') begin update dbo.plu_ss_sysinfo set InfoValue = '{0}' WHERE  InfoName = 'IsWMS' end else begin insert into dbo.plu_ss_sysinfo values('IsWMS', '{0}','对接WMS')end  ", response.AppInfo.IsWMS?1:0);
            sql += string.Format(@"   if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='IsPrint') begin update dbo.plu_ss_sysinfo set InfoValue = '{0}' WHERE  InfoName = 'IsPrint' end else begin insert into dbo.plu_ss_sysinfo values('IsPrint', '{0}','线下打印物流')end  ", response.AppInfo.IsPrint?1:0);
            sql += string.Format(@"   if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='IsErpApi') begin update dbo.plu_ss_sysinfo set InfoValue = '{0}' WHERE  InfoName = 'IsErpApi' end else begin insert into dbo.plu_ss_sysinfo values('IsErpApi', '{0}','ERP开放中心')end  ", response.AppInfo.IsErpApi ? 1 : 0);
            sql += string.Format(@"   if exists(select 1 from dbo.plu_ss_sysinfo WHERE InfoName='IsMemberSync') begin update dbo.plu_ss_sysinfo set InfoValue = '{0}' WHERE  InfoName = 'IsMemberSync' end else begin insert into dbo.plu_ss_sysinfo values('IsMemberSync', '{0}','会员同步')end  ", response.AppInfo.IsMemberSync?1:0);

            Db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        /// Blanks the credential values in WdShopBaseInfo but keeps their rows, and deletes seven
        /// keys from plu_ss_sysinfo. CompanyName in both tables and IsMemberSync are left in place.
        /// </summary>
        public void UpdateCompany()
        {
            string sql = @"UPDATE dbo.WdShopBaseInfo SET value='' WHERE Field IN ('AppKey','AppSecret','PassWord')
                           DELETE FROM Plu_SS_SysInfo WHERE InfoName IN ('AppKey','AppSecret','PassWord','ProductType','IsWMS','IsPrint','IsErpApi') ";
            Db.ExecuteNonQuerySQL(sql);

        }

        /// <summary>
        /// Fills the hash only when both keys are found. If either row is missing, an empty
        /// HashObject is returned rather than null.
        /// </summary>
        public IHashObject GetCompanyInfo()
        {
            HashObject hash=new HashObject();

            // ORDER BY InfoName puts 'CompanyName' before 'PassWord', which lets the code below
            // read the values by row position instead of by key.
            DataTable dt= Db.ExecuteSQL(
                @" SELECT InfoValue FROM dbo.plu_ss_sysinfo WHERE InfoName IN ('CompanyName','PassWord') ORDER BY InfoName ");
            if (dt!=null && dt.Rows.Count==2)
            {
                hash["CompanyName"] = dt.Rows[0][0];
                hash["PassWord"] = dt.Rows[1][0];
            }

            return hash;
        }
    }
}
