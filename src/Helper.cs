/*
 * Groups the program's support tasks: setting or clearing its entry under the per-user Run
 * registry key, checking an update page and opening the link it gives, testing whether an address
 * can be reached, and changing one appSettings value in the program's config file. Network access
 * goes through NetHelper.GetHTMLByUrl. File paths are built from GetAppPath, which ensures a
 * trailing backslash so that file names can be appended directly.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using System.Xml;
using System;
using System.Net;

namespace DotnetWeather
{
    public class Helper
    {
        /// <summary>
        /// 写入注册表 开机自动运行
        /// </summary>
        /// <param name="keyName"></param>
        /// <param name="filePath"></param>
        public static void WriteRegistry(string keyName, string filePath)
        {
            // When autorun is off, the entry is overwritten with an empty string rather than
            // deleted, so the Run value remains with no command.
            if (ConstVar.autorun)
            {
                _WriteRegistry(keyName, filePath);
            }
            else
            {
                _WriteRegistry(keyName, "");
            }
        }

        private static void _WriteRegistry(string keyName, string filePath)
        {
            // Every failure is swallowed, so callers get no sign of whether the value was written.
            try
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                // OpenSubKey returns null when the key does not exist, so the key is created
                // before it is written.
                if (key == null)
                {
                    try
                    {
                        key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
                    }
                    catch (Exception)
                    {

                    }
                }

                if (key != null)
                {
                    key.SetValue(keyName, filePath);
                    key.Close();
                }
            }
            catch
            { }
        }
        /// <summary>
        /// 检查版本更新
        /// </summary>
        public static void CheckUpdateAvailable(bool isNew)
        {
            string url = ConstVar.getDotnetUrl();
            if (isNew)
            {
                url = ConstVar.getDotnetUrl2();
            }
            string HTML = NetHelper.GetHTMLByUrl(url);
            // The response is expected as "date$text". A response without '$' throws
            // IndexOutOfRangeException, and an unparsable first part throws FormatException.
            string[] ss = HTML.Split('$');
            DateTime datetime = DateTime.Now;
            DateTime dt = DateTime.Parse(ss[0]);
            string msg = ss[1];
            // The message is acted on only once the current time is past the parsed date, and only
            // if it is an absolute http or https address.
            if (datetime > dt)
            {
                Uri pageUri;
                if (msg != ""
                    && Uri.TryCreate(msg.Trim(), UriKind.Absolute, out pageUri)
                    && (pageUri.Scheme == Uri.UriSchemeHttp || pageUri.Scheme == Uri.UriSchemeHttps))
                {
                    System.Diagnostics.Process.Start("iexplore.exe", pageUri.AbsoluteUri);
                }
            }
        }
        /// <summary>
        /// 检查是否可以访问
        /// </summary>
        /// <returns></returns>
        public static bool IsWebAvailable()
        {
            string url = ConstVar.getDotnetUrl();
            return IsWebAvailable(url);
        }

        public static bool IsWebAvailable(string webResourceAddress)
        {
            // Only WebException is turned into false; other exceptions from building or sending
            // the request reach the caller.
            bool isOk = true;
            try
            {
                NetHelper.GetHTMLByUrl(webResourceAddress);
                isOk = true;
            }
            catch (WebException)
            {
                isOk = false;
            }
            return isOk;
        }

        /// <summary>
        /// 得到根目录
        /// </summary>
        /// <returns></returns>
        public static string GetAppPath()
        {
            string path = AppDomain.CurrentDomain.BaseDirectory;
            if (!path.EndsWith("\\")) path += "\\";
            return path;
        }
        /// <summary>
        /// 得到文件路径
        /// </summary>
        /// <returns></returns>
        public static string GetExe()
        {
            return GetAppPath() + "DotnetWeather.exe";
        }
        /// <summary>
        /// 写入config文件
        /// </summary>
        public static void WriteConfig(string key, string value)
        {
            string rootPath = GetAppPath();
            string configFilePath = rootPath + "DotnetWeather.exe.config";
            XmlDocument doc = new XmlDocument();
            doc.Load(configFilePath);
            // If the file lacks a configuration or appSettings element, this line throws
            // NullReferenceException.
            foreach (XmlNode xn in doc["configuration"]["appSettings"].ChildNodes)
            {
                if (xn.Name == "add")
                {
                    // The stored key is lowercased before comparison, so a caller's key containing
                    // capitals never matches. Only the first match is changed, and if nothing
                    // matches, the file is saved unchanged with no entry added.
                    if (xn.Attributes["key"].Value.ToLower() == key)
                    {
                        xn.Attributes["value"].Value = value;
                        break;
                    }
                }
            }
            doc.Save(configFilePath);
        }
    }
}
