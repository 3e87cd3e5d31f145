/*
 * Helpers for building signed parameter sets. One merges two parameter dictionaries into a new
 * one; the other computes a two-round, upper-case MD5 signature over key/value pairs that are
 * already sorted.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Biz.FenvoRa.Util
{
    /// <summary>
    /// 公共方法
    /// </summary>
    public class PublicFunctions
    {
        /// <summary>
        /// 合并两个字典，返回新字典。
        /// </summary>
        /// <param name="first">The first.</param>
        /// <param name="second">The second.</param>
        /// <returns>Dictionary&lt;System.String, System.String&gt;.</returns>
        public static Dictionary<string, string> ConcatNewDictionary(Dictionary<string, string> first, Dictionary<string, string> second)
        {
            var result = new Dictionary<string, string>(first);
            foreach (var item in second)
            {
                // Add, not the indexer, so a key present in both dictionaries throws
                // ArgumentException instead of one value replacing the other.
                result.Add(item.Key, item.Value);
            }
            return result;
        }

        /// <summary>
        /// 商派签名：UPPER(MD5(UPPER(MD5(k1v1k2v2...)) + 私钥))，参数须已按键排序。
        /// </summary>
        /// <param name="privateKey">The private key.</param>
        /// <param name="sortedParams">The sorted parameters.</param>
        /// <returns>System.String.</returns>
        public static string getSign(string privateKey, List<KeyValuePair<string, string>> sortedParams)
        {
            var sb = new StringBuilder();
            foreach (var item in sortedParams)
            {
                // Keys and values are joined with no separator, in the order given, so
                // [(a,1),(b,2)] gives "a1b2"; the caller's sort order decides the signature.
                sb.Append(item.Key).Append(item.Value);
            }
            // The private key is appended to the inner digest's 32-character hex text, and that
            // combined text is hashed again.
            return Md5Upper(Md5Upper(sb.ToString()) + privateKey);
        }

        private static string Md5Upper(string text)
        {
            // Hashes the UTF-8 bytes; Convert.ToHexString writes upper-case hex, 32 characters for
            // the 16-byte MD5 digest.
            return System.Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }
}
