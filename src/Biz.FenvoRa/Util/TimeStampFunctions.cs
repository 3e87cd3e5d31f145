using System;

namespace Biz.FenvoRa.Util
{
    /// <summary>
    /// 时间戳
    /// </summary>
    public class TimeStampFunctions
    {
        /// <summary>
        /// Unix 时间戳（秒）：本地时间与UTC时间都换算成UTC。
        /// </summary>
        /// <param name="time">The time.</param>
        /// <returns>System.Int64.</returns>
        public static long GetUnixTimeStampWithSecond(DateTime time)
        {
            return new DateTimeOffset(time.ToUniversalTime()).ToUnixTimeSeconds();
        }
    }
}
