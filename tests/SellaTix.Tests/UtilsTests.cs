/*
 * Pins the exact outputs of static helpers for request signing, ID-list checks, character
 * filtering, timestamp conversion and DataTable mapping. The tests share no state, so a failure
 * means a helper's output changed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Carpa.Web.Script;
using SellaTix.Utils;
using Xunit;

namespace SellaTix.Tests
{
    public class UtilsTests
    {
        /// <summary>
        /// Target entity whose property names match the columns added below; Stop and Created take
        /// int and DateTime columns to exercise conversion.
        /// </summary>
        private class Row
        {
            public int ID { get; set; }
            public bool Stop { get; set; }
            public string Created { get; set; }
            public DayOfWeek Day { get; set; }
        }

        [Fact]
        public void SignSortsKeysAndWrapsInTheSecret()
        {
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", CryptoUtils.MD5Encoding("abc"));
            var parameters = new HashObject();
            parameters["b"] = "2";
            parameters["a"] = "1";
            string signStr;
            var sign = CryptoUtils.CreateSign(parameters, "s", out signStr, "{}");
            // The secret comes first and last, keys in ascending order each followed by its value
            // (a1b2 although b was added first), then the extra argument.
            Assert.Equal("sa1b2{}s", signStr);
            Assert.Equal(CryptoUtils.MD5Encoding(signStr), sign);
            Assert.Equal(sign, CryptoUtils.CreateSign(new Dictionary<string, string> { { "b", "2" }, { "a", "1" } }, "s", "{}"));
        }

        [Fact]
        public void IdListsMustBeWholeNumbers()
        {
            StringHelper.CheckIDStr("1,22,333");
            StringHelper.CheckIntStr(new List<string> { "7" });
            // An empty entry between commas fails, as does any non-digit character.
            Assert.Throws<CallaRaException>(() => StringHelper.CheckIDStr("1,,2"));
            Assert.Throws<CallaRaException>(() => StringHelper.CheckIDStr("1;drop table x"));
            Assert.Throws<CallaRaException>(() => StringHelper.CheckIntStr(new List<string> { "7", "x" }));
        }

        [Fact]
        public void FilterSpecialReplacesSqlCharacters()
        {
            // Quote, double quote, percent and comma become full-width forms and the period is
            // dropped, so 1.5 becomes 15.
            Assert.Equal("a＇b“c％d，e15", StringHelper.FilterSpecial("a'b\"c%d,e1.5"));
            Assert.Equal("a*cd*fg", StringHelper.ConfuseString("abcdefg"));
        }

        [Fact]
        public void TimestampsRoundTrip()
        {
            var time = new DateTime(2024, 5, 6, 7, 8, 9);
            // Whole seconds make the round trip exact; the second call passes the same mode, 2,
            // both ways.
            Assert.Equal(time, StringHelper.ConvertIntDateTime((long)StringHelper.ConvertDateTimeInt(time)));
            Assert.Equal(time, StringHelper.ConvertIntDateTime((long)StringHelper.ConvertDateTimeInt(time, 2), 2));
        }

        [Fact]
        public void DataTableRowsBecomeEntities()
        {
            // A table with no rows yields null, not an empty list.
            Assert.Null(ConvertUtils.DataTableToList<Row>(new DataTable()));
            var dt = new DataTable();
            dt.Columns.Add("ID", typeof(int));
            dt.Columns.Add("Stop", typeof(int));
            dt.Columns.Add("Created", typeof(DateTime));
            // A wider integer does not convert into the enum: that property keeps its default.
            dt.Columns.Add("Day", typeof(long));
            dt.Rows.Add(3, 1, new DateTime(2024, 1, 2, 3, 4, 5), 2L);
            dt.Rows.Add(4, 0, DBNull.Value, DBNull.Value);
            var list = ConvertUtils.DataTableToList<Row>(dt);
            Assert.Equal(2, list.Count);
            // Int 1 maps to true, a DateTime maps to a yyyy-MM-dd HH:mm:ss string, and DBNull
            // leaves the string null.
            Assert.True(list[0].Stop);
            Assert.Equal("2024-01-02 03:04:05", list[0].Created);
            Assert.Null(list[1].Created);
            Assert.Equal(4, ConvertUtils.DataRowToHashObject(dt.Rows[1])["ID"]);
        }
    }
}
