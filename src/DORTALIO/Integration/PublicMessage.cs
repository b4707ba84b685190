/*
 * Keeps process-wide static settings for the data-access code: the access mode, the web-service
 * wait budget and ready list, the current user, and the database connection string. The connection
 * string is read from Config.xml beside the program when the class is first used. Afterwards it
 * changes only when a valid save is made in the modal editor that OpenConfigXML shows.
 */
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
        /// <summary>
        /// Static initializers run in textual order, so this path must stay above the next line,
        /// whose initializer reads the file through it.
        /// </summary>
        public static string g_ststrConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.xml");
        public static string g_ststrConnectionString = ReadConnectionString(ReadConfigXML());

        /// <summary>
        /// Config.xml的内容；文件不存在时为空
        /// </summary>
        /// <returns></returns>
        private static string ReadConfigXML()
        {
            return File.Exists(g_ststrConfigPath) ? File.ReadAllText(g_ststrConfigPath) : "";
        }

        /// <summary>
        /// 从Config.xml的内容读取数据库连接串；内容无效或缺少连接串时返回null
        /// </summary>
        /// <returns></returns>
        private static string ReadConnectionString(string strXml)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strXml);
                // Empty or malformed text makes LoadXml throw, and a missing
                // /Config/ConnectionString node makes InnerText throw on null. Both cases land in
                // the catch, so "<Config>" yields null.
                return doc.SelectSingleNode("/Config/ConnectionString").InnerText;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 打开配置文件Config.xml，供查看和修改；保存后写回文件并启用新的连接串
        /// </summary>
        /// <param name="iType"></param>
        public static void OpenConfigXML(int iType)
        {
            Form form = new Form { Text = g_ststrConfigPath, Width = 700, Height = 300 };
            TextBox box = new TextBox { Multiline = true, Dock = DockStyle.Fill, Text = ReadConfigXML() };
            Button save = new Button { Text = "保存", Dock = DockStyle.Bottom };
            save.Click += delegate
            {
                // Invalid text leaves the window open and the file unchanged. Only valid text is
                // written, and it applies to the next query at once.
                string strConnectionString = ReadConnectionString(box.Text);
                if (strConnectionString == null)
                {
                    MessageBox.Show("配置文件无效，未保存！");
                    return;
                }
                File.WriteAllText(g_ststrConfigPath, box.Text);
                g_ststrConnectionString = strConnectionString;
                form.Close();
            };
            // The tests reach the TextBox as Controls[0] and the Button as Controls[1], so this
            // add order must stay.
            form.Controls.Add(box);
            form.Controls.Add(save);
            form.ShowDialog();
        }
    }
}
