using Biz.FenvoRa.Util;
using System;
using System.Collections.Generic;
using System.Configuration;

namespace Biz.FenvoRa.BO
{
    /// <summary>
    /// Class BoShopExAccess.
    /// </summary>
    public class BoShopExAccess
    {
        /// <summary>
        /// Gets or sets the shop ex base URL.
        /// </summary>
        /// <value>The shop ex base URL.</value>
        public string ShopExBaseUrl { get; set; }
        /// <summary>
        /// Gets or sets the shop ex index URL.
        /// </summary>
        /// <value>The shop ex index URL.</value>
        public string ShopExIndexUrl { get; set; }
        /// <summary>
        /// Gets or sets the private key.
        /// </summary>
        /// <value>The private key.</value>
        public string PrivateKey { get; set; }
        /// <summary>
        /// Gets or sets the access source key.
        /// </summary>
        /// <value>The access source key.</value>
        public string AccessSourceKey { get; set; }
        /// <summary>
        /// Gets or sets the access flag key.
        /// </summary>
        /// <value>The access flag key.</value>
        public string AccessFlagKey { get; set; }
        /// <summary>
        /// Gets or sets the search day span.
        /// </summary>
        /// <value>The search day span.</value>
        public int SearchDaySpan { get; set; }

        public DateTime? BizDate { get; set; }

        public DateTime? StartDateTime { get; set; }

        public DateTime? EndDateTime { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BoShopExAccess"/> class.
        /// </summary>
        public BoShopExAccess()
        {
            // Every key read here must exist in appSettings. A missing key returns null and
            // .ToString() then throws, so construction fails. DaySpan must be integer text,
            // otherwise Convert.ToInt32 throws.
            ShopExBaseUrl = ConfigurationManager.AppSettings["ShopExBaseUrl"].ToString();
            ShopExIndexUrl = ConfigurationManager.AppSettings["ShopExIndexUrl"].ToString();
            PrivateKey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
            AccessSourceKey = ConfigurationManager.AppSettings["AccessSourceKey"].ToString();
            AccessFlagKey = ConfigurationManager.AppSettings["AccessFlagKey"].ToString();
            SearchDaySpan = Convert.ToInt32(ConfigurationManager.AppSettings["DaySpan"].ToString());
        }
        /// <summary>
        /// 获取ShopEx的URL
        /// </summary>
        /// <returns>System.String.</returns>
        public Uri GetShopExUrl()
        {
            if (!string.IsNullOrWhiteSpace(this.ShopExBaseUrl))
            {
                // The two settings are joined with no separator, so the base or the index part
                // must supply the slash itself. The joined text must form an absolute URI or the
                // Uri constructor throws. A null or whitespace base gives the configuration error
                // below.
                return new Uri(this.ShopExBaseUrl + ShopExIndexUrl, UriKind.Absolute);
            }
            else
            {
                throw new Exception("请在Config文件中，配置基础URL！");
            }
        }
        /// <summary>
        /// This builds the same five entries as the XML variant except for type. The timestamp is
        /// in whole seconds. The dictionary is new on each call, so the fixed keys never collide.
        /// </summary>
        public Dictionary<string, string> MakeUpSystemParamsWithJSON(string MethodName, DateTime Now)
        {
            //获取当前时间戳串
            var timestamp = TimeStampFunctions.GetUnixTimeStampWithSecond(Now);
            var systemParam = new Dictionary<string, string>();
            systemParam.Add("flag", this.AccessFlagKey);
            systemParam.Add("method", MethodName);
            systemParam.Add("type", "json");
            systemParam.Add("charset", "utf-8");
            systemParam.Add("timestamp", timestamp.ToString());
            return systemParam;
        }

        public Dictionary<string, string> MakeUpSystemParamsWithXML(string MethodName,DateTime Now)
        {
            //获取当前时间戳串
            var timestamp = TimeStampFunctions.GetUnixTimeStampWithSecond(Now);
            var systemParam = new Dictionary<string, string>();
            systemParam.Add("flag", this.AccessFlagKey);
            systemParam.Add("method", MethodName);
            systemParam.Add("type", "xml");
            systemParam.Add("charset", "utf-8");
            systemParam.Add("timestamp", timestamp.ToString());
            return systemParam;
        }



        /// <summary>
        /// Gets the start date.
        /// </summary>
        /// <returns>DateTime.</returns>
        public DateTime GetStartDate()
        {
            // BizDate takes priority over StartDateTime/EndDateTime. Without either, the window
            // starts SearchDaySpan days before today at midnight. For example, a span of 3 with
            // today as day T gives T-3 00:00:00 to T-1 23:59:59, so today is excluded.
            if (!this.BizDate.HasValue)
            {
                if (!this.StartDateTime.HasValue)
                    return DateTime.Today.AddDays(0 - this.SearchDaySpan);
                else
                    return this.StartDateTime.Value;
            }
            else
            {
                // Only the calendar date of BizDate is kept. This works by a round trip through
                // the current culture's short date text.
                return Convert.ToDateTime(this.BizDate.Value.ToShortDateString());
            }
        }

        /// <summary>
        /// Gets the end date.
        /// </summary>
        /// <returns>DateTime.</returns>
        public DateTime GetEndDate()
        {
            if (!this.BizDate.HasValue)
            {
                // EndDateTime is checked independently of StartDateTime. Setting only one of them
                // leaves the other on its default.
                if (!this.EndDateTime.HasValue)
                    return DateTime.Today.AddSeconds(-1);
                else
                    return this.EndDateTime.Value;
            }
            else
            {
                // This is the last second of BizDate. For example, 15:30 on day D becomes the next
                // day, is truncated to midnight, and minus one second gives D 23:59:59.
                var endTime = this.BizDate.Value.AddDays(1);
                endTime = Convert.ToDateTime(endTime.ToShortDateString());
                return endTime.AddSeconds(-1);
            }
        }
    }
}
