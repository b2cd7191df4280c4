/*
 * Entry point and shared settings. g_Data reads the database connection values from the assembly's
 * configuration file, at the latest on its first use, and Main then runs the main meter form.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Windows.Forms;

namespace ZhiBanCommon
{
    /// <summary>
    /// 数据库连接信息（取自 AutoMeter.exe.config 的 appSettings）
    /// </summary>
    public class DataInfo
    {
        public string Server;
        public string Catalog;
        public string UserName;
        public string Password;
    }

    public class Program
    {
        public static DataInfo g_Data = ReadDataInfo();

        private static DataInfo ReadDataInfo()
        {
            // Opens the .config file that belongs to this assembly's file path, not the current
            // directory.
            KeyValueConfigurationCollection settings = ConfigurationManager.OpenExeConfiguration(typeof(Program).Assembly.Location).AppSettings.Settings;
            DataInfo info = new DataInfo();
            // A missing key yields a null setting through ?. instead of a NullReferenceException.
            info.Server = settings["Server"]?.Value;
            info.Catalog = settings["Catalog"]?.Value;
            info.UserName = settings["UserName"]?.Value;
            info.Password = settings["Password"]?.Value;
            return info;
        }

        /// <summary>
        /// 当前界面语言
        /// </summary>
        public static string GetCultureName()
        {
            return CultureInfo.CurrentUICulture.Name;
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Using DefInstance means any later reference to frmMain.DefInstance returns this
            // running window.
            Application.Run(Autometer.frmMain.DefInstance);
        }
    }
}
