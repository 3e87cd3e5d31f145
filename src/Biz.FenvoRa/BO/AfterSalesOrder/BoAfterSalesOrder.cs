using Biz.FenvoRa.JsonNetExtend;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Biz.FenvoRa.BO.AfterSalesOrder
{
    /// <summary>
    /// Class BoAfterSalesOrder.
    /// </summary>
    public class BoAfterSalesOrder
    {
        /// <summary>
        /// The table name is static, so Json.NET neither reads nor writes it. Each non-nullable
        /// DateTime below stays DateTime.MinValue when its key is absent from the JSON, because the
        /// converter is not called for a missing key. The same holds for refund_money, which stays
        /// 0.
        /// </summary>
        public static readonly string TABLE_NAME = "SM_MID_AFTERSALE_MAIN";
        /// <summary>
        /// Gets or sets the system_id.
        /// </summary>
        /// <value>The system_id.</value>
        public string system_id { get; set; }
        /// <summary>
        /// Gets or sets the shop_code.
        /// </summary>
        /// <value>The shop_code.</value>
        public string shop_code { get; set; }
        /// <summary>
        /// Gets or sets the name of the shop.
        /// </summary>
        /// <value>The name of the shop.</value>
        public string shop_name { get; set; }
        /// <summary>
        /// Gets or sets the order_no.
        /// </summary>
        /// <value>The order_no.</value>
        public string order_no { get; set; }
        /// <summary>
        /// Gets or sets the aftersale_no.
        /// </summary>
        /// <value>The aftersale_no.</value>
        public string aftersale_no { get; set; }
        /// <summary>
        /// Gets or sets the aftersale_apply_no.
        /// </summary>
        /// <value>The aftersale_apply_no.</value>
        public string aftersale_apply_no { get; set; }
        /// <summary>
        /// Gets or sets the return_change_no.
        /// </summary>
        /// <value>The return_change_no.</value>
        public string return_change_no { get; set; }
        /// <summary>
        /// Gets or sets the refund_apply_no.
        /// </summary>
        /// <value>The refund_apply_no.</value>
        public string refund_apply_no { get; set; }
        /// <summary>
        /// Gets or sets the type of the aftersale.
        /// </summary>
        /// <value>The type of the aftersale.</value>
        public string aftersale_type { get; set; }
        /// <summary>
        /// Gets or sets the pay_method.
        /// </summary>
        /// <value>The pay_method.</value>
        public string pay_method { get; set; }
        /// <summary>
        /// Gets or sets the refund_money.
        /// </summary>
        /// <value>The refund_money.</value>
        public double refund_money { get; set; }

        /// <summary>
        /// Gets or sets the name of the member.
        /// </summary>
        /// <value>The name of the member.</value>
        public string member_name { get; set; }
        /// <summary>
        /// Gets or sets the member_mobile.
        /// </summary>
        /// <value>The member_mobile.</value>
        public string member_mobile { get; set; }
        /// <summary>
        /// Gets or sets the check_op.
        /// </summary>
        /// <value>The check_op.</value>
        public string check_op { get; set; }
        /// <summary>
        /// Gets or sets the quality_inspection_op.
        /// </summary>
        /// <value>The quality_inspection_op.</value>
        public string quality_inspection_op { get; set; }
        /// <summary>
        /// Gets or sets the refund_op.
        /// </summary>
        /// <value>The refund_op.</value>
        public string refund_op { get; set; }
        /// <summary>
        /// Gets or sets the apply_time.
        /// </summary>
        /// <value>The apply_time.</value>
        [JsonConverter(typeof(JsonDateTimeFormat))]
        public DateTime apply_time { get; set; }
        /// <summary>
        /// Gets or sets the check_time.
        /// </summary>
        /// <value>The check_time.</value>
        [JsonConverter(typeof(JsonDateTimeFormat))]
        public DateTime check_time { get; set; }
        /// <summary>
        /// Gets or sets the quality_inspection_time.
        /// </summary>
        /// <value>The quality_inspection_time.</value>
        [JsonConverter(typeof(JsonDateTimeFormat))]
        public DateTime quality_inspection_time { get; set; }
        /// <summary>
        /// Gets or sets the refund_time.
        /// </summary>
        /// <value>The refund_time.</value>
        [JsonConverter(typeof(JsonDateTimeFormat))]
        public DateTime refund_time { get; set; }
        /// <summary>
        /// Gets or sets the aftersale_time.
        /// </summary>
        /// <value>The aftersale_time.</value>
        [JsonConverter(typeof(JsonDateTimeFormat))]
        public DateTime aftersale_time { get; set; }

        /// <summary>
        /// The dictionary starts empty rather than null, so a fresh instance or JSON without
        /// aftersale_items can be enumerated straight away. The string keys are kept exactly as
        /// deserialized.
        /// </summary>
        private Dictionary<string, BoAfterSalesOrderItem> _aftersale_items = new Dictionary<string, BoAfterSalesOrderItem>();
        /// <summary>
        /// Gets or sets the aftersale_items.
        /// </summary>
        /// <value>The aftersale_items.</value>
        public Dictionary<string, BoAfterSalesOrderItem> aftersale_items
        {
            get
            {
                return _aftersale_items;
            }
            set
            {
                // There is no null guard here, unlike BoGood.products. Assigning null, including
                // an explicit JSON null, leaves aftersale_items null.
                _aftersale_items = value;
            }
        }
    }
}
