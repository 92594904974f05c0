/*
 * Grid page for warehouse sync. Initialize loads grid data for an empty WhsSyncModel, the
 * WhsQueryColumns dropdown and a serial-sync flag, then calls the base last. Each web method
 * forwards the client's string list to one shared WhsSyncBLL and returns its ResultData unchanged.
 */
using System.Collections.Generic;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using SellaTix.BLL;
using SellaTix.BLL.Base.Whs;
using SellaTix.Interface;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.PageBase;
using SellaTix.Model.Base.Whs;
using SellaTix.BLL.SysSet;
using SellaTix.Model.SysSet;
using SellaTix.Utils;

namespace SellaTix.Base.Whs
{
	public partial class WhsSync:GridPageParent<WhsSyncModel>
	{
        /// <summary>
        /// Created once per page object and shared by all nine web methods.
        /// </summary>
        private WhsSyncBLL whsBll = new WhsSyncBLL();

		public override void Initialize()
		{
            Context["GridDataSource"] = BusinessManager.CreateInstall<WhsSyncModel>(BusinessType.WhsSync).PageDataSource(new WhsSyncModel());
            Context["FindTypeItems"] = EnumDescription.GetDropdownList(typeof(WhsQueryColumns), false);
            // Serial sync is hidden only for ERPProduct.ValviLixS and ERPProduct.ValviLixNet.
            Context["IsShowSyncSerial"] = DefaultSetting.Product != ERPProduct.ValviLixS && DefaultSetting.Product != ERPProduct.ValviLixNet;

            base.Initialize();
        }

        [WebMethod]
        public ResultData WhsAddOrUpdateSync(List<string> objList)
        {
            // Add-or-update and delete both pass the literal "hand" as the second argument.
            return whsBll.WhsAddOrUpdateSync(objList, "hand");
        }

        [WebMethod]
        public ResultData WhsDeleteSync(List<string> objList)
        {
            return whsBll.WhsDeleteSync(objList, "hand");
        }

        [WebMethod]
        public ResultData GetStockByWhsCode(List<string> objList)
        {
            return whsBll.GetStockByWhsCode(objList);
        }

        [WebMethod]
        public ResultData HandSyncStockBySerial(List<string> objList)
        {
            // HandSyncStockBySerial and HandSyncStockByStockID both call
            // whsBll.HandSyncStockByStockID, so the two web methods give the same result.
            return whsBll.HandSyncStockByStockID(objList);
        }

        [WebMethod]
        public ResultData HandStockSync(List<string> objList)
        {
            return whsBll.HandStockSync(objList);
        }

        [WebMethod]
        public ResultData GetSerialNumByWhsCode(List<string> objList)
        {
            return whsBll.GetSerialNumByWhsCode(objList);
        }

        [WebMethod]
        public ResultData HandSyncSerialNumBySerial(List<string> objList)
        {
            return whsBll.HandSyncSerialNumBySerial(objList);
        }

        [WebMethod]
        public ResultData HandSyncSerialNum(List<string> objList)
        {
            return whsBll.HandSyncSerialNum(objList);
        }
        [WebMethod]
        public ResultData HandSyncStockByStockID(List<string> objList)
        {
            return whsBll.HandSyncStockByStockID(objList);
        }

        public override BusinessType GetBusinessType()
        {
            return BusinessType.WhsSync;
        }
    }
}
