using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace DORTATEC
{
    /// <summary>
    /// 全局公共信息
    /// </summary>
    public class PublicMessage
    {
        // 数据访问方式：0 直连数据库；1 经Web服务SQLAccess、SQLUser，调用程序在其就绪后加入g_staryFinishedWebService
        public static int g_stiDataAccessMode = 0;
        // 等待Web服务的时间，每秒减100
        public static int g_stiInitWebserviceTime = 3000;
        public static List<string> g_staryFinishedWebService = new List<string>();
        public static LoginInfo g_stUserInfo = new LoginInfo();
        public static string g_ststrConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.xml");
        public static string g_ststrConnectionString = ReadConnectionString();

        /// <summary>
        /// 从Config.xml读取数据库连接串
        /// </summary>
        /// <returns></returns>
        private static string ReadConnectionString()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(g_ststrConfigPath);
            return doc.SelectSingleNode("/Config/ConnectionString").InnerText;
        }

        /// <summary>
        /// 打开配置文件Config.xml，供查看和修改；保存后写回文件并启用新的连接串
        /// </summary>
        /// <param name="iType"></param>
        public static void OpenConfigXML(int iType)
        {
            Form form = new Form { Text = g_ststrConfigPath, Width = 700, Height = 300 };
            TextBox box = new TextBox { Multiline = true, Dock = DockStyle.Fill, Text = File.ReadAllText(g_ststrConfigPath) };
            Button save = new Button { Text = "保存", Dock = DockStyle.Bottom };
            save.Click += delegate
            {
                File.WriteAllText(g_ststrConfigPath, box.Text);
                g_ststrConnectionString = ReadConnectionString();
                form.Close();
            };
            form.Controls.Add(box);
            form.Controls.Add(save);
            form.ShowDialog();
        }
    }
}
