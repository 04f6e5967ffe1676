using System.Configuration;

namespace DotnetWeather
{
    /// <summary>
    /// 配置项 读自DotnetWeather.exe.config的appSettings
    /// </summary>
    public static class ConstVar
    {
        /// <summary>
        /// 程序自己的配置文件
        /// </summary>
        static KeyValueConfigurationCollection settings = ConfigurationManager.OpenExeConfiguration(Helper.GetExe()).AppSettings.Settings;

        /// <summary>
        /// IP查询页地址
        /// </summary>
        public static string ipUrl = settings["ipUrl"].Value;
        /// <summary>
        /// 是否开机自动运行
        /// </summary>
        public static bool autorun = bool.Parse(settings["autorun"].Value);

        /// <summary>
        /// 更新通知页地址
        /// </summary>
        /// <returns></returns>
        public static string getDotnetUrl()
        {
            return settings["dotnetUrl"].Value;
        }
        /// <summary>
        /// 新版更新通知页地址
        /// </summary>
        /// <returns></returns>
        public static string getDotnetUrl2()
        {
            return settings["dotnetUrl2"].Value;
        }
    }
}
