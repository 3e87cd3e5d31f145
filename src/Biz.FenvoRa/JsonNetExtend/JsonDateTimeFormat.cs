using Newtonsoft.Json.Converters;

namespace Biz.FenvoRa.JsonNetExtend
{
    /// <summary>
    /// 商派时间格式 "yyyy-MM-dd HH:mm:ss" 的 Json.NET 转换器。
    /// </summary>
    public class JsonDateTimeFormat : IsoDateTimeConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JsonDateTimeFormat"/> class.
        /// </summary>
        public JsonDateTimeFormat()
        {
            DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        }
    }
}
