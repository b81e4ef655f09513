/*
 * Static helpers that convert loosely typed values into dates, numbers, strings and byte buffers,
 * and format durations, transfer speeds and server error codes. The methods are independent and
 * share no state. The parsing and number methods return a fallback instead of throwing on bad
 * input: the 1900-01-01 sentinel, DateTime.MinValue, 0 or a caller-supplied default. The struct
 * marshaling helpers are the exception. The two string-to-date parsers rely on format constants
 * from JalnoRoConst and reshape their input until it matches one of those formats.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Net.Http.Headers;

namespace jalnoRo.Common
{
    public class ConvertHelper
    {
        /// <summary>
        /// Parses the object's trimmed ToString() with current-culture rules; null or unparsable
        /// input yields the 1900-01-01 sentinel, so callers cannot tell missing input from that
        /// date.
        /// </summary>
        public static string ToShortDateString(Object dt)
        {
            DateTime dtmp = Convert.ToDateTime("1900-01-01");
            if (dt != null)
            {
                bool success = DateTime.TryParse(dt.ToString().Trim(), out dtmp);
                // TryParse leaves DateTime.MinValue in dtmp when it fails, so the sentinel has to
                // be restored here.
                if (!success)
                {
                    dtmp = Convert.ToDateTime("1900-01-01");
                }
            }

            return dtmp.ToString("yyyy-MM-dd");
        }
        /// <summary>
        /// Null maps to the same 1900-01-01 sentinel as the object overload.
        /// </summary>
        public static string ToShortDateString(DateTime? dt)
        {
            var strFomatter = "yyyy-MM-dd";
            string strDate = string.Empty;
            if (dt.HasValue)
            {
                strDate = dt.Value.ToString(strFomatter);
            }
            else
            {
                var dtTmp = new DateTime(1900, 1, 1);
                strDate = dtTmp.ToString(strFomatter);
            }
            return strDate;
        }

        /// <summary>
        /// Uses the same null handling as ToShortDateString and adds a 24-hour time part, so null
        /// gives "1900-01-01 00:00:00".
        /// </summary>
        public static string ToLongDateString(DateTime? dt)
        {
            var strFomatter = "yyyy-MM-dd HH:mm:ss";
            string strDate = string.Empty;
            if (dt.HasValue)
            {
                strDate = dt.Value.ToString(strFomatter);
            }
            else
            {
                var dtTmp = new DateTime(1900, 1, 1);
                strDate = dtTmp.ToString(strFomatter);
            }
            return strDate;
        }

        /// <summary>
        /// Parses like the object overload of ToShortDateString, with the same 1900-01-01 fallback,
        /// but returns the DateTime itself.
        /// </summary>
        public static DateTime ToDateTime(Object dt)
        {
            DateTime dtmp = Convert.ToDateTime("1900-1-1");
            if (dt != null)
            {
                bool success = DateTime.TryParse(dt.ToString().Trim(), out dtmp);
                if (!success)
                {
                    dtmp = Convert.ToDateTime("1900-1-1");
                }
            }

            return dtmp;
        }


        /// <summary>
        /// The zzz part is the local offset for Local and Unspecified values and +00:00 for Utc
        /// ones; the null sentinel is Unspecified, so it gets the local offset.
        /// </summary>
        public static string ToIsoDateString(DateTime? dt)
        {
            var strFomatter = "yyyy-MM-ddTHH:mm:sszzz";// Iso 8601
            string strDate = string.Empty;
            if (dt.HasValue)
            {
                strDate = dt.Value.ToString(strFomatter);
            }
            else
            {
                var dtTmp = new DateTime(1900, 1, 1);
                strDate = dtTmp.ToString(strFomatter);
            }
            return strDate;
        }

        /// <summary>
        /// Parses the compact JalnoRoConst.KIsoDateString form with or without an offset; null,
        /// empty or malformed input returns DateTime.MinValue instead of throwing.
        /// </summary>
        public static DateTime ISO8601BackToDateTime(string dateStr)
        {
            DateTime datetime = DateTime.MinValue;
            try
            {

                if (string.IsNullOrEmpty(dateStr))
                {
                    return datetime;
                }
                // The offset starts at the last '+', or otherwise at the last '-'; the compact
                // date contains no dashes, so any '-' found here belongs to a negative offset.
                int end = dateStr.LastIndexOf("+");
                end = end == -1 ? dateStr.LastIndexOf("-") : end;
                if (end > 0)
                {
                    // The zzz specifier needs hh:mm, so an hour-only offset is padded, for example
                    // "+08" becomes "+08:00".
                    if (!(dateStr.Substring(end).Contains(":")))
                    {
                        dateStr = dateStr + ":00";
                    }
                    datetime = DateTime.ParseExact(dateStr, JalnoRoConst.KIsoDateString, System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    datetime = DateTime.ParseExact(dateStr, JalnoRoConst.KIsoDateStringNoTz, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex)
            {
                datetime = DateTime.MinValue;
            }
            return datetime;
        }


        public static DateTime BackToDateTime(string dateStr)
        {
            DateTime datetime = DateTime.MinValue;
            try
            {
                // Accepts both 'T' and space separators by turning 'T' into a space before
                // matching the space-based formats.
                dateStr = dateStr.Replace("T", " ");
                int end = dateStr.LastIndexOf("+");
                end = end == -1 ? dateStr.LastIndexOf("-") : end;
                // The sign must come after the first ':' so that date dashes are not taken as an
                // offset. In "yyyy-MM-dd HH:mm:ss" the last '-' is at index 7 and the first ':' is
                // at 13, so the no-offset format is used.
                if (end > 0 && end > dateStr.IndexOf(":"))
                {
                    if (!(dateStr.Substring(end).Contains(":")))
                    {
                        dateStr = dateStr + ":00";
                    }
                    datetime = DateTime.ParseExact(dateStr, JalnoRoConst.KDateFormatGTZ, System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    datetime = DateTime.ParseExact(dateStr, JalnoRoConst.KDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex)
            {
                // Null input throws on Replace and also ends up here, giving DateTime.MinValue.
                datetime = DateTime.MinValue;
            }
            return datetime;
        }

        /// <summary>
        /// Returns seconds since the Unix epoch, with fractional seconds truncated by the cast;
        /// values whose year is before 1970 return 0.
        /// </summary>
        public static UInt64 ToTimestamp(DateTime dt)
        {
            UInt64 ret = 0;
            if (dt.Year < 1970)
            {
                return ret;
            }
            // Utc values pass through unchanged; Local and Unspecified values are treated as local
            // time and converted.
            var dtUTC = dt.Kind == DateTimeKind.Utc ? dt : TimeZoneInfo.ConvertTimeToUtc(dt, TimeZoneInfo.Local);
            DateTime dtStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            ret = (UInt64)(dtUTC - dtStart).TotalSeconds;
            return ret;
        }

        /// <summary>
        /// Null or unparsable text yields defValue; for example " 42 " gives 42 and "4.2" gives
        /// defValue.
        /// </summary>
        public static Int32 ToInt32(Object str, Int32 defValue = 0)
        {
            Int32 returnValue = defValue;
            if (str != null)
            {
                bool success = Int32.TryParse(str.ToString().Trim(), out returnValue);
                if (!success)
                {
                    // TryParse zeroes its output on failure, so defValue must be assigned again.
                    returnValue = defValue;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Current-culture parse of the trimmed text; null or unparsable input gives 0.
        /// </summary>
        public static double ToDouble(Object str)
        {
            double returnValue = 0;
            if (str != null)
            {
                bool success = double.TryParse(str.ToString().Trim(), out returnValue);
                if (!success)
                {
                    returnValue = 0;
                }
            }

            return returnValue;
        }

        public static decimal ToDecimal(Object str)
        {
            // new decimal() is 0, so null input also returns 0.
            decimal returnValue = new decimal();
            if (str != null)
            {
                bool success = decimal.TryParse(str.ToString().Trim(), out returnValue);
                if (!success)
                {
                    returnValue = 0;
                }
            }

            return returnValue;
        }

        //字节数组到结构体
        public static object ByteToStruct(byte[] bytes, Type type)
        {
            // Copies the first SizeOf(type) bytes into unmanaged memory and marshals them as the
            // given type; a shorter array returns null, and any trailing bytes are ignored.
            int size = Marshal.SizeOf(type);
            if (size > bytes.Length)
            {
                return null;
            }
            IntPtr structPtr = Marshal.AllocHGlobal(size);
            Marshal.Copy(bytes, 0, structPtr, size);
            object obj = Marshal.PtrToStructure(structPtr, type);
            Marshal.FreeHGlobal(structPtr);
            return obj;
        }

        /// <summary>
        /// The regex removes runs of characters outside its character class, and the rest is parsed
        /// as a double. Convert.ToInt32 then rounds half to even, so "12.6" gives 13 and "2.5"
        /// gives 2. Null, unparsable or out-of-range values return 0, because the overflow
        /// exception is caught.
        /// </summary>
        public static Int32 GetIntegerId(string strId)
        {
            Int32 intId = 0;
            try
            {
                //Remove strange code, only digit and dot remained.
                string strIdFirstInt = Regex.Replace((strId ?? ""), @"[^(-?\d+(.\d)*)]+", "");
                double doubleId;
                if (double.TryParse(strIdFirstInt, out doubleId))
                {
                    intId = Convert.ToInt32(doubleId);
                }
            }
            catch
            {

            }

            return intId;
        }

        //结构体到字节数组
        public static byte[] GetBytesFromStruct(object data)
        {
            // Marshals the value into a newly allocated unmanaged buffer and copies it back out;
            // fDeleteOld is false because that buffer holds no earlier structure.
            int datasize = Marshal.SizeOf(data);
            byte[] arry = new byte[datasize];
            IntPtr i = IntPtr.Zero;
            try
            {
                i = Marshal.AllocHGlobal(datasize);
                Marshal.StructureToPtr(data, i, false);
                Marshal.Copy(i, arry, 0, datasize);
            }
            finally
            {
                // Runs even when marshaling throws, so the unmanaged buffer is released on every
                // path.
                Marshal.FreeHGlobal(i);
            }
            return arry;
        }

        /// <summary>
        /// Formats a signed second count as hours, minutes and seconds with prime marks, and hours
        /// do not wrap at 24. For example, -3725 gives "-01:02′05″".
        /// </summary>
        public static string GetRunTimeUnit(long unitSceonds)
        {
            bool isMinus = false;
            if (unitSceonds < 0)
            {
                isMinus = true;
                // long.MinValue has no positive counterpart, so Math.Abs throws OverflowException
                // for it.
                unitSceonds = Math.Abs(unitSceonds);
            }
            int seconds = (int)(unitSceonds % 60);
            int minuts = (int)((unitSceonds / 60) % 60);
            int hours = (int)(unitSceonds / 3600);
            return $"{(isMinus ? "-" : "")}{hours:00}:{minuts:00}′{seconds:00}″";

        }

        /// <summary>
        /// Minutes are omitted when zero unless there are no hours, so 0 gives "0min", 120 gives
        /// "2h" and 125 gives "2h5min".
        /// </summary>
        public static string GetRunTimeMinute(long minute)
        {
            int minutes = (int)(minute % 60);
            int hours = (int)(minute / 60);

            System.Text.StringBuilder strB = new StringBuilder();
            if(hours > 0)
            {
                strB.Append(hours).Append("h");
            }
            if(minutes > 0 || hours <= 0)
            {
                strB.Append(minutes).Append("min");
            }
            return strB.ToString();
        }


        /// <summary>
        /// Unlike GetRunTimeMinute, every zero part is dropped, so 0 gives an empty string; 3661
        /// gives "1h1min1s" and 3600 gives "1h".
        /// </summary>
        public static string GetRunTimSecond(long seconds)
        {
            int leftSecond = (int)(seconds % 60);
            int leftMin = (int)(seconds / 60);
            int minutes = leftMin % 60;
            int hours = leftMin / 60;

            System.Text.StringBuilder strB = new StringBuilder();
            if (hours > 0)
            {
                strB.Append(hours).Append("h");
            }
            if (minutes > 0)
            {
                strB.Append(minutes).Append("min");
            }
            if(leftSecond > 0)
            {
                strB.Append(leftSecond).Append("s");
            }
            return strB.ToString();
        }


        /// <summary>
        /// Picks the largest binary unit that the value strictly exceeds and formats with at most
        /// two decimals. For example, 1536 gives "1.5" with Kb/s, while exactly 1024 stays "1024"
        /// with b/s.
        /// </summary>
        public static string CalculateSpeed(int speed, out string unit)
        {
            unit = "b/s";
            if (speed > (1 << 30))
            {
                double tmp = speed / (double)(1 << 30);
                unit = "Gb/s";
                return tmp.ToString("0.##");
            }
            if (speed > (1 << 20))
            {
                unit = "Mb/s";
                double tmp = speed / (double)(1 << 20);
                return tmp.ToString("0.##");
            }
            if (speed > 1024)
            {
                unit = "Kb/s";
                return (speed / 1024.0).ToString("0.##");
            }
            return speed.ToString();
        }


        /// <summary>
        /// Maps numeric server errors onto EErrorCode; any code not listed, and 10001 explicitly,
        /// yields Failure.
        /// </summary>
        public static EnumFiles.EErrorCode FromServerCode(int severError)
        {
            EnumFiles.EErrorCode err = EnumFiles.EErrorCode.Failure;
            switch (severError)
            {
                case 10000://客户端出入参错误
                    err = EnumFiles.EErrorCode.InputError;
                    break;

                case 10001://修改数据库失败
                    err = EnumFiles.EErrorCode.Failure; 
                    break;
                case 10002://S2000 服务器线程修改表/文件失败
                    err = EnumFiles.EErrorCode.UpdaterError; 
                    break;

                case 10006://用户名与密码不匹配
                    err = EnumFiles.EErrorCode.PasswordNotMatch;
                    break;

                case 10008://数据库异常
                    err = EnumFiles.EErrorCode.Exception; 
                    break;

                case 10010: //记录/记录集不存在
                    err = EnumFiles.EErrorCode.DataNotExists;
                    break;


                case 10014://通讯错误
                    err = EnumFiles.EErrorCode.CommunicateFail; 
                    break;

                case 10016://kNPS数据表异常
                    err = EnumFiles.EErrorCode.KNpsDataError;
                    break;

                case 10017: //kNPS服务状态异常；
                    err = EnumFiles.EErrorCode.KNpsServiceDown;
                    break;
            }

            return err;
        }
    }
}
