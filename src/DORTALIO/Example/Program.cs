/*
 * Runs one public static RightManager method by name for a user name given on the command line,
 * then prints the static permission lists, guid-to-name tables and every property of the shared
 * logged-in user record.
 */
using System;
using System.Collections;
using System.Reflection;
using DORTATEC.Integration;

namespace DORTATEC.Example
{
    /// <summary>
    /// 示例：以用户名运行RightManager的一项调用（默认InitData），打印结果和加载的权限
    /// </summary>
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string call = args.Length > 1 ? args[1] : "InitData";
            // args[0] is required. GetMethod finds the public method named by args[1], and Invoke
            // with a null target needs a static method taking a single string, such as
            // InitDeviceData.
            object result = typeof(RightManager).GetMethod(call).Invoke(null, new object[] { args[0] });
            // A void method yields null, so a result line appears only for methods that return a
            // value.
            if (result != null)
            {
                Console.WriteLine(call + ": " + result);
            }
            Console.WriteLine("ArrayFuncation: " + string.Join(", ", RightManager.ArrayFuncation));
            Console.WriteLine("ArrayCrmDept: " + string.Join(", ", RightManager.ArrayCrmDept));
            Console.WriteLine("ArrayPlans: " + string.Join(", ", RightManager.ArrayPlans));
            Print("HashMap", RightManager.HashMap);
            Print("HashDevice", RightManager.HashDevice);
            Print("HashInfoPoint", RightManager.HashInfoPoint);
            Print("HashRegion", RightManager.HashRegion);
            foreach (PropertyInfo property in typeof(LoginInfo).GetProperties())
            {
                Console.WriteLine("g_stUserInfo." + property.Name + ": " + property.GetValue(PublicMessage.g_stUserInfo));
            }
        }

        /// <summary>
        /// 打印guid和名称
        /// </summary>
        static void Print(string name, Hashtable hash)
        {
            Console.Write(name + ":");
            // Hashtable enumeration order is undefined, so entries may print in any order.
            foreach (DictionaryEntry entry in hash)
            {
                Console.Write(" " + entry.Key + "=" + entry.Value);
            }
            Console.WriteLine();
        }
    }
}
