/*
 * Reads settings and the current account-set name from the connected database, choosing the SQL by
 * DefaultSetting.Product. GetConfigValue sends the call to one of two lookups of plu_ss_sysinfo by
 * InfoName. GetCurrentZTName picks a product-specific query and returns its scalar. Both return an
 * empty string for products they don't handle, without querying.
 */
using System.Linq;
using System.Text;
using Carpa.Web.Script;
using SellaTix.Model.Enumeration;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using StructureMap;
using System.Data.SqlClient;

namespace SellaTix.DAL.SysSet
{
    /// <summary>
    /// 系统升级账套及数据服务类
    /// </summary>
    public class SysDataDAL : DALParent
    {
       public SysDataDAL()
       {
       }

       public SysDataDAL(string connectionString) : base(connectionString)
       {
           // Db is assigned again from the same connection string after the base constructor runs.
           Db = new DbHelper(connectionString);
       }

       public SysDataDAL(DbHelper dbHelper) : base(dbHelper)
       {
       }

       /// <summary>
       /// 获取系统配置值
       /// </summary>
       /// <param name="subName"></param>
       /// <returns></returns>
       public string GetConfigValueHH(string subName)
       {
            StringBuilder sbsql = new StringBuilder();
            
            sbsql.Append("SELECT InfoValue  FROM dbo.plu_ss_sysinfo WHERE  InfoName = @SubName;");

            // Binds @SubName on the shared Db just before the scalar query. A null scalar comes
            // back as null, not as an empty string.
            Db.AddParameter("@SubName", subName);

            object ret = Db.ExecuteScalerSQL(sbsql.ToString());

            return ret?.ToString();
       }

       /// <summary>
       /// 获取系统配置值
       /// </summary>
       /// <param name="subName"></param>
       /// <returns></returns>
       public string GetConfigValueFX(string subName)
       {
           StringBuilder sbsql = new StringBuilder();

           sbsql.Append("SELECT InfoValue  FROM dbo.plu_ss_sysinfo WHERE  InfoName = @SubName;");

           Db.AddParameter("@SubName", subName);

            object ret = Db.ExecuteScalerSQL(sbsql.ToString());

           return ret?.ToString();
       }

       /// <summary>
       /// 获取系统配置值
       /// </summary>
       /// <param name="subName"></param>
       /// <returns></returns>
       public string GetConfigValue(string subName)
       {
           // ABOnline and ABUU9Online use GetConfigValueHH, V3S uses GetConfigValueFX, and any
           // other product gets an empty string.
           if (DefaultSetting.Product == ERPProduct.ABOnline
               || DefaultSetting.Product == ERPProduct.ABUU9Online)
           {
               return GetConfigValueHH(subName);
           }
           else if(DefaultSetting.Product == ERPProduct.V3S){
               return GetConfigValueFX(subName);
           }
           else
           {
               return string.Empty;
           }
       }

       /// <summary>
       /// 获取当前账套
       /// </summary>
       /// <returns></returns>
       public string GetCurrentZTName()
       {
           string sql = null;

           // Each branch sets one query; a product not listed returns an empty string before any
           // query runs.
           if (DefaultSetting.Product == ERPProduct.ABOnline
               || DefaultSetting.Product == ERPProduct.ABUU9Online)
           {
               sql = @"SELECT fullname FROM master..GraspcwZt WHERE dbname = db_name()";
           }
           else if (DefaultSetting.Product == ERPProduct.XT3)
           {
               // Looks for GraspcwZt in master and, when the GRASPFZCS database exists, in that
               // database too. When both tables exist, their names for db_name() are combined with
               // UNION; otherwise the one that exists is used. With neither, no result set comes
               // back.
               sql = @"IF EXISTS ( SELECT 1 FROM [master].dbo.sysdatabases  WHERE name = 'GRASPFZCS' ) BEGIN
	                        IF EXISTS ( SELECT 1 FROM GRASPFZCS.dbo.sysobjects WHERE name = 'GraspcwZt' ) BEGIN
		                        IF  EXISTS ( SELECT 1 FROM [master].dbo.sysobjects  WHERE name = 'GraspcwZt' ) BEGIN 
			                        SELECT fullname FROM [master].dbo.GraspcwZt WHERE dbname = db_name()
			                        UNION
			                        SELECT fullname FROM GRASPFZCS.dbo.GraspcwZt WHERE dbname = db_name()
		                        END
		                        ELSE BEGIN
			                        SELECT fullname FROM GRASPFZCS.dbo.GraspcwZt WHERE dbname = db_name()
		                        END
	                        END
	                        ELSE BEGIN
		                        IF  EXISTS ( SELECT 1 FROM [master].dbo.sysobjects  WHERE name = 'GraspcwZt' ) BEGIN 
			                        SELECT fullname FROM [master].dbo.GraspcwZt WHERE dbname = db_name()
		                        END
	                        END
                        END 
                        ELSE BEGIN  
	                        IF EXISTS ( SELECT 1 FROM [master].dbo.sysobjects WHERE name = 'GraspcwZt' ) BEGIN
		                        SELECT fullname FROM [master].dbo.GraspcwZt WHERE dbname = db_name()
	                        END
                        END";
           }
           else if (DefaultSetting.Product == ERPProduct.V3S)
           {
               // Uses the first of A8ZTInfo, V3ZTInfo and V1ZTInfo that exists and takes one
               // ZTName; if none exists, no result set comes back.
               sql = @"
IF EXISTS (SELECT 1 from sys.objects WHERE name='A8ZTInfo')
BEGIN
 SELECT TOP 1 ZTName FROM [dbo].[A8ZTInfo]
END
ELSE IF EXISTS (SELECT 1 from sys.objects WHERE name='V3ZTInfo')
BEGIN
 SELECT TOP 1 ZTName FROM [dbo].[V3ZTInfo]
END
ELSE IF EXISTS (SELECT 1 from sys.objects WHERE name='V1ZTInfo')
BEGIN
 SELECT TOP 1 ZTName FROM [dbo].[V1ZTInfo]
END";
           }
           else if (DefaultSetting.Product == ERPProduct.BamsonOnline)
           {
               // Reads the non-deleted entries; only the first value of the result is returned.
               sql = @"SELECT z.ZTName FROM dbo.FZBSXIWAZTInfo AS z WHERE z.Deleted =0";
           }
           else if (DefaultSetting.Product == ERPProduct.IndustryTradeSystem)
           {
               // IndustryTradeSystem and AIUU9 share this query, which matches the account by the
               // current database name.
               sql = "SELECT AccountName AS ZTName FROM IndustryTradeSystem.dbo.Account WHERE DbName = db_name()";
           }
           else if (DefaultSetting.Product == ERPProduct.AIUU9)
           {
               sql = "SELECT AccountName AS ZTName FROM IndustryTradeSystem.dbo.Account WHERE DbName = db_name()";
           }
           else if (DefaultSetting.Product == ERPProduct.JKUU9)
           {
               sql = "SELECT ztname FROM master.dbo.ztdb WHERE dbname=DB_NAME()";
           }
           else
           {
               return string.Empty;
           }
           
           object ret = Db.ExecuteScalerSQL(sql);

           // A null scalar becomes an empty string, so this method returns a string on every path
           // and never null.
           return ret?.ToString() ?? string.Empty;
       }
    }
}
