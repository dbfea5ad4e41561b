/*
 * Converts between millisecond Unix-epoch timestamps and DateTime. One method adds the
 * milliseconds to the epoch and returns local time; the other converts to UTC and returns whole
 * milliseconds since the epoch, truncated by the long cast.
 */
using System;

    public class TimeUtils
    {
        /// <summary>
        /// Javaタイムスタンプ（≒Unixタイムスタンプ、ミリ秒版）を.netのDataTimeに変換
        /// ローカル時間で返す
        /// </summary>
        /// <param name="javaTimeStamp"></param>
        /// <returns></returns>
        public static DateTime JavaTimeStampToDateTime(long javaTimeStamp)
        {
            System.DateTime dt = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
            // The epoch value has Kind Unspecified, which ToLocalTime treats as UTC.
            dt = dt.AddMilliseconds(javaTimeStamp).ToLocalTime();
            return dt;
        }

        /// <summary>
        /// DataTime型から、Javaタイムスタンプ（≒Unixタイムスタンプ、ミリ秒版）に変換
        /// ローカル時間を入れる
        /// </summary>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public static long DateTimeToJavaTimestamp(System.DateTime datetime)
        {
            // ミリ秒で返す
            return (long)((datetime.ToUniversalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds * 1000);
        }
    }
