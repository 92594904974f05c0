/*
 * Serves the MType list for a paged grid and as a DataTable. Both paths call GetMTypeList inside
 * CreateDbHelper, on an ITCMTypeDAL built by DataAccessFactory, and add nothing from the session
 * to the query model.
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
    [Pluggable("TCMType")]
    [AutoCreateDAL]
    public class TCMTypeBLL : DbReportBLLParent<TCMTypeDAL, TCMTypeModel>
    {
        public override void QueryListData(TCMTypeModel queryParams, ResultData result)
        {
        }

        public override IPagerDataSource PageDataSource(TCMTypeModel queryParams)
        {
            return new GridDbPagerSource<TCMTypeModel>(queryParams, QueryListData);
        }

        public override ResultData QueryListData(TCMTypeModel queryParams, DbHelper db)
        {
            var re = new ResultData();
            CreateDbHelper<ITCMTypeDAL>((dbHelper, dal) =>
                                            {
                                                // The dal passed in is the one the factory lambda
                                                // creates, not the class's DAL property, so the
                                                // query goes through ITCMTypeDAL.
                                                re.Data = dal.GetMTypeList(queryParams);
                                            },
                                        () => DataAccessFactory.CreateDAL<ITCMTypeDAL>());
            return re;
        }

        public DataTable QueryData(TCMTypeModel queryParams)
        {
            var dt = new DataTable();
            CreateDbHelper<ITCMTypeDAL>((db, dal) =>
                                            {
                                                // Returns the same rows as the paged query, without
                                                // the ResultData wrapper.
                                                dt = dal.GetMTypeList(queryParams);
                                            },
                                        () => DataAccessFactory.CreateDAL<ITCMTypeDAL>());
            return dt;
        }
    }
}
