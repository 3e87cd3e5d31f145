namespace Biz.FenvoRa.Consts
{
    /// <summary>
    /// Parameter names and fixed values for the server_api request. GetSalesOrderJob writes
    /// start_time, end_time, page_no, page_size and sign as literals, so renaming a constant here
    /// does not change what it sends.
    /// </summary>
    public class ConstStrings
    {
        /// <summary>
        /// 当前的时间戳，单位s，实际值与UTC时间误差不能超过1 小时。server_api 会对该值与UTC时间进行比较，误差大于1 小时的请求将被拒绝。
        /// </summary>
        public const string VAR_TIMESTAMP = "timestamp";
        /// <summary>
        /// 应用的唯一ID，不同的应用将被分配给不同的flag。
        /// </summary>
        public const string VAR_FLAG = "flag";
        /// <summary>
        /// 参数签名结果（生成签名的方法请参看附录）。
        /// </summary>
        public const string VAR_SIGN = "sign";
        /// <summary>
        /// 要执行的api 名称，比如">b2c.products.getProductsList"。
        /// </summary>
        public const string VAR_METHOD = "method";
        /// <summary>
        /// 输出数据的格式，包括xml、json，默认xml。
        /// </summary>
        public const string VAR_TYPE = "type";
        /// <summary>
        /// 输出数据的字符编码，包括gbk、utf-8，默认utf-8。
        /// </summary>
        public const string VAR_CHARSET = "charset";
        /// <summary>
        /// 版本号，当前值为1。
        /// </summary>
        public const string VAR_VERSION = "ver";

        /// <summary>
        /// These are the allowed values for the type and charset parameters. GetSalesOrderJob reads
        /// its response as UTF-8 JSON.
        /// </summary>
        public const string VALUE_TYPE_JSON = "json";
        public const string VALUE_TYPE_XML = "xml";
        public const string VALUE_CHARSET_UTF8 = "utf-8";
        public const string VALUE_CHARSET_GBK = "gbk";


        #region 订单接口 

        /// <summary>
        /// 订单创建时间起始点(格式:1970-01-01 00:00:00)[可选]
        /// </summary>
        public const string VAR_START_TIME = "start_time";

        /// <summary>
        /// 订单创建时间结束点(格式:1970-01-01 00:00:00)[可选]
        /// </summary>
        public const string VAR_END_TIME = "end_time";

        /// <summary>
        /// 当前页码[可选]
        /// </summary>
        public const string VAR_PAGE_NO = "page_no";

        /// <summary>
        /// 每页数据大小[可选]
        /// 值： 1 - 200 
        /// 默认 10
        /// </summary>
        public const string VAR_PAGE_SIZE = "page_size";

        #endregion


        /// <summary>
        /// 响应成功值
        /// </summary>
        public const string VALUE_RESPONSE_SUCC = "succ";

        /// <summary>
        /// 响应失败值
        /// </summary>
        public const string VALUE_RESPONSE_FAIL = "fail";


    }
}
