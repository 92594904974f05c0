/*
 * Reads named settings from the Plu_SS_SysInfo table with one query per name; CompanyInfo
 * assembles three of them.
 */
using SellaTix.Model;
using SellaTix.Model.Enumeration;
using SellaTix.Utils;

namespace SellaTix.DAL.SysInfo
{
    public class SysInfoDAL : DALParent
    {
        public SysInfoDAL() { }
        public SysInfoDAL(string connectionString) : base(connectionString)
        {
            // The helper built here replaces any Db set by the base constructor, so this instance
            // queries the given connection.
            this.Db = new Carpa.Web.Script.DbHelper(connectionString);
        }

        public SysInfoDAL(Carpa.Web.Script.DbHelper dbHelper) : base(dbHelper)
        {
            
        }

        public string GetInfo(string v)
        {
            Db.AddParameter("@InfoName", v);
           var infoValue =  Db.ExecuteScalerSQL("SELECT s.InfoValue FROM dbo.Plu_SS_SysInfo AS s WHERE s.InfoName = @InfoName");
            // A null scalar result is returned as null instead of being converted to a string.
            return infoValue == null ? null : infoValue.ToString();

        }

        public CompanyInfo CompanyInfo()
        {

            return new CompanyInfo() {
             AppSecret =GetInfo("AppSecret"),
             AppKey = GetInfo("AppKey"),
             CompanyName = GetInfo("CompanyName")
            };
           
        }

    }
}
