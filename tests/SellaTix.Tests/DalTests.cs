/*
 * Checks the data-access layer with no database. DataAccessFactory.CreateDAL must give each
 * interface or base class its LorveVia class. The private sort-field and id-list guards must pass
 * matching input and swap anything else for a fixed fallback. DALParent's entity statements must
 * reject bad field names before they reach a DbHelper. Guard reaches those guards by reflection,
 * and Dal is a DALParent with no DbHelper, so a call that passes every check ends in
 * NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SellaTix.DAL;
using SellaTix.DAL.Base.BType;
using SellaTix.DAL.Base.Goods;
using SellaTix.DAL.ExpressPrint;
using SellaTix.DAL.Order;
using SellaTix.DAL.Stocks;
using SellaTix.DAL.Stocks.LorveVia;
using SellaTix.DAL.SysSet;
using SellaTix.DAL.TCBase;
using SellaTix.DAL.Wms.OrderInStock;
using SellaTix.DAL.Wms.OrderOutStock;
using SellaTix.Interface.Base.Goods;
using SellaTix.Interface.SysSet;
using SellaTix.Interface.TCBase;
using SellaTix.Model.SysSet;
using SellaTix.Utils;
using Xunit;

namespace SellaTix.Tests
{
    public class DalTests
    {
        /// <summary>A DAL without a DbHelper, as DALParent's parameterless constructor leaves it.</summary>
        private class Dal : DALParent
        {
        }

        /// <summary>Calls one of a DAL's private static guards on caller input.</summary>
        private static object Guard(Type dal, string name, object arg)
        {
            try
            {
                // new[] { arg } is an object[] even when arg is null, so a null test input reaches
                // the guard as its one argument instead of leaving Invoke with no argument array.
                return dal.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { arg });
            }
            catch (TargetInvocationException ex)
            {
                // Invoke wraps whatever the guard throws. Returning the inner exception's type
                // lets one assertion compare either a result or an exception type, as the
                // FormatException case does.
                return ex.InnerException.GetType();
            }
        }

        [Fact]
        public void CreateDalGivesTheProductsImplementation()
        {
            // Reading WebRoot runs PageHost's static constructor, which loads Global's Carpa
            // configuration and bootstraps StructureMap before any lookup here.
            var _ = PageHost.WebRoot;
            Assert.IsType<LorveviaGoodsSyncDAL>(DataAccessFactory.CreateDAL<IGoodsSyncDAL>());
            Assert.IsType<LorveviaTCGoodsDAL>(DataAccessFactory.CreateDAL<ITCGoodsDAL>());
            Assert.IsType<LorveviaTCPriceTypeDAL>(DataAccessFactory.CreateDAL<ITCPriceTypeDAL>());
            Assert.IsType<LorveviaTCBTypeDAL>(DataAccessFactory.CreateDAL<ITCBTypeDAL>());
            Assert.IsType<SysSetDAL>(DataAccessFactory.CreateDAL<ISysSetDAL>());
            Assert.IsType<StockSyncLorveViaDAL>(DataAccessFactory.CreateDAL<StockSyncDAL>());
            Assert.IsType<BTypeSyncDAL>(DataAccessFactory.CreateDAL<BtypeDAL>());
            // No LorveVia class for ITCMTypeDAL: the failed lookup is logged and gives null.
            Assert.Null(DataAccessFactory.CreateDAL<ITCMTypeDAL>());
        }

        [Fact]
        public void OrderFieldsOutsideThePatternFallBack()
        {
            // Each DAL keeps its own pattern: OrderInStockDAL lets the bracketed [vchcode] through
            // while OrderOutStockDAL turns [Number] into the fallback. A semicolon, quote or
            // parenthesis anywhere sends the whole value to ECreateTime, or to BillID in
            // OrderReconciliationDAL, and null or empty input falls back the same way.
            Assert.Equal("A.Number, [vchcode] ASC", Guard(typeof(OrderInStockDAL), "SafeOrderField", "A.Number, [vchcode] ASC"));
            Assert.Equal("ECreateTime", Guard(typeof(OrderInStockDAL), "SafeOrderField", "Number;DROP TABLE x"));
            Assert.Equal("Number desc, ECreateTime", Guard(typeof(OrderOutStockDAL), "SafeOrderField", "Number desc, ECreateTime"));
            Assert.Equal("ECreateTime", Guard(typeof(OrderOutStockDAL), "SafeOrderField", "[Number]"));
            Assert.Equal("BillDate desc,a.Number", Guard(typeof(ExpressPrintManageDAL), "CheckOrderField", "BillDate desc,a.Number"));
            Assert.Equal("ECreateTime", Guard(typeof(ExpressPrintManageDAL), "CheckOrderField", null));
            Assert.Equal("ECreateTime", Guard(typeof(ExpressPrintManageDAL), "CheckOrderField", "Number'--"));
            // IsSafeOrderField only answers yes or no and leaves the fallback to its caller.
            Assert.Equal(true, Guard(typeof(EShopOrderManageDAL), "IsSafeOrderField", "BillDate DESC, bill.[BillID]"));
            Assert.Equal(false, Guard(typeof(EShopOrderManageDAL), "IsSafeOrderField", "BillID;--"));
            Assert.Equal("BillDate DESC, BillID", Guard(typeof(OrderReconciliationDAL), "GetSafeOrderField", "BillDate DESC, BillID"));
            Assert.Equal("BillID", Guard(typeof(OrderReconciliationDAL), "GetSafeOrderField", "BillID)--"));
            Assert.Equal("BillID", Guard(typeof(OrderReconciliationDAL), "GetSafeOrderField", ""));
        }

        [Fact]
        public void IdListsOutsideThePatternMatchNothing()
        {
            Assert.Equal("'01','02'", Guard(typeof(OrderInStockDAL), "SafeIdList", "'01','02'"));
            // A rejected list becomes NULL here but '' in OrderOutStockDAL, so the two DALs hand
            // their callers different replacements.
            Assert.Equal("NULL", Guard(typeof(OrderInStockDAL), "SafeIdList", "'01'--"));
            Assert.Equal("NULL", Guard(typeof(OrderInStockDAL), "SafeIdList", "1) OR (1=1"));
            Assert.Equal("'01','02'", Guard(typeof(OrderOutStockDAL), "SafeIdList", "'01','02'"));
            Assert.Equal("''", Guard(typeof(OrderOutStockDAL), "SafeIdList", "1);DROP TABLE x"));
            // ToBillNoList trims spaces and quotes from each entry and drops empty ones, so "
            // '12', 34 ,," gives 12,34. An entry that is not a number throws FormatException.
            Assert.Equal("12,34", Guard(typeof(ExpressPrintManageDAL), "ToBillNoList", " '12', 34 ,,"));
            Assert.Equal(typeof(FormatException), Guard(typeof(ExpressPrintManageDAL), "ToBillNoList", "1 OR 1=1"));
            var dal = new Dal();
            // CheckIDStr returns quietly for null and for numbers joined by single commas. An
            // empty entry or any other character throws CallaRaException with the same message.
            dal.CheckIDStr(null);
            dal.CheckIDStr("1,22,333");
            Assert.Equal("信息不合法！", Assert.Throws<CallaRaException>(() => dal.CheckIDStr("1,,2")).Message);
            Assert.Equal("信息不合法！", Assert.Throws<CallaRaException>(() => dal.CheckIDStr("1;DELETE x")).Message);
        }

        [Fact]
        public void EntityStatementsCheckTheirFieldsBeforeTheDatabase()
        {
            var dal = new Dal();
            var role = new RoleModel { RoleID = 7 };
            // Update, UpdateAppoint and Delete each name the WHERE field that the entity lacks
            // before any statement is built.
            Assert.Equal("WHERE条件字段【Nope】不在实体中！", Assert.Throws<Exception>(() => dal.Update("t", role, new string[0], "Nope")).Message);
            Assert.Equal("WHERE条件字段【Nope】不在实体中！", Assert.Throws<Exception>(() => dal.UpdateAppoint("t", role, new[] { "RoleName" }, "Nope")).Message);
            Assert.Equal("WHERE条件字段【Nope】不在实体中！", Assert.Throws<Exception>(() => dal.Delete("t", role, "Nope")).Message);
            Assert.Equal("插入的字段不能为空", Assert.Throws<Exception>(() => dal.InsertAppoint("t", role, null)).Message);
            Assert.Equal("需要拆分的属性不存在！", Assert.Throws<Exception>(() => dal.Insert("t", role, new string[0], "Nope")).Message);
            // An empty list returns without reaching the missing DbHelper.
            dal.InsertList("t", new List<RoleOperatorModel>());
            // A plain Insert passes every field check and only then fails on the missing DbHelper.
            Assert.Equal("未实现DbHelper", Assert.Throws<NotImplementedException>(() => dal.Insert("t", role)).Message);
        }

        [Fact]
        public void CopyFromMainCopiesNamedFieldsToEveryDetail()
        {
            var dal = new Dal();
            var role = new RoleModel { RoleID = 7, Operators = new List<RoleOperatorModel> { new RoleOperatorModel(), new RoleOperatorModel { RoleID = 1 } } };
            // Every detail gets the main RoleID, so the detail that held 1 now holds 7.
            dal.CopyFromMain(role, role.Operators, "RoleID");
            Assert.Equal(new[] { 7, 7 }, role.Operators.ConvertAll(o => o.RoleID));
            role.RoleID = 9;
            Assert.Equal("明细实体中不包含【RoleName】属性", Assert.Throws<Exception>(() => dal.CopyFromMain(role, role.Operators, "RoleID", "RoleName")).Message);
            // The values stay 7, not 9, because every named field is checked against the detail
            // type before any is copied, so RoleID is not copied either.
            Assert.Equal(new[] { 7, 7 }, role.Operators.ConvertAll(o => o.RoleID));
        }
    }
}
