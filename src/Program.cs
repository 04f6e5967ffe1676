/*
 * Starts the Windows Forms app and shows one window with a city label and an autorun check box. On
 * load, the window writes the startup registry value, checks for an update and fills the label
 * from a CityInfo when the network can be reached. Toggling the box stores the choice in ConstVar,
 * the config file and the registry, in that order.
 */
using System;
using System.Windows.Forms;

namespace DotnetWeather
{
    static class Program
    {
        /// <summary>
        /// 程序入口
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
    ////////////////////////////////////////////////////////////////
    public class MainForm : Form
    {
        Label lblCity = new Label();
        CheckBox chkAutorun = new CheckBox();

        public MainForm()
        {
            Text = "DotnetWeather";
            lblCity.Dock = DockStyle.Fill;
            chkAutorun.Dock = DockStyle.Bottom;
            chkAutorun.Text = "开机自动运行";
            // The saved value is set before the handler is attached on the next line, so the first
            // display does not trigger a config or registry write.
            chkAutorun.Checked = ConstVar.autorun;
            chkAutorun.CheckedChanged += chkAutorun_CheckedChanged;
            Controls.Add(lblCity);
            Controls.Add(chkAutorun);
            Load += MainForm_Load;
        }
        /// <summary>
        /// 写入开机运行 检查更新 显示城市
        /// </summary>
        void MainForm_Load(object sender, EventArgs e)
        {
            // This runs on every load, so the Run value always follows the current
            // ConstVar.autorun: the executable path when on, and an empty string when off, as the
            // tests check.
            Helper.WriteRegistry("DotnetWeather", Helper.GetExe());
            if (Helper.IsWebAvailable())
            {
                Helper.CheckUpdateAvailable(false);
                CityInfo cityinfo = CityHelper.GetWebCity();
                lblCity.Text = cityinfo.Ip1 + " - " + cityinfo.Ip2 + "\n" + cityinfo.Country + " "
                    + cityinfo.Province + " " + cityinfo.City + " " + cityinfo.LinkType;
            }
            else
            {
                lblCity.Text = "无法访问网络";
            }
        }
        /// <summary>
        /// 保存开机自动运行设置
        /// </summary>
        void chkAutorun_CheckedChanged(object sender, EventArgs e)
        {
            ConstVar.autorun = chkAutorun.Checked;
            Helper.WriteConfig("autorun", ConstVar.autorun.ToString());
            // ConstVar.autorun is updated first because the registry write reads it to choose
            // between the path and an empty value.
            Helper.WriteRegistry("DotnetWeather", Helper.GetExe());
        }
    }
}
