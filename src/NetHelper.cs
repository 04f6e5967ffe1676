using System.Net;
using System.IO;
using System.Text;

namespace DotnetWeather
{
    class NetHelper
    {
        /// <summary>
        /// 得到url对应的html
        /// 使用默认utf8编码
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetHTMLByUrl(string url)
        {
            return GetHTMLByUrl(url, "");
        }
        /// <summary>
        /// 根据url和编码得到html内容
        /// </summary>
        /// <param name="url"></param>
        /// <param name="encode"></param>
        /// <returns></returns>
        public static string GetHTMLByUrl(string url, string encode)
        {
            string content = "";
            Encoding encoding = null;

            // An empty encoding name means UTF-8; any other name goes to Encoding.GetEncoding,
            // which throws for names it does not know.
            if (encode == "")
            {
                encoding = Encoding.UTF8;
            }
            else
            {
                encoding = Encoding.GetEncoding(encode);
            }

            WebRequest wReq = WebRequest.Create(url);
            wReq.Credentials = CredentialCache.DefaultCredentials;
            // The cast assumes an HTTP or HTTPS address; network and HTTP errors surface as
            // WebException. The response, stream and reader are closed once read, so the
            // connection goes back for the next request.
            using (HttpWebResponse wResp = (HttpWebResponse)wReq.GetResponse())
            using (Stream dataStream = wResp.GetResponseStream())
            using (StreamReader reader = new StreamReader(dataStream, encoding))
            {
                content = reader.ReadToEnd();
            }

            return content;
        }

    }
}
