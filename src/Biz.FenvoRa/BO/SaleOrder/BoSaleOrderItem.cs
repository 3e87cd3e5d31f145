namespace Biz.FenvoRa.BO.SaleOrder
{
    /// <summary>
    /// Class BoSaleOrderItem.
    /// </summary>
    public class BoSaleOrderItem
    {
        /// <summary>
        /// The table name is static and ignored by JSON. The numeric fields are non-nullable: a
        /// JSON null throws, and an absent key leaves 0. item_id is an int while system_id is text.
        /// Instances live in BoSaleOrder.sale_items under string keys.
        /// </summary>
        public static readonly string TABLE_NAME = "SM_MID_SALEORDER_ITEM_1";
        /// <summary>
        /// Gets or sets the system_id.
        /// </summary>
        /// <value>The system_id.</value>
        public string system_id { get; set; }
        /// <summary>
        /// Gets or sets the bn.
        /// </summary>
        /// <value>The bn.</value>
        public string bn { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string name { get; set; }
       /// <summary>
        /// Gets or sets the name of the spec.
        /// </summary>
        /// <value>The name of the spec.</value>
        public string spec_name { get; set; }
        /// <summary>
        /// Gets or sets the price.
        /// </summary>
        /// <value>The price.</value>
        public double price { get; set; }
        /// <summary>
        /// Gets or sets the nums.
        /// </summary>
        /// <value>The nums.</value>
        public int nums { get; set; }
        /// <summary>
        /// Gets or sets the PMT_price.
        /// </summary>
        /// <value>The PMT_price.</value>
        public double pmt_price { get; set; }
        /// <summary>
        /// Gets or sets the sale_price.
        /// </summary>
        /// <value>The sale_price.</value>
        public double sale_price { get; set; }
        /// <summary>
        /// Gets or sets the apportion_pmt.
        /// </summary>
        /// <value>The apportion_pmt.</value>
        public double apportion_pmt { get; set; }
        /// <summary>
        /// Gets or sets the sales_amount.
        /// </summary>
        /// <value>The sales_amount.</value>
        public double sales_amount { get; set; }
        /// <summary>
        /// Gets or sets the type of the item.
        /// </summary>
        /// <value>The type of the item.</value>
        public string item_type { get; set; }
        /// <summary>
        /// Gets or sets the item_id.
        /// </summary>
        /// <value>The item_id.</value>
        public int item_id { get; set; }
    }
}
