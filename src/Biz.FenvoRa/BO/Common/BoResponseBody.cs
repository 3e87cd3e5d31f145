namespace Biz.FenvoRa.BO.Common
{
    /// <summary>
    /// Class BoResponseBody.
    /// </summary>
    public class BoResponseBody
    {
        /// <summary>
        /// Gets or sets the rsp.
        /// </summary>
        /// <value>The rsp.</value>
        public string rsp { get; set; }
        /// <summary>
        /// Gets or sets the MSG.
        /// </summary>
        /// <value>The MSG.</value>
        public string msg { get; set; }
        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>The data.</value>
        public string data { get; set; }
    }
}
