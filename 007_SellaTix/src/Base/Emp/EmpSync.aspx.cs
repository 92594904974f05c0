/*
 * Grid page for syncing employee records. Initialize offers the EmpSyncQueryColumns enum as a
 * query-field dropdown, and GetBusinessType tells the GridPageParent base which business data to
 * page. DoSync and DoDelSync forward the selected ERP id list to a fresh EmpSyncBLL for save or
 * delete.
 */
using System.Collections.Generic;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.Interface;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.PageBase;
using SellaTix.Model.Base.Emp;
using SellaTix.BLL.Base.Emp;
using SellaTix.BLL.SysSet;
namespace SellaTix.Base.Emp
{
    public partial class EmpSync : GridPageParent<EmpSyncDbQueryModel>
    {
        public override void Initialize()    
        {
            base.Initialize();
            Context["QueryFieldList"] = EnumDescription.GetDropdownList(typeof(EmpSyncQueryColumns), false);
        }

        public override BusinessType GetBusinessType()
        {
            return BusinessType.EmpSync;
        }

        [WebMethod]
        public ResultData DoSync(List<string> erpIds)
        {
            return new EmpSyncBLL().Save(erpIds);
        }

        [WebMethod]
        public ResultData DoDelSync(List<string> erpIds)
        {
            return new EmpSyncBLL().Delete(erpIds);
        }
    }
}
