namespace Biz.FenvoRa.BO.Common
{
    /// <summary>
    /// Class BoShopExSimpleResponseData.
    /// </summary>
    public class BoShopExSimpleResponseData
    {
        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        /// <value>The response.</value>
        public BoResponseBody response { get; set; }
        /// <summary>
        /// Gets or sets the error_response.
        /// </summary>
        /// <value>The error_response.</value>
        public BoErrorResponseBody error_response { get; set; }
    }

    /// <summary>
    /// 新定义Shopex通用返回对象
    /// </summary>
    /// <remarks>
    /// 增加提取通用属性，根据不同情况指定不同【对象集合类型】
    /// </remarks>
    public class BoShopExResponseData<T> where T : new()
    {
        /// <summary>
        /// Gets or sets the count.
        /// </summary>
        /// <value>The count.</value>
        public int count { get; set; }

        /// <summary>
        /// Gets or sets the lists.
        /// </summary>
        /// <value>The lists.</value>
        /// <remarks>
        /// 在shopex接口中，订单和售后返回对象名称为：lists
        /// </remarks>
        public T lists { get; set; }

        /// <summary>
        /// Gets or sets the list.
        /// </summary>
        /// <value>The list.</value>
        /// <remarks>
        /// 在shopex接口中，进销存返回对象名称为：list  
        /// </remarks>
        public T list { get; set; }
    }
}
