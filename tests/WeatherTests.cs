/*
 * Tests the form and the helper calls against local pages that Pages serves on the host and port
 * named in the configured URLs. Pages starts one HttpListener for the first URL it is given and
 * later only swaps the body stored for each path. The tests share static ConstVar state, the
 * config file and the HKCU Run key, so each test that changes one of them restores it at the end.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace DotnetWeather.Tests
{
    /// <summary>
    /// 在配置所指的127.0.0.1端口上提供测试自己的页面
    /// </summary>
    static class Pages
    {
        /// <summary>
        /// The dictionary is keyed by path alone, so a query string in a URL is ignored. The test
        /// thread and the listener thread both use it, hence the locks.
        /// </summary>
        static Dictionary<string, byte[]> served = new Dictionary<string, byte[]>();
        static HttpListener listener;

        public static void Serve(string url, string text, string encode = "utf-8")
        {
            Uri uri = new Uri(url);
            lock (served)
            {
                served[uri.AbsolutePath] = Encoding.GetEncoding(encode).GetBytes(text);
            }
            // Only the first URL's authority is registered as a prefix, so every later URL must
            // use the same host and port.
            if (listener != null)
            {
                return;
            }
            listener = new HttpListener();
            listener.Prefixes.Add(uri.GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    // The thread is a background thread, so this endless loop does not keep the
                    // test process alive.
                    HttpListenerContext context = listener.GetContext();
                    byte[] body;
                    lock (served)
                    {
                        served.TryGetValue(context.Request.Url.AbsolutePath, out body);
                    }
                    // An unknown path gets a 404 with an empty body.
                    context.Response.StatusCode = body == null ? 404 : 200;
                    // 像桩服务器一样以HTTP/1.0应答并关闭连接
                    context.Response.ProtocolVersion = HttpVersion.Version10;
                    context.Response.Close(body ?? new byte[0], true);
                }
            }) { IsBackground = true }.Start();
        }
    }

    public class WeatherTests
    {
        /// <summary>
        /// The fields are tab separated. The six after the first map in order to Ip1, Ip2, Country,
        /// Province, City and LinkType.
        /// </summary>
        const string Reply = "1\t58.30.0.0\t58.63.255.255\t中国\t北京\t北京\t电信";
        static string configFile = Helper.GetAppPath() + "DotnetWeather.exe.config";

        static string Setting(string key)
        {
            // A fresh OpenExeConfiguration reads the file from disk, so it sees writes made
            // through other objects.
            return ConfigurationManager.OpenExeConfiguration(Helper.GetExe()).AppSettings.Settings[key].Value;
        }

        static object RunValue()
        {
            return Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run").GetValue("DotnetWeather");
        }

        [Fact]
        public void MainForm_ShowsTheCityOnLoad()
        {
            // A notice with a far-future date is one that the update test expects to open nothing.
            Pages.Serve(ConstVar.getDotnetUrl(), "2999-01-01$http://localhost/later");
            Pages.Serve(ConstVar.ipUrl, Reply, "gb2312");
            using (MainForm form = new MainForm())
            {
                // Show raises Load, which fills the label before the assertion runs.
                form.Show();
                Assert.Equal("58.30.0.0 - 58.63.255.255\n中国 北京 北京 电信", form.Controls.OfType<Label>().Single().Text);
            }
        }

        [Fact]
        public void MainForm_AutorunBoxSavesTheSettingAndTheRunValue()
        {
            string before = File.ReadAllText(configFile);
            bool autorun = ConstVar.autorun;
            using (MainForm form = new MainForm())
            {
                // Setting Checked raises CheckedChanged. Disposing the form does not undo its
                // writes.
                form.Controls.OfType<CheckBox>().Single().Checked = !autorun;
            }
            Assert.Equal(!autorun, ConstVar.autorun);
            Assert.Equal((!autorun).ToString(), Setting("autorun"));
            Assert.Equal(autorun ? "" : Helper.GetExe(), RunValue());
            // The original config text and flag are restored so the other tests see the starting
            // state.
            File.WriteAllText(configFile, before);
            ConstVar.autorun = autorun;
        }

        [Fact]
        public void GetWebCity_ReadsTheGb2312ReplyAndAShortReplyLeavesTheFieldsEmpty()
        {
            Pages.Serve(ConstVar.ipUrl, Reply, "gb2312");
            CityInfo city = CityHelper.GetWebCity();
            Assert.Equal(new[] { "58.30.0.0", "58.63.255.255", "中国", "北京", "北京", "电信" },
                new[] { city.Ip1, city.Ip2, city.Country, city.Province, city.City, city.LinkType });
            // A bare "-1" reply has no further fields, so all six fields stay empty.
            Pages.Serve(ConstVar.ipUrl, "-1", "gb2312");
            city = CityHelper.GetWebCity();
            Assert.Equal("", city.Ip1 + city.Ip2 + city.Country + city.Province + city.City + city.LinkType);
        }

        [Fact]
        public void WriteRegistry_WritesThePathWhenAutorunIsOnAndEmptyWhenOff()
        {
            bool autorun = ConstVar.autorun;
            ConstVar.autorun = true;
            Helper.WriteRegistry("DotnetWeather", Helper.GetExe());
            Assert.Equal(Helper.GetExe(), RunValue());
            ConstVar.autorun = false;
            Helper.WriteRegistry("DotnetWeather", Helper.GetExe());
            Assert.Equal("", RunValue());
            ConstVar.autorun = autorun;
        }

        [Fact]
        public void CheckUpdateAvailable_OpensOnlyAPassedHttpNotice()
        {
            string log = Path.GetTempFileName();
            File.Delete(log);
            // The expected opened addresses are read back from the file named by IEXPLORE_LOG.
            Environment.SetEnvironmentVariable("IEXPLORE_LOG", log);
            // None of these may be opened: one has a future date, one has an empty link and one
            // has a non-http link.
            foreach (string notice in new[] { "2999-01-01$http://localhost/later", "2020-01-01$", "2020-01-01$file:///etc/passwd" })
            {
                Pages.Serve(ConstVar.getDotnetUrl(), notice);
                Helper.CheckUpdateAvailable(false);
            }
            Pages.Serve(ConstVar.getDotnetUrl(), "2020-01-01$http://localhost/old");
            Pages.Serve(ConstVar.getDotnetUrl2(), "2020-01-01$http://localhost/new");
            // Between them, the two calls must open both links. The log is sorted before
            // comparing, so their order does not matter.
            Helper.CheckUpdateAvailable(false);
            Helper.CheckUpdateAvailable(true);
            Thread.Sleep(2000);
            Assert.Equal(new[] { "http://localhost/new", "http://localhost/old" }, File.ReadAllLines(log).OrderBy(line => line));
            File.Delete(log);
        }

        [Fact]
        public void IsWebAvailable_TrueWhenThePageAnswersFalseWhenNothingListens()
        {
            Pages.Serve(ConstVar.getDotnetUrl(), "2999-01-01$");
            // 三次多于每个主机两个连接的上限，连接不释放时第三次会超时
            for (int i = 0; i < 3; i++)
            {
                Assert.True(Helper.IsWebAvailable());
            }
            // Nothing listens on port 1, so this check must report false.
            Assert.False(Helper.IsWebAvailable("http://127.0.0.1:1/"));
        }

        [Fact]
        public void WriteConfig_ChangesOnlyTheMatchingKey()
        {
            string before = File.ReadAllText(configFile);
            Helper.WriteConfig("autorun", "Changed");
            Assert.Equal("Changed", Setting("autorun"));
            // The other key must keep its value.
            Assert.Equal(ConstVar.ipUrl, Setting("ipUrl"));
            File.WriteAllText(configFile, before);
        }
    }
}
