namespace Biz.FenvoRa.BO.InOutStock
{
    /// <summary>
    /// Class BoInOutStockItems.
    /// </summary>
    public class BoInOutStockItems
    {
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
        /// Gets or sets the nums.
        /// </summary>
        /// <value>The nums.</value>
        public string nums { get; set; }
        /// <summary>
        /// Gets or sets the price.
        /// </summary>
        /// <value>The price.</value>
        public string price { get; set; }
    }
}
