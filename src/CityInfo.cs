/*
 * Looks up the caller's IP and location by fetching the configured IP address page, decoded as
 * gb2312, and turning it into a CityInfo. The response is treated as space-separated text, with
 * tabs first turned into spaces, and the tokens at positions 1 to 6 fill the six fields in order.
 * Network errors from the fetch are not caught here.
 */
using System;

namespace DotnetWeather
{
    public class CityInfo
    {
        /// <summary>
        /// Every field starts as an empty string, so a short response leaves the unfilled fields
        /// empty rather than null.
        /// </summary>
        public string Ip1 = "";
        public string Ip2 = "";
        public string Country = "";
        public string Province = "";
        public string City = "";
        public string LinkType = "";
    }
    ////////////////////////////////////////////////////////////////
    public static class CityHelper
    {
        static string _GetIPAndAddress()
        {
            return NetHelper.GetHTMLByUrl(ConstVar.ipUrl, "gb2312");
        }
        /// <summary>
        /// 得到信息
        /// </summary>
        /// <returns></returns>
        public static CityInfo GetWebCity()
        {
            CityInfo cityinfo = new CityInfo();

            string strs = _GetIPAndAddress();
            strs = strs.Replace("\t", " ");
            // Repeated separators give empty tokens. For example, "a  b" splits into "a", "", "b",
            // which shifts every later field by one.
            string[] s = strs.Split(' ');
            int len = s.Length;
            for (int idx = 0; idx < len; idx++)
            {
                // Only indexes 1 to 6 are assigned, so token 0 and any token past 6 are ignored;
                // with fewer than seven tokens the remaining fields keep their empty values.
                switch (idx)
                {
                    #region
                    case 1:
                        cityinfo.Ip1 = s[1];
                        break;
                    case 2:
                        cityinfo.Ip2 = s[2];
                        break;
                    case 3:
                        cityinfo.Country = s[3];
                        break;
                    case 4:
                        cityinfo.Province = s[4];
                        break;
                    case 5:
                        cityinfo.City = s[5];
                        break;
                    case 6:
                        cityinfo.LinkType = s[6];
                        break;
                    default:
                        break;
                    #endregion
                }
            }
            return cityinfo;
        }
    }
}
