/*
 * Checks, with inputs built in memory, the ShopEx sign formula, Unix timestamp conversion, the
 * ShopEx time text format, DataTable-to-model conversion and the date window of BoShopExAccess.
 * Each test asserts only on return values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Biz.FenvoRa.BO;
using Biz.FenvoRa.BO.SaleOrder;
using Biz.FenvoRa.BO.U8Entry;
using Biz.FenvoRa.Util;
using Newtonsoft.Json;
using Xunit;

namespace Biz.FenvoRa.Tests
{
    /// <summary>
    /// The rules under the jobs that need no server.
    /// </summary>
    public class RulesTests
    {
        [Fact]
        public void GetSignFollowsTheShopExFormula()
        {
            // UPPER(MD5("flagfenvoramethodtransfer.addname其他入库单")) = FCD1FB374F482B32E3C25DEA70D589DF, then + "key"
            var sorted = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("flag", "fenvora"),
                new KeyValuePair<string, string>("method", "transfer.add"),
                new KeyValuePair<string, string>("name", "其他入库单"),
            };
            Assert.Equal("1B31FC8F10182E711A8A54F60AD0552E", PublicFunctions.getSign("key", sorted));
        }

        [Fact]
        public void UnixTimeStampIsUtcWhetherLocalOrUtcTimeIsPassed()
        {
            // For a Utc-kind time ToUniversalTime changes nothing, while the local copy below is
            // converted back to the same instant, so both calls must give 1796878800.
            var utc = new DateTime(2026, 12, 10, 5, 0, 0, DateTimeKind.Utc);
            Assert.Equal(1796878800L, TimeStampFunctions.GetUnixTimeStampWithSecond(utc));
            Assert.Equal(1796878800L, TimeStampFunctions.GetUnixTimeStampWithSecond(utc.ToLocalTime()));
        }

        [Fact]
        public void JsonDateTimeFormatReadsShopExTimes()
        {
            // The text uses a space between date and time rather than ISO's "T"; DateTime equality
            // compares ticks only, so the kind of the parsed value does not affect the assertion.
            var order = JsonConvert.DeserializeObject<BoSaleOrder>("{\"sale_time\":\"2026-12-09 08:30:15\"}");
            Assert.Equal(new DateTime(2026, 12, 9, 8, 30, 15), order.sale_time);
        }

        [Fact]
        public void ConvertToModelConvertsTypesAndLeavesDbNullAtDefault()
        {
            var dt = new DataTable();
            dt.Columns.Add("ID", typeof(int));
            dt.Columns.Add("iQuantity", typeof(double));
            dt.Columns.Add("cInvName", typeof(string));
            dt.Columns.Add("dDate", typeof(DateTime));
            // One row whose string and DateTime columns hold DBNull. The int 7 must come back as
            // the string "7" and the double 2.5 as the decimal 2.5, while the DBNull columns stay
            // null and default(DateTime).
            dt.Rows.Add(7, 2.5, DBNull.Value, DBNull.Value);

            var doc = Assert.Single(new DataSetConvertor<BoU8StockDoc>().ConvertToModel(dt));
            Assert.Equal("7", doc.ID);
            Assert.Equal(2.5m, doc.iQuantity);
            Assert.Null(doc.cInvName);
            Assert.Equal(default(DateTime), doc.dDate);
        }

        [Fact]
        public void AccessWindowComesFromBizDateThenExplicitTimesThenDaySpan()
        {
            var access = new BoShopExAccess();
            // With nothing set, the window runs from SearchDaySpan days before today to the last
            // second of yesterday; if today is 2026-05-07, the end is 2026-05-06 23:59:59.
            Assert.Equal(DateTime.Today.AddDays(-access.SearchDaySpan), access.GetStartDate());
            Assert.Equal(DateTime.Today.AddSeconds(-1), access.GetEndDate());

            access.StartDateTime = new DateTime(2026, 1, 2, 3, 4, 5);
            access.EndDateTime = new DateTime(2026, 1, 3, 3, 4, 5);
            Assert.Equal(access.StartDateTime.Value, access.GetStartDate());
            Assert.Equal(access.EndDateTime.Value, access.GetEndDate());

            // BizDate overrides the explicit times set above and yields its whole day, with the
            // time of day dropped.
            access.BizDate = new DateTime(2026, 5, 6, 14, 0, 0);
            Assert.Equal(new DateTime(2026, 5, 6), access.GetStartDate());
            Assert.Equal(new DateTime(2026, 5, 6, 23, 59, 59), access.GetEndDate());
        }
    }
}
