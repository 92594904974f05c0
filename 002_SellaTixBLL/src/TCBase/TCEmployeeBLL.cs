/*
 * Returns the employee list through a query chosen by DefaultSetting.Product, for a paged grid and
 * as a DataTable. Both methods repeat the same five-way choice and must be changed together.
 * RetailFX uses GetFenXiaoEmployeeList with the session user ID, FZWH and Retail share the FZS
 * query, and Customer_MGR and Customer_MGR_WH share the CM query. ML_Retail uses the QF query, and
 * any other product falls through to GetEmployeeList.
 */
using Carpa.Web.Script;
using SellaTix.DAL.TCBase;
using SellaTix.Model;
using SellaTix.Model.TCBase;
using StructureMap;
using Carpa.Web;
using SellaTix.Interface.TCBase;
using System.Data;
using SellaTix.Model.Model;
using SellaTix.BLL.Report;
using SellaTix.Utils;

namespace SellaTix.BLL.TCBase
{
    [Pluggable("TCEmployee")]
    [AutoCreateDAL]
    public class TCEmployeeBLL : DbReportBLLParent<TCEmployeeDAL, TCEmployeeModel>
    {
        public override void QueryListData(TCEmployeeModel queryParams, ResultData result)
        {
        }

        public override IPagerDataSource PageDataSource(TCEmployeeModel queryParams)
        {
            return new GridDbPagerSource<TCEmployeeModel>(queryParams, QueryListData);
        }

        public override ResultData QueryListData(TCEmployeeModel queryParams, DbHelper db)
        {
            var re = new ResultData();
            // QueryListData uses the DbHelper it is given directly, while QueryData gets its own
            // from CreateDbHelper.
            if (DefaultSetting.Product == Model.Enumeration.ERPProduct.RetailFX)
            {
                // Only this branch is scoped to the session user; the others pass just the model
                // and db.
                re.Data = DAL.GetFenXiaoEmployeeList(queryParams, SessionManager.UserID, db);
            }
            else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.FZWH || DefaultSetting.Product == Model.Enumeration.ERPProduct.Retail)
            {
                re.Data = DAL.GetFZSEmployeeList(queryParams, db);
            }
            else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.Customer_MGR || DefaultSetting.Product == Model.Enumeration.ERPProduct.Customer_MGR_WH)
            {
                re.Data = DAL.GetCMEmployeeList(queryParams, db);
            }
            else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.ML_Retail)
            {
                re.Data = DAL.GetQFEmployeeList(queryParams, db);
            }
            else
            {
                // Any product not named above lands here, so a new product value gets
                // GetEmployeeList unless a branch is added in both methods.
                re.Data = DAL.GetEmployeeList(queryParams, db);
            }
            return re;
        }

        public DataTable QueryData(TCEmployeeModel queryParams)
        {
            var dt = new DataTable();
            CreateDbHelper(db =>
            {
                if (DefaultSetting.Product == Model.Enumeration.ERPProduct.RetailFX)
                {
                    dt = DAL.GetFenXiaoEmployeeList(queryParams, SessionManager.UserID, db);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.FZWH || DefaultSetting.Product == Model.Enumeration.ERPProduct.Retail)
                {
                    dt = DAL.GetFZSEmployeeList(queryParams, db);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.Customer_MGR || DefaultSetting.Product == Model.Enumeration.ERPProduct.Customer_MGR_WH)
                {
                    dt = DAL.GetCMEmployeeList(queryParams, db);
                }
                else if (DefaultSetting.Product == Model.Enumeration.ERPProduct.ML_Retail)
                {
                    dt = DAL.GetQFEmployeeList(queryParams, db);
                }
                else
                {
                    dt = DAL.GetEmployeeList(queryParams, db);
                }
            });
            return dt;
        }
    }
}
