using Biz.FenvoRa.JsonNetExtend;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Biz.FenvoRa.BO.SaleOrder
{
    /// <summary>
    /// Class BoSaleOrder.
    /// </summary>
    public class BoSaleOrder
    {
        /// <summary>
        /// The table_name
        /// </summary>
        public static readonly string TABLE_NAME = "SM_MID_SALEORDER_MAIN";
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
        /// Gets or sets the sale_no.
        /// </summary>
        /// <value>The sale_no.</value>
        public string sale_no { get; set; }
        /// <summary>
        /// Gets or sets the order_no.
        /// </summary>
        /// <value>The order_no.</value>
        public string order_no { get; set; }
        /// <summary>
        /// Gets or sets the name of the member.
        /// </summary>
        /// <value>The name of the member.</value>
        public string member_name { get; set; }
        /// <summary>
        /// Gets or sets the name of the logi.
        /// </summary>
        /// <value>The name of the logi.</value>
        public string logi_name { get; set; }
        /// <summary>
        /// Gets or sets the logi_no.
        /// </summary>
        /// <value>The logi_no.</value>
        public string logi_no { get; set; }
        /// <summary>
        /// Gets or sets the pay_method.
        /// </summary>
        /// <value>The pay_method.</value>
        public string pay_method { get; set; }
        /// <summary>
        /// Gets or sets the sale_amount.
        /// </summary>
        /// <value>The sale_amount.</value>
        public double sale_amount { get; set; }
        /// <summary>
        /// Gets or sets the PMT_amount.
        /// </summary>
        /// <value>The PMT_amount.</value>
        public double pmt_amount { get; set; }
        /// <summary>
        /// Gets or sets the goods_amount.
        /// </summary>
        /// <value>The goods_amount.</value>
        public double goods_amount { get; set; }
        /// <summary>
        /// Gets or sets the freight_amount.
        /// </summary>
        /// <value>The freight_amount.</value>
        public double freight_amount { get; set; }
        /// <summary>
        /// Gets or sets the additional_amount.
        /// </summary>
        /// <value>The additional_amount.</value>
        public double additional_amount { get; set; }
        /// <summary>
        /// Gets or sets the has_tax.
        /// </summary>
        /// <value>The has_tax.</value>
        public string has_tax { get; set; }
        /// <summary>
        /// Gets or sets the order_check_op.
        /// </summary>
        /// <value>The order_check_op.</value>
        public string order_check_op { get; set; }        

        /// <summary>
        /// Gets or sets the sale_time.
        /// </summary>
        /// <value>The sale_time.</value>
        [JsonConverter(typeof(JsonDateTimeFormat))]
        public DateTime sale_time { get; set; }
        /// <summary>
        /// Gets or sets the order_create_time.
        /// </summary>
        /// <value>The order_create_time.</value>
        [JsonConverter(typeof(JsonDateTimeFormat))]
        public DateTime order_create_time { get; set; }
        /// <summary>
        /// Gets or sets the pay_time.
        /// </summary>
        /// <value>The pay_time.</value>
        [JsonConverter(typeof(JsonDateTimeFormat))]
        public DateTime pay_time { get; set; }
        /// <summary>
        /// Gets or sets the order_check_time.
        /// </summary>
        /// <value>The order_check_time.</value>
        [JsonConverter(typeof(JsonDateTimeFormat))]
        public DateTime order_check_time { get; set; }

        /// <summary>
        /// Gets or sets the delivery_no.
        /// </summary>
        /// <value>The delivery_no.</value>
        public string delivery_no { get; set; }
        /// <summary>
        /// Gets or sets the ship_time.
        /// </summary>
        /// <value>The ship_time.</value>
        [JsonConverter(typeof(JsonDateTimeFormat))]
        public DateTime ship_time { get; set; }
        /// <summary>
        /// Gets or sets the name of the branch.
        /// </summary>
        /// <value>The name of the branch.</value>
        public string branch_name { get; set; }
        /// <summary>
        /// Gets or sets the consignee.
        /// </summary>
        /// <value>The consignee.</value>
        public string consignee { get; set; }
        /// <summary>
        /// Gets or sets the consignee_area.
        /// </summary>
        /// <value>The consignee_area.</value>
        public string consignee_area { get; set; }
        /// <summary>
        /// Gets or sets the consignee_addr.
        /// </summary>
        /// <value>The consignee_addr.</value>
        public string consignee_addr { get; set; }
        /// <summary>
        /// Gets or sets the consignee_zip.
        /// </summary>
        /// <value>The consignee_zip.</value>
        public string consignee_zip { get; set; }
        /// <summary>
        /// Gets or sets the consignee_tel.
        /// </summary>
        /// <value>The consignee_tel.</value>
        public string consignee_tel { get; set; }
        /// <summary>
        /// Gets or sets the consignee_email.
        /// </summary>
        /// <value>The consignee_email.</value>
        public string consignee_email { get; set; }
        /// <summary>
        /// Gets or sets the consignee_mobile.
        /// </summary>
        /// <value>The consignee_mobile.</value>
        public string consignee_mobile { get; set; }
        /// <summary>
        /// Gets or sets the weight.
        /// </summary>
        /// <value>The weight.</value>
        public string weight { get; set; }
        /// <summary>
        /// Gets or sets the delivery_cost_actual.
        /// </summary>
        /// <value>The delivery_cost_actual.</value>
        public double delivery_cost_actual { get; set; }
        /// <summary>
        /// Gets or sets the order_memo.
        /// </summary>
        /// <value>The order_memo.</value>
        public string order_memo { get; set; }
        /// <summary>
        /// Gets or sets the tax_title.
        /// </summary>
        /// <value>The tax_title.</value>
        public string tax_title { get; set; }

        /// <summary>
        /// Gets or sets the sale_items.
        /// </summary>
        /// <value>The sale_items.</value>
        public Dictionary<string,BoSaleOrderItem> sale_items { get; set; }
    }
}
