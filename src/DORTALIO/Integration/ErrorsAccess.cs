/*
 * Records an exception by appending the local time, its message and its stack trace to Errors.log
 * in the application base directory; AppendAllText creates the file when it is absent.
 */
using System;
using System.IO;

namespace DORTATEC
{
    /// <summary>
    /// 错误日志
    /// </summary>
    public class ErrorsAccess
    {
        /// <summary>
        /// 把时间、错误信息和堆栈追加到程序集旁的Errors.log
        /// </summary>
        /// <param name="e"></param>
        public static void Write(Exception e)
        {
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Errors.log"),
                DateTime.Now + " " + e.Message + Environment.NewLine + e.StackTrace + Environment.NewLine);
        }
    }
}
