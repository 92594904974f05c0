/*
 * Checks the model enums: that AppInfo names the LorveVia edition, and how EnumDescription reads
 * BaseSyncWay's descriptions by value, by text and by name, with the fallbacks for values and
 * texts that match nothing.
 */
using System;
using System.Linq;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Model.SysSet;
using Xunit;

namespace SellaTix.Tests
{
    public class ModelTests
    {
        [Fact]
        public void AppInfoNamesTheLorveViaEdition()
        {
            Assert.Equal(ERPProduct.LorveVia, ConfigGuide.AppInfo.ERP);
        }

        [Fact]
        public void FourTextDescriptionTakesTheDefaultRank()
        {
            var field = EnumDescription.GetField(BaseSyncWay.BaseInfoRealTimeUpdate);
            Assert.Equal("InfoUpdate,InfoStop,InfoDelete", field.EnumAssistText);
            Assert.Equal("BaseInfoRefresh", EnumDescription.GetFieldExtend(BaseSyncWay.BaseInfoRealTimeUpdate));
            // This member's description carries four texts and no rank, so the default rank of 5
            // is used; an undefined value gives 0.
            Assert.Equal(5, EnumDescription.GetFieldRank(BaseSyncWay.BaseInfoRealTimeUpdate));
            Assert.Equal(0, EnumDescription.GetFieldRank((BaseSyncWay)99));
        }

        [Fact]
        public void LookupsByTextAndByName()
        {
            // Text lookups trim surrounding spaces, and text that matches nothing gives null.
            Assert.Equal(BaseSyncWay.SerialRealTimeUpdate, (BaseSyncWay)EnumDescription.GetField(" SerialRealTimeUpdate ", typeof(BaseSyncWay)).EnumValue);
            Assert.Null(EnumDescription.GetField("nothing", typeof(BaseSyncWay)));
            Assert.Equal(BaseSyncWay.SerialRealTimeUpdate, EnumDescription.GetEnumByDescription<BaseSyncWay>("SerialRealTimeUpdate"));
            Assert.Equal(BaseSyncWay.SerialRealTimeUpdate, EnumDescription.GetEnumByName<BaseSyncWay>("SerialRealTimeUpdate"));
            Assert.Equal(string.Empty, EnumDescription.GetFieldDisplay((BaseSyncWay)99));
        }

        [Fact]
        public void DropdownListPairsValuesWithTexts()
        {
            // Passing true puts an extra entry with value 0 first, ahead of one value=text entry
            // per field, hence the count of fields plus one.
            var list = EnumDescription.GetDropdownList(typeof(BaseSyncWay), true).Split(',');
            Assert.Equal("0=全部", list[0]);
            Assert.Contains("2=SerialRealTimeUpdate", list);
            Assert.Equal(EnumDescription.GetAllFields(typeof(BaseSyncWay)).Length + 1, list.Length);
        }
    }
}
