/*
 * Tests the U8-side jobs and the app calls they use, against the shared StandIns fixture. The
 * constructor resets the fixture and seeds inventories, a vendor and MID_BASIC_DATA_REF mappings
 * (warehouse W1 to branch B1, I1 to P1, I2 to P2). Each test then seeds stock documents or ShopEx
 * rows, runs a job or call, and checks the transfers recorded in stand.ShopEx.Transfers, the rows
 * logged in MID_DATA_SYNC_INFO, or the U8 documents written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Biz.FenvoRa.APP.U8Entry;
using Biz.FenvoRa.BO;
using Biz.FenvoRa.BO.U8Entry;
using Biz.FenvoRa.Jobs;
using Biz.FenvoRa.Util;
using Newtonsoft.Json.Linq;
using Windows.TaskSchedule.Extends;
using Xunit;

namespace Biz.FenvoRa.Tests
{
    /// <summary>
    /// The jobs and calls on the U8 side, over their default windows.
    /// </summary>
    [Collection("stand-ins")]
    public class U8JobTests
    {
        private readonly StandIns stand;
        /// <summary>
        /// Midnight of today, written as each seeded document's dDate so the documents fall inside
        /// the window the jobs read by default.
        /// </summary>
        private readonly string today = DateTime.Today.ToString("yyyy-MM-dd 00:00:00");

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from a reset fixture
        /// with the same base rows.
        /// </summary>
        public U8JobTests(StandIns stand)
        {
            this.stand = stand;
            stand.Reset();
            stand.Exec("INSERT INTO Inventory (cInvCode, cInvName) VALUES ('I1', '存货一'), ('I2', '存货二'), ('071CPB0401', '测试存货')");
            stand.Exec("INSERT INTO Vendor (cVenCode, cVenName) VALUES ('V1', '供应商一')");
            stand.Exec("INSERT INTO MID_BASIC_DATA_REF (DocType, U8Code, ShopExCode) VALUES ('仓库', 'W1', 'B1'), ('存货', 'I1', 'P1'), ('存货', 'I2', 'P2')");
        }

        /// <summary>Seeds one U8 stock document of today in RdRecord{type} / rdrecords{type}.</summary>
        private void SeedDoc(string type, int id, string code, string whCode, params (string inv, int qty)[] lines)
        {
            stand.Exec($"INSERT INTO RdRecord{type} (ID, cCode, cWhCode, cVenCode, dDate) VALUES ({id}, '{code}', '{whCode}', 'V1', '{today}')");
            int autoId = id * 10;
            foreach (var (inv, qty) in lines)
                stand.Exec($"INSERT INTO rdrecords{type} (AutoID, ID, cInvCode, iQuantity) VALUES ({++autoId}, {id}, '{inv}', {qty})");
        }

        /// <summary>
        /// The transfer's "items" value is itself a JSON string, so it is parsed again to reach the
        /// lines.
        /// </summary>
        private static JArray Items(Dictionary<string, string> transfer) => JArray.Parse(transfer["items"]);

        [Theory]
        [InlineData(typeof(CreatePurchaseOrderToShopExJob), "01", "A")]
        [InlineData(typeof(CreateOtherInStockToShopExJob), "08", "A")]
        [InlineData(typeof(CreateOtherOutStockToShopExJob), "09", "E")]
        public void StockDocJobSendsEachUnsyncedDocumentOnceInItsDirectionAndLogsItsLines(Type jobType, string type, string tType)
        {
            // The job runs twice but a single transfer is expected, so a document already logged
            // must not be sent again.
            SeedDoc(type, 1, "DOC1", "W1", ("I1", 2), ("I2", 3));

            ((IJob)Activator.CreateInstance(jobType)).Excute();
            ((IJob)Activator.CreateInstance(jobType)).Excute();

            var transfer = Assert.Single(stand.ShopEx.Transfers);
            Assert.Equal("B1", transfer["branch_bn"]);
            Assert.Equal(tType, transfer["t_type"]);
            // Going through double makes the check independent of how many decimals nums carries;
            // for example "2.00" and "2" both become 2.
            Assert.Equal(new[] { "P1:2", "P2:3" }, Items(transfer).Select(i => i["bn"] + ":" + double.Parse((string)i["nums"], System.Globalization.CultureInfo.InvariantCulture)).ToArray());
            // One sync row per line: type, document ID, line AutoID, document code, branch, both
            // flags Y, and the doc_no the transfer carried.
            Assert.Equal(new[] { $"{type}|1|11|DOC1|B1|Y|Y|{transfer["doc_no"]}", $"{type}|1|12|DOC1|B1|Y|Y|{transfer["doc_no"]}" },
                stand.Rows("SELECT cObjectType, cRef1, cRef2, U8BlueEntryCode, ShopExBranchBn, U8EntryBackFlag, ShopExBackFlag, ShopExBackEntryCode FROM MID_DATA_SYNC_INFO ORDER BY cRef2"));
        }

        [Fact]
        public void TestProductJobSendsItsFixedItemForTheTestInventoriesOnly()
        {
            // DOC1 holds only the test inventory and DOC2 only I1. Only DOC1 is sent, and its
            // transfer carries a fixed branch and item rather than the line's quantity of 4.
            SeedDoc("08", 1, "DOC1", "W1", ("071CPB0401", 4));
            SeedDoc("08", 2, "DOC2", "W1", ("I1", 2));

            new CreateOtherInStockToShopExTestProuctJob().Excute();

            var transfer = Assert.Single(stand.ShopEx.Transfers);
            Assert.Equal("EYH1-1", transfer["branch_bn"]);
            Assert.Equal("A", transfer["t_type"]);
            Assert.Equal("6957115701176:1700", string.Join(",", Items(transfer).Select(i => i["bn"] + ":" + i["nums"])));
            Assert.Equal(new[] { "08|DOC1|Y" }, stand.Rows("SELECT cObjectType, U8BlueEntryCode, ShopExBackFlag FROM MID_DATA_SYNC_INFO"));
        }

        [Fact]
        public void UnmappedWarehouseIsSkipped()
        {
            SeedDoc("01", 1, "DOC1", "W1", ("I1", 2));
            // W9 has no mapping row, so DOC2 is neither sent nor logged.
            SeedDoc("01", 2, "DOC2", "W9", ("I2", 3));

            new CreatePurchaseOrderToShopExJob().Excute();

            Assert.Equal("P1", (string)Items(Assert.Single(stand.ShopEx.Transfers))[0]["bn"]);
            Assert.Equal(new[] { "DOC1" }, stand.Rows("SELECT U8BlueEntryCode FROM MID_DATA_SYNC_INFO"));
        }

        [Fact]
        public void WrongPrivateKeyBringsAnErrorResponseAndWritesNothing()
        {
            SeedDoc("01", 1, "DOC1", "W1", ("I1", 2));

            // DoJob is called directly with an access object whose PrivateKey is "wrong". The test
            // expects no transfer and no sync row.
            new CreatePurchaseOrderToShopExJob().DoJob(new BoShopExAccess { BizDate = DateTime.Today, PrivateKey = "wrong" });

            Assert.Empty(stand.ShopEx.Transfers);
            Assert.Empty(stand.Rows("SELECT * FROM MID_DATA_SYNC_INFO"));
        }

        [Fact]
        public void FailAnswerIsLoggedWithFlagsNAndItsMessage()
        {
            // Blanking the branch code makes the ShopEx side answer with a failure. Each line is
            // still logged, with N in both flags and a non-empty BackMsg.
            stand.Exec("UPDATE MID_BASIC_DATA_REF SET ShopExCode = '' WHERE DocType = '仓库'");
            SeedDoc("09", 1, "DOC1", "W1", ("I1", 2), ("I2", 3));

            new CreateOtherOutStockToShopExJob().Excute();

            var rows = stand.Rows("SELECT cRef2, U8EntryBackFlag, ShopExBackFlag, BackMsg FROM MID_DATA_SYNC_INFO ORDER BY cRef2");
            Assert.Equal(2, rows.Length);
            Assert.All(rows, r => Assert.Matches(@"^1[12]\|N\|N\|.+", r));
        }

        [Fact]
        public void PublicCallsFindSyncedDocumentsAndUpdateTheSyncRowOfTheSameDayAndBranch()
        {
            SeedDoc("01", 1, "DOC1", "W1", ("I1", 2), ("I2", 3));
            var app = new U8StockDocApp();
            // Builds a sync row for document ID 1 (DOC1), dated today, for the given line, branch
            // and message.
            BoU8SyncDataInfo Sync(string autoId, string branch, string msg) => new BoU8SyncDataInfo("01")
            {
                dDocDate = DateTime.Today, ShopExStartDate = DateTime.Today, ShopExEndDate = DateTime.Today, cRef1 = "1",
                cRef2 = autoId, U8BlueEntryCode = "DOC1", ShopExBranchBn = branch, ShopExBackFlag = "Y", BackMsg = msg,
            };

            Assert.True(app.UpdateU8Enttry(new List<BoU8SyncDataInfo> { Sync("11", "B1", "first"), Sync("12", "B1", "second") }));
            // With true, SearchPurchase returns lines already logged; with false, unsynced ones.
            // Once both lines are logged, the false search finds none.
            Assert.Equal(new[] { "11", "12" }, app.SearchPurchase(DateTime.Today, DateTime.Today.AddDays(1), true).Select(d => d.AutoID).OrderBy(a => a));
            Assert.Empty(app.SearchPurchase(DateTime.Today, DateTime.Today.AddDays(1), false));

            var syncApp = new U8SyncDataInfoApp();
            Assert.True(syncApp.AddOrUpdateSyncDataInfo(Sync("11", "B1", "updated")));
            Assert.True(syncApp.AddOrUpdateSyncDataInfo(Sync("13", "B2", "added")));
            Assert.Equal(new[] { "11|B1|updated", "12|B1|second", "13|B2|added" },
                stand.Rows("SELECT cRef2, ShopExBranchBn, BackMsg FROM MID_DATA_SYNC_INFO ORDER BY cRef2"));
        }

        private void SeedShopExSalesAndReturns()
        {
            // The ShopEx rows are dated yesterday at 10:00.
            string day = ShopExJobTests.Yesterday("10:00:00");
            // Rows for B1: 5 of P1 and 3 of P2.
            stand.Exec("INSERT INTO SM_MID_INOUTSTOCK_DETAIL (iostock_id, branch_bn, branch_name, bn, name, nums, iostock_time, io_type) VALUES " +
                $"('1', 'B1', '一号仓', 'P1', '商品一', 5, '{day}', 3), ('2', 'B1', '一号仓', 'P2', '商品二', 3, '{day}', 3)");
            // A return of 2 of P1 at B1, which is subtracted from the sales.
            stand.Exec($"INSERT INTO SM_MID_AFTERSALE_MAIN (system_id, aftersale_type, aftersale_time) VALUES ('A1', '退货', '{day}')");
            stand.Exec("INSERT INTO SM_MID_AFTERSALE_ITEM_1 (system_id, afteritem_id, bn, name, nums, branch_bn, branch_name) VALUES ('A1', '71', 'P1', '商品一', 2, 'B1', '一号仓')");
        }

        [Fact]
        public void MakeUpU8EntryJobCreatesOneSalesOutStockPerBranchOfSalesLessReturns()
        {
            SeedShopExSalesAndReturns();

            new MakeUpU8EntryJob().Excute();

            Assert.Equal(new[] { "W1" }, stand.Rows("SELECT cWhCode FROM RdRecord32"));
            // P1 nets 5 − 2 = 3 as I1, and P2 stays 3 as I2, under warehouse W1 mapped from B1.
            // Quantities are reformatted with "0" to drop decimals.
            Assert.Equal(new[] { "I1|3", "I2|3" }, stand.Rows("SELECT cInvCode, iQuantity FROM rdrecords32 ORDER BY cInvCode")
                .Select(r => r.Split('|')[0] + "|" + decimal.Parse(r.Split('|')[1]).ToString("0")).ToArray());
        }

        [Fact]
        public void MakeUpU8EntryJobStopsWhileAnInventoryIsUnmapped()
        {
            // Without I2's mapping, P2 cannot be translated, and the job writes no document at
            // all, not even for I1.
            stand.Exec("DELETE FROM MID_BASIC_DATA_REF WHERE U8Code = 'I2'");
            SeedShopExSalesAndReturns();

            new MakeUpU8EntryJob().Excute();

            Assert.Empty(stand.Rows("SELECT * FROM RdRecord32"));
        }

        [Fact]
        public void FailingStatementThrowsAndRollsBackTheBatch()
        {
            // The first statement is valid and the second targets a table that does not exist.
            var batch = new List<BatchSql4MSSQL>
            {
                new BatchSql4MSSQL { SqlString = "INSERT INTO Vendor (cVenCode, cVenName) VALUES ('V2', 'x')" },
                new BatchSql4MSSQL { SqlString = "INSERT INTO NO_SUCH_TABLE (a) VALUES (1)" },
            };

            Assert.Throws<System.Data.SqlClient.SqlException>(() => new SqlHelper().BatchExecuteNonQuery4MSSQL(batch));
            // Only the constructor's V1 remains, so V2 from the first statement was not kept after
            // the failure.
            Assert.Equal(new[] { "V1" }, stand.Rows("SELECT cVenCode FROM Vendor"));
        }
    }
}
