using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using Biz.FenvoRa.BO;
using Biz.FenvoRa.Util;
using Newtonsoft.Json.Linq;
using ShopExStandIn;
using SqlServerStandIn;
using Xunit;

namespace Biz.FenvoRa.Tests
{
    /// <summary>
    /// Starts the SQL Server and ShopEx stand-ins in-process on the ports of App.config, once for all job tests.
    /// </summary>
    public sealed class StandIns : IDisposable
    {
        /// <summary>
        /// Reset clears only these tables; rows in any table not listed here carry over from one
        /// test to the next.
        /// </summary>
        private static readonly string[] Tables =
        {
            "SM_MID_GOOD_MAIN", "SM_MID_GOOD_PRODUCT_ITEM_1", "SM_MID_INOUTSTOCK_DETAIL", "SM_MID_SALEORDER_MAIN",
            "SM_MID_SALEORDER_ITEM_1", "SM_MID_AFTERSALE_MAIN", "SM_MID_AFTERSALE_ITEM_1", "MID_DATA_SYNC_INFO",
            "MID_BASIC_DATA_REF", "RdRecord01", "rdrecords01", "RdRecord08", "rdrecords08", "RdRecord09",
            "rdrecords09", "RdRecord32", "rdrecords32", "Inventory", "Vendor",
        };

        private readonly string dir = Path.Combine(Path.GetTempPath(), "fenvora-tests-" + Guid.NewGuid().ToString("N"));
        private readonly TdsServer sql;

        public ShopExServer ShopEx { get; private set; }

        public string DataFile => Path.Combine(dir, "shopex.json");

        public StandIns()
        {
            Directory.CreateDirectory(dir);
            var cs = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings[SqlHelper.CONNECTION_NAME].ConnectionString);
            sql = new TdsServer(int.Parse(cs.DataSource.Split(',')[1]), Path.Combine(dir, "u8.db"));
            sql.Start();
        }

        /// <summary>
        /// Empties every table, writes the ShopEx data file and starts a new ShopEx stand-in on it.
        /// </summary>
        public void Reset(JObject shopExData = null)
        {
            foreach (var table in Tables) Exec($"DELETE FROM [{table}]");
            File.WriteAllText(DataFile, (shopExData ?? new JObject()).ToString());
            ShopEx?.Dispose();
            var access = new BoShopExAccess();
            ShopEx = new ShopExServer(new Uri(access.ShopExBaseUrl).Port, access.AccessFlagKey, access.PrivateKey, DataFile);
            ShopEx.Start();
        }

        public int Exec(string sqlText) => new SqlHelper().ExecuteNonQuery(sqlText);

        /// <summary>
        /// The rows of a query, each as its values joined by "|" (times as "yyyy-MM-dd HH:mm:ss").
        /// </summary>
        public string[] Rows(string sqlText) =>
            new SqlHelper().GetDataTable(sqlText).Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray.Select(v =>
                v is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(v, CultureInfo.InvariantCulture)))).ToArray();

        public void Dispose()
        {
            ShopEx?.Dispose();
            sql.Dispose();
            // An IOException here is ignored, so the temporary directory may be left behind.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("stand-ins")]
    public class StandInsCollection : ICollectionFixture<StandIns>
    {
    }
}
