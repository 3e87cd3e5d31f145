/*
 * Sends string parameters as a UTF-8 form POST and hands back the open response, which the caller
 * must read and dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Biz.FenvoRa.Util
{
    /// <summary>
    /// HTTP请求
    /// </summary>
    public class HttpRequestHelper
    {
        /// <summary>
        /// 以 application/x-www-form-urlencoded（UTF-8）方式 POST 参数，返回响应。
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>HttpWebResponse.</returns>
        public static HttpWebResponse CreatePostHttpResponse(string url, IDictionary<string, string> parameters)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            // Each key and value is percent-escaped, and a null value is sent empty, so {"a b":
            // "x&y", "c": null} becomes "a%20b=x%26y&c=".
            string form = string.Join("&", parameters.Select(c => Uri.EscapeDataString(c.Key) + "=" + Uri.EscapeDataString(c.Value ?? string.Empty)));
            byte[] data = Encoding.UTF8.GetBytes(form);
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            // HttpWebRequest reports an error status such as 404 or 500 as a WebException rather
            // than returning the response.
            return (HttpWebResponse)request.GetResponse();
        }
    }
}
