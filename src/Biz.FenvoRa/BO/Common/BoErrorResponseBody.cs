namespace Biz.FenvoRa.BO.Common
{
    /// <summary>
    /// Class BoErrorResponseBody.
    /// </summary>
    public class BoErrorResponseBody
    {
        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        /// <value>The code.</value>
        public string code { get; set; }
        /// <summary>
        /// Gets or sets the MSG.
        /// </summary>
        /// <value>The MSG.</value>
        public string msg { get; set; }
        /// <summary>
        /// Gets or sets the sub_MSG.
        /// </summary>
        /// <value>The sub_MSG.</value>
        public string sub_msg { get; set; }
    }
}
