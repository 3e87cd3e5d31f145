// Stand-in for the ShopEx ERP open API, used to run the project here (no real shop is reached).
// It answers the five methods the jobs call (goods/iostock/sales/aftersales.getList, transfer.add)
// from a JSON data file read anew at every request, and checks flag, sign and timestamp as ShopEx does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ShopExStandIn
{
    public class ShopExServer : IDisposable
    {
        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss";
        private static readonly string[] SystemKeys = { "flag", "method", "type", "charset", "timestamp", "sign" };

        private readonly int port;
        private readonly string flag, privateKey, dataFile;
        private readonly HttpListener listener = new HttpListener();
        private readonly List<Dictionary<string, string>> transfers = new List<Dictionary<string, string>>();
        private Thread thread;
        private int docSeq;

        public ShopExServer(int port, string flag, string privateKey, string dataFile)
        {
            this.port = port;
            this.flag = flag;
            this.privateKey = privateKey;
            this.dataFile = dataFile;
        }

        /// <summary>Each transfer.add document kept: the form fields as received (items HTML-decoded to
        /// its JSON text) plus "doc_no", the number given back. A snapshot copy, in arrival order.</summary>
        public List<Dictionary<string, string>> Transfers
        {
            get { lock (transfers) return transfers.Select(d => new Dictionary<string, string>(d)).ToList(); }
        }

        public void Start()
        {
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            thread = new Thread(Loop) { IsBackground = true, Name = "ShopExStandIn" };
            thread.Start();
        }

        public void Dispose()
        {
            try { listener.Close(); } catch (ObjectDisposedException) { }
            thread?.Join(2000);
        }

        private void Loop()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; } // listener stopped
                try { Serve(ctx); }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"[ShopEx] request failed: {ex.Message}");
                    try { ctx.Response.Abort(); } catch (Exception) { }
                }
            }
        }

        private void Serve(HttpListenerContext ctx)
        {
            string body;
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            var form = ParseForm(body);
            JObject answer = ctx.Request.HttpMethod == "POST"
                ? Answer(form)
                : Error("0x001", "method not allowed", "only POST is served");
            string text = answer.ToString(Formatting.None);

            form.TryGetValue("method", out string method);
            var shown = form.Where(kv => !SystemKeys.Contains(kv.Key)).Select(kv => kv.Key + "=" + Shorten(kv.Value, 80));
            Console.WriteLine($"[ShopEx] {method ?? "(no method)"} {string.Join(" ", shown)}");
            Console.WriteLine($"[ShopEx]   -> {Shorten(text, 300)}");

            byte[] bytes = new UTF8Encoding(false).GetBytes(text);
            ctx.Response.StatusCode = 200;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        private JObject Answer(Dictionary<string, string> form)
        {
            string problem = CheckSystemParams(form, out string detail);
            if (problem != null) return Error("0x003", problem, detail);
            form.TryGetValue("method", out string method);
            try
            {
                switch (method)
                {
                    case "goods.getList": return Page(form, "goods", "lastmodify", "start_lastmodify", "end_lastmodify", "list", false, false);
                    case "iostock.getList": return Page(form, "iostock", "iostock_time", "start_time", "end_time", "lists", false, true);
                    case "sales.getList": return Page(form, "sales", "sale_time", "start_time", "end_time", "lists", true, false);
                    case "aftersales.getList": return Page(form, "aftersales", "aftersale_time", "start_time", "end_time", "lists", true, false);
                    case "transfer.add": return TransferAdd(form);
                    default: return Error("0x004", "method not exist", $"unknown method '{method}'");
                }
            }
            catch (Exception ex) when (ex is JsonException || ex is IOException)
            {
                return Error("0x006", "data error", $"data file {dataFile}: {ex.Message}");
            }
        }

        // flag, then sign, then timestamp; null when all hold.
        private string CheckSystemParams(Dictionary<string, string> form, out string detail)
        {
            detail = null;
            if (!form.TryGetValue("flag", out string f) || f != flag)
            {
                detail = "flag missing or not this shop's";
                return "flag error";
            }
            form.TryGetValue("sign", out string sign);
            string expected = Sign(form, privateKey);
            if (sign != expected)
            {
                detail = sign == null ? "sign missing" : "sign does not match the parameters";
                return "sign error";
            }
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            if (!form.TryGetValue("timestamp", out string ts) || !long.TryParse(ts, NumberStyles.None, CultureInfo.InvariantCulture, out long t)
                || Math.Abs(now - t) > 3600)
            {
                detail = $"timestamp '{ts}' is not within one hour of {now}";
                return "timestamp expired";
            }
            return null;
        }

        /// <summary>UPPER(MD5(UPPER(MD5(k1v1k2v2... all but sign, keys ordinal-sorted)) + privateKey)).</summary>
        public static string Sign(IDictionary<string, string> parameters, string privateKey)
        {
            var sb = new StringBuilder();
            foreach (var kv in parameters.Where(kv => kv.Key != "sign").OrderBy(kv => kv.Key, StringComparer.Ordinal))
                sb.Append(kv.Key).Append(kv.Value);
            return Md5Upper(Md5Upper(sb.ToString()) + privateKey);
        }

        private static string Md5Upper(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s)));

        // One page of the records of data[dataKey] whose timeField lies in [start, end].
        private JObject Page(Dictionary<string, string> form, string dataKey, string timeField, string startKey, string endKey,
            string listName, bool keyed, bool byIoType)
        {
            if (!TryTime(form, startKey, out DateTime start) || !TryTime(form, endKey, out DateTime end))
                return Error("0x005", "param error", $"{startKey} and {endKey} must be '{TimeFormat}'");
            int pageNo = IntParam(form, "page_no", 1), pageSize = IntParam(form, "page_size", 10);
            form.TryGetValue("io_type", out string ioType);

            JToken all = LoadData()[dataKey];
            IEnumerable<JProperty> records = keyed
                ? (all as JObject)?.Properties() ?? Enumerable.Empty<JProperty>()
                : (all as JArray)?.Select((t, i) => new JProperty(i.ToString(CultureInfo.InvariantCulture), t)) ?? Enumerable.Empty<JProperty>();
            var hits = records.Where(p => p.Value is JObject o && InWindow(o[timeField], start, end)
                && (!byIoType || ioType == null || o["io_type"]?.ToString() == ioType)).ToList();

            long skip = (long)(pageNo - 1) * pageSize;
            var page = skip >= hits.Count ? new List<JProperty>() : hits.Skip((int)skip).Take(pageSize).ToList();
            JToken list = keyed ? new JObject(page.Select(p => new JProperty(p.Name, p.Value))) : (JToken)new JArray(page.Select(p => p.Value));
            return new JObject(new JProperty("response", new JObject(new JProperty("count", hits.Count), new JProperty(listName, list))));
        }

        private JObject TransferAdd(Dictionary<string, string> form)
        {
            if (!form.TryGetValue("branch_bn", out string branch) || string.IsNullOrWhiteSpace(branch)) return Fail("branch_bn is required");
            if (!form.TryGetValue("items", out string raw) || string.IsNullOrWhiteSpace(raw)) return Fail("items is required");
            string json = WebUtility.HtmlDecode(raw); // one job sends HttpUtility.HtmlEncode(json)
            JArray items;
            try { items = JArray.Parse(json); }
            catch (JsonException) { return Fail("items is not a JSON array"); }
            if (items.Count == 0) return Fail("items is empty");
            if (items.Any(i => !(i is JObject))) return Fail("items must be objects {bn,name,nums,price}");

            string docNo = "IO" + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture)
                + Interlocked.Increment(ref docSeq).ToString("D6", CultureInfo.InvariantCulture);
            var doc = new Dictionary<string, string>(form) { ["items"] = json, ["doc_no"] = docNo };
            lock (transfers) transfers.Add(doc);
            return new JObject(new JProperty("response", new JObject(new JProperty("rsp", "succ"), new JProperty("data", docNo))));
        }

        private JObject LoadData()
        {
            if (!File.Exists(dataFile)) return new JObject();
            using (var reader = new JsonTextReader(new StreamReader(dataFile, Encoding.UTF8))
            { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal })
            {
                return JToken.ReadFrom(reader) as JObject ?? throw new JsonReaderException("the data file is not a JSON object");
            }
        }

        private static bool InWindow(JToken time, DateTime start, DateTime end) =>
            time is JValue && DateTime.TryParseExact(time.ToString(), TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime t)
            && t >= start && t <= end;

        private static bool TryTime(Dictionary<string, string> form, string key, out DateTime value)
        {
            value = default;
            return form.TryGetValue(key, out string s)
                && DateTime.TryParseExact(s, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out value);
        }

        private static int IntParam(Dictionary<string, string> form, string key, int fallback) =>
            form.TryGetValue(key, out string s) && int.TryParse(s, NumberStyles.None, CultureInfo.InvariantCulture, out int v) && v > 0 ? v : fallback;

        private static Dictionary<string, string> ParseForm(string body)
        {
            var form = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                form[key] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        private static JObject Error(string code, string msg, string subMsg) =>
            new JObject(new JProperty("error_response", new JObject(
                new JProperty("code", code), new JProperty("msg", msg), new JProperty("sub_msg", subMsg ?? string.Empty))));

        private static JObject Fail(string msg) =>
            new JObject(new JProperty("response", new JObject(new JProperty("rsp", "fail"), new JProperty("msg", msg))));

        private static string Shorten(string s, int max) => s == null || s.Length <= max ? s : s.Substring(0, max) + "...";
    }
}
