/*
 * Supplies the BType list, scoped to the session user, to a paged grid and as a DataTable. Both
 * paths set UserID from SessionManager and call GetBTypeList inside CreateDbHelper, on an
 * ITCBTypeDAL that DataAccessFactory creates.
 */
using Carpa.Web.Script;
using SellaTix.DAL;
using SellaTix.DAL.TCBase;
using SellaTix.Model;
using SellaTix.Model.TCBase;
using StructureMap;
using Carpa.Web;
using SellaTix.Interface.TCBase;
using System.Data;
using SellaTix.Model.Model;
using SellaTix.BLL.Report;

namespace SellaTix.BLL.TCBase
{
    [Pluggable("TCBType")]
    [AutoCreateDAL]
    public class TCBTypeBLL : DbReportBLLParent<TCBTypeDAL, TCBTypeModel>
    {
        public override void QueryListData(TCBTypeModel queryParams, ResultData result)
        {
        }

        public override IPagerDataSource PageDataSource(TCBTypeModel queryParams)
        {
            return new GridDbPagerSource<TCBTypeModel>(queryParams, QueryListData);
        }

        public override ResultData QueryListData(TCBTypeModel queryParams, DbHelper db)
        {
            var re = new ResultData();
            // Here UserID is set before CreateDbHelper runs, while QueryData sets it inside the
            // lambda. Either way the caller's model is changed and any UserID it carried is
            // replaced.
            queryParams.UserID = SessionManager.UserID;
            CreateDbHelper<ITCBTypeDAL>((dbHelper, dal) =>
                                            {
                                                // The dal argument comes from the factory lambda
                                                // below, not from the DAL property.
                                                re.Data = dal.GetBTypeList(queryParams);
                                            },
                                        () => DataAccessFactory.CreateDAL<ITCBTypeDAL>());
            return re;
        }

        public DataTable QueryData(TCBTypeModel queryParams)
        {
            var dt = new DataTable();
            CreateDbHelper<ITCBTypeDAL>((db, dal) =>
                                            {
                                                queryParams.UserID = SessionManager.UserID;
                                                dt = dal.GetBTypeList(queryParams);
                                            },
                                        () => DataAccessFactory.CreateDAL<ITCBTypeDAL>());
            return dt;
        }
    }
}
