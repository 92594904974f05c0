/*
 * Lists FZNetBranch rows for the current session user, for a paged grid and as a DataTable. Both
 * paths call DAL.GetFZNetBranchList with the query model, SessionManager.UserID and the DbHelper
 * that CreateDbHelper passes to the lambda.
 */
using Carpa.Web.Script;
using SellaTix.DAL.TCBase;
using SellaTix.Model;
using SellaTix.Model.TCBase;
using SellaTix.Utils;
using Carpa.Web;
using SellaTix.Interface.TCBase;
using System.Data;
using SellaTix.Model.Model;
using SellaTix.BLL.Report;
using StructureMap;

namespace SellaTix.BLL.TCBase
{
    [Pluggable("TCBranch")]
    [AutoCreateDAL]
    public class TCBranchBLL : DbReportBLLParent<TCBranchDAL, TCBranchModel>
    {
        public override void QueryListData(TCBranchModel queryParams, ResultData result)
        {
        }

        public override IPagerDataSource PageDataSource(TCBranchModel queryParams)
        {
            return new GridDbPagerSource<TCBranchModel>(queryParams, QueryListData);
        }       

        public override ResultData QueryListData(TCBranchModel queryParams, DbHelper db1)
        {
            var re = new ResultData();
            CreateDbHelper(db =>
                               {
                                   // Unlike the account and BType lookups, the user ID goes in as
                                   // a separate argument, so queryParams itself is not modified.
                                   re.Data = DAL.GetFZNetBranchList(queryParams, SessionManager.UserID, db);
                               });
            return re;
        }

        public DataTable QueryData(TCBranchModel queryParams)
        {
            var dt = new DataTable();
            CreateDbHelper(db =>
            {
                dt = DAL.GetFZNetBranchList(queryParams, SessionManager.UserID, db);
            });
            return dt;
        }
    }
}
