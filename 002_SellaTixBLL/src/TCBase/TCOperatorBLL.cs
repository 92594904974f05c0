/*
 * Supplies operator lists both to the grid pager and as a plain DataTable. The pager receives the
 * DbHelper overload of QueryListData, which ignores its db argument and calls the void overload to
 * open its own helper. Both paths pick a source by product edition: Chien and Chienz read through
 * TCOperatorDAL, and other editions take the Data of OperatorSyncBLL's list on the current helper.
 */
using Carpa.Web.Script;
using SellaTix.BLL.Base.Operator;
using SellaTix.BLL.Report;
using SellaTix.DAL.TCBase;
using SellaTix.Model.Base.Operator;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Utils;
using System.Data;
namespace SellaTix.BLL.TCBase
{
	[AutoCreateDAL]
	public class TCOperatorBLL : DbReportBLLParent<TCOperatorDAL, OperatorDbQueryModel>
	{
		public override IPagerDataSource PageDataSource(OperatorDbQueryModel queryParams)
		{
			return new GridDbPagerSource<OperatorDbQueryModel>(queryParams, QueryListData);
		}

		public override ResultData QueryListData(OperatorDbQueryModel queryParams, DbHelper db)
		{
			ResultData re = new ResultData();
			// The incoming db is not used; the void overload opens a fresh helper.
			QueryListData(queryParams, re);
			return re;
		}

		public override void QueryListData(OperatorDbQueryModel queryParams, ResultData result)
		{
			CreateDbHelper(db =>
			{
                if (DefaultSetting.Product == ERPProduct.Chien || DefaultSetting.Product == ERPProduct.Chienz) {
                    result.Data = DAL.QueryListData(queryParams);
                }
                else {
                    result.Data = new OperatorSyncBLL().QueryListData(queryParams, db).Data;
                }
			});
		}

		public DataTable QueryData(OperatorDbQueryModel queryParams)
		{
			DataTable dt = new DataTable();
			CreateDbHelper(db =>
			{
                if (DefaultSetting.Product == ERPProduct.Chien || DefaultSetting.Product == ERPProduct.Chienz) {
                    dt = DAL.QueryListData(queryParams);
                } else {
                    // If the sync result's Data is not a DataTable, the `as` cast makes this
                    // method return null rather than the empty table created above.
                    dt = new OperatorSyncBLL().QueryListData(queryParams, db).Data as DataTable;
                }
			});
			return dt;
		}
	}
}
