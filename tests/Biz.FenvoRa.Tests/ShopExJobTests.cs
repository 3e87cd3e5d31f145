using System;
using System.Linq;
using Biz.FenvoRa.BO;
using Biz.FenvoRa.Jobs;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Biz.FenvoRa.Tests
{
    /// <summary>
    /// The jobs that fetch from ShopEx into the middle tables, over their default window (yesterday).
    /// </summary>
    [Collection("stand-ins")]
    public class ShopExJobTests
    {
        /// <summary>
        /// A single fixture instance is injected by xUnit and shared by every test in the
        /// collection.
        /// </summary>
        private readonly StandIns stand;

        public ShopExJobTests(StandIns stand)
        {
            this.stand = stand;
        }

        internal static string Yesterday(string time) => DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd ") + time;

        /// <summary>
        /// Every product gets store 5 and price 9.9, so assertions can expect the fixed store
        /// value.
        /// </summary>
        private static JObject Good(string bn, string lastmodify, params string[] products) => new JObject
        {
            ["goods_bn"] = bn, ["goods_name"] = "商品" + bn, ["lastmodify"] = lastmodify,
            ["products"] = new JArray(products.Select(p => new JObject { ["product_bn"] = p, ["store"] = 5, ["price"] = 9.9 })),
        };

        [Fact]
        public void GetGoodsListJobStoresTheWindowsGoodsWithTheirProducts()
        {
            // G3 is stamped today at 08:00, after the window's end at the last second of
            // yesterday, so only G1 and G2 are expected to be stored.
            stand.Reset(new JObject { ["goods"] = new JArray(
                Good("G1", Yesterday("08:00:00"), "P1", "P2"), Good("G2", Yesterday("23:00:00"), "P3"),
                Good("G3", DateTime.Today.ToString("yyyy-MM-dd 08:00:00"), "P4")) });

            new GetGoodsListJob().Excute();

            Assert.Equal(new[] { "G1", "G2" }, stand.Rows("SELECT goods_bn FROM SM_MID_GOOD_MAIN ORDER BY goods_bn"));
            Assert.Equal(new[] { "G1|P1|5", "G1|P2|5", "G2|P3|5" },
                stand.Rows("SELECT goods_bn, product_bn, store FROM SM_MID_GOOD_PRODUCT_ITEM_1 ORDER BY product_bn"));
        }

        [Fact]
        public void MoreRowsThanOnePageAreAllFetched()
        {
            stand.Reset(new JObject { ["goods"] = new JArray(Enumerable.Range(1, 101).Select(i => Good("G" + i, Yesterday("08:00:00"), "P" + i))) });

            new GetGoodsListJob().Excute();

            // The single result row is "goods count|product count".
            Assert.Equal(new[] { "101|101" }, stand.Rows(
                "SELECT COUNT(*), (SELECT COUNT(*) FROM SM_MID_GOOD_PRODUCT_ITEM_1) FROM SM_MID_GOOD_MAIN"));
        }

        [Fact]
        public void GetInOutStockJobStoresSalesOutStockAndKeepsOneCopyWhenRunTwiceOrWhenShopExAnswersAnError()
        {
            JObject Line(string id, int ioType) => new JObject
            {
                ["iostock_id"] = id, ["iostock_bn"] = "IO" + id, ["branch_bn"] = "B1", ["bn"] = "P1", ["nums"] = 2,
                ["iostock_time"] = Yesterday("10:00:00"), ["io_type"] = ioType,
            };
            stand.Reset(new JObject { ["iostock"] = new JArray(Line("1", 3), Line("2", 3), Line("3", 1)) });

            new GetInOutStockJob().Excute();
            new GetInOutStockJob().Excute();
            new GetInOutStockJob().DoJob(new BoShopExAccess { PrivateKey = "wrong" });

            Assert.Equal(new[] { "1|B1|2|3", "2|B1|2|3" },
                stand.Rows("SELECT iostock_id, branch_bn, nums, io_type FROM SM_MID_INOUTSTOCK_DETAIL ORDER BY iostock_id"));
        }

        [Fact]
        public void GetSalesOrderJobStoresOrdersWithTheirItems()
        {
            JObject Order(string saleNo, params string[] items)
            {
                var times = new[] { "sale_time", "order_create_time", "pay_time", "order_check_time", "ship_time" };
                var order = new JObject { ["shop_name"] = "D1-天猫易优家旗舰店", ["sale_no"] = saleNo, ["sale_amount"] = 19.8 };
                foreach (var t in times) order[t] = Yesterday("12:00:00");
                order["sale_items"] = new JObject(items.Select(i => new JProperty(i, new JObject { ["bn"] = "P" + i, ["nums"] = 1, ["item_id"] = int.Parse(i) })));
                return order;
            }
            stand.Reset(new JObject { ["sales"] = new JObject { ["1001"] = Order("S1", "11", "12"), ["1002"] = Order("S2", "21") } });

            new GetSalesOrderJob().Excute();

            Assert.Equal(new[] { "1001|S1", "1002|S2" }, stand.Rows("SELECT system_id, sale_no FROM SM_MID_SALEORDER_MAIN ORDER BY system_id"));
            Assert.Equal(new[] { "1001|P11|11", "1001|P12|12", "1002|P21|21" },
                stand.Rows("SELECT system_id, bn, item_id FROM SM_MID_SALEORDER_ITEM_1 ORDER BY item_id"));
        }

        [Fact]
        public void GetAfterSalesOrderJobDecodesUnsetTimesAndKeepsOneCopyWhenRunTwiceOrWhenShopExAnswersAnError()
        {
            // "0" in check_time, quality_inspection_time and refund_time marks an unset time; the
            // assertion below expects it stored as 1970-01-01 00:00:00, Unix time zero.
            JObject AfterSale(string no, params string[] items) => new JObject
            {
                ["aftersale_no"] = no, ["aftersale_type"] = "退货", ["apply_time"] = Yesterday("09:00:00"),
                ["check_time"] = "0", ["quality_inspection_time"] = "0", ["refund_time"] = "0",
                ["aftersale_time"] = Yesterday("14:00:00"),
                ["aftersale_items"] = new JObject(items.Select(i => new JProperty(i, new JObject { ["bn"] = "P" + i, ["nums"] = 1, ["branch_bn"] = "B1" }))),
            };
            stand.Reset(new JObject { ["aftersales"] = new JObject { ["2001"] = AfterSale("A1", "71", "72"), ["2002"] = AfterSale("A2", "81") } });

            new GetAfterSalesOrderJob().Excute();
            new GetAfterSalesOrderJob().Excute();
            // Same failing-sign run as in the stock test: the rows stored by the first run must
            // remain exactly once.
            new GetAfterSalesOrderJob().DoJob(new BoShopExAccess { PrivateKey = "wrong" });

            Assert.Equal(new[] { "2001|A1|1970-01-01 00:00:00", "2002|A2|1970-01-01 00:00:00" }, stand.Rows(
                "SELECT system_id, aftersale_no, check_time FROM SM_MID_AFTERSALE_MAIN ORDER BY system_id"));
            // afteritem_id is expected to equal the item's key within aftersale_items, such as
            // "71".
            Assert.Equal(new[] { "2001|71|P71", "2001|72|P72", "2002|81|P81" },
                stand.Rows("SELECT system_id, afteritem_id, bn FROM SM_MID_AFTERSALE_ITEM_1 ORDER BY afteritem_id"));
        }
    }
}
