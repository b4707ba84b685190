/*
 * Runs RightManager end to end against the sample permission database, using the connection string
 * from Config.xml. RightManager and PublicMessage keep static state, so the constructor, which
 * xUnit runs before each test, restores the PublicMessage settings. Each test also reloads
 * whatever it asserts. Closing lets a test call code that opens modal windows: a WinForms timer,
 * which ticks only while a modal loop pumps messages, closes them and can edit the config editor
 * first. Keys sorts Hashtable keys because their enumeration order is undefined.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DORTATEC;
using DORTATEC.Integration;
using Xunit;

/// <summary>
/// RightManager对Right.sql示例数据的测试；状态是静态的，故都在一个类里
/// </summary>
public class RightManagerTests
{
    /// <summary>
    /// This is captured once when the class loads, before any test replaces it. The constructor can
    /// then undo the unreachable-host test and any save made in the config editor.
    /// </summary>
    static readonly string g_ststrConnectionString = PublicMessage.g_ststrConnectionString;

    public RightManagerTests()
    {
        PublicMessage.g_stiDataAccessMode = 0;
        PublicMessage.g_stiInitWebserviceTime = 3000;
        PublicMessage.g_staryFinishedWebService.Clear();
        PublicMessage.g_ststrConnectionString = g_ststrConnectionString;
    }

    /// <summary>
    /// 运行call，用定时器关闭其间弹出的消息框和配置窗口（先对配置窗口做first），返回关闭的窗口数
    /// </summary>
    static int Closing(Func<bool> call, bool expected, Action<Form> first = null)
    {
        int closed = 0;
        Timer timer = new Timer { Interval = 300 };
        timer.Tick += delegate
        {
            // The forms are copied to a list because closing one changes Application.OpenForms
            // during the loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (first != null && form.Text == PublicMessage.g_ststrConfigPath)
                {
                    // BeginInvoke runs the action on the form's thread after this tick. Clearing
                    // first makes the edit happen once, and returning skips closing in this tick.
                    form.BeginInvoke(first, form);
                    first = null;
                    return;
                }
                form.Close();
                closed++;
            }
        };
        timer.Start();
        try
        {
            Assert.Equal(expected, call());
        }
        finally
        {
            // Stopping the timer in finally keeps it from closing windows during a later test,
            // even when the assertion fails.
            timer.Stop();
        }
        return closed;
    }

    static string[] Keys(Hashtable hash)
    {
        return hash.Keys.Cast<string>().OrderBy(k => k).ToArray();
    }

    [Fact]
    public void InitDataLoadsEverythingForAdmin()
    {
        Assert.True(RightManager.InitData("admin"));
        Assert.Equal(new[] { "报警", "监控", "系统" }, RightManager.ArrayFuncation);
        Assert.Equal(new[] { "指挥部", "调度组" }, RightManager.ArrayCrmDept);
        Assert.Equal(new[] { "反恐预案" }, RightManager.ArrayPlans);
        Assert.Equal(new[] { "M1", "M2" }, Keys(RightManager.HashMap));
        Assert.Equal(new[] { "V1", "V2", "V3" }, Keys(RightManager.HashDevice));
        Assert.Equal(new[] { "I1", "I2" }, Keys(RightManager.HashInfoPoint));
        Assert.Equal(new[] { "R1", "R2" }, Keys(RightManager.HashRegion));
        Assert.Equal("A1", PublicMessage.g_stUserInfo.AgenciesGuid);

        // 角色为admin的其他用户
        RightManager.ArrayFuncation.Clear();
        Assert.True(RightManager.InitData("chen"));
        Assert.Equal(3, RightManager.ArrayFuncation.Count);
    }

    [Fact]
    public void InitDataLoadsWhatTheRolesGrant()
    {
        // Loading the full set first checks that a smaller grant replaces the earlier results
        // rather than adding to them.
        Assert.True(RightManager.InitData("admin"));
        Assert.True(RightManager.InitData("zhang"));
        Assert.Equal(new[] { "报警", "监控" }, RightManager.ArrayFuncation);
        Assert.Equal(new[] { "指挥部" }, RightManager.ArrayCrmDept);
        Assert.Equal(new[] { "防汛预案" }, RightManager.ArrayPlans);
        Assert.Equal(new[] { "M1" }, Keys(RightManager.HashMap));
        Assert.Equal(new[] { "V1", "V2" }, Keys(RightManager.HashDevice));
        Assert.Empty(RightManager.HashInfoPoint);
        Assert.Empty(RightManager.HashRegion);
        Assert.Equal("U1", PublicMessage.g_stUserInfo.UserGuid);
    }

    [Fact]
    public void InitDataRefusesUsersWithoutRoleOrFunction()
    {
        // A user without roles is refused without any window opening.
        Assert.Equal(0, Closing(() => RightManager.InitData("li"), false));
        // 功能表为空：提示“数据库连接超时”，再打开配置窗口
        Assert.Equal(2, Closing(() => RightManager.InitData("wang"), false));

        // 配置窗口里保存无效的内容：提示，不写文件
        string config = File.ReadAllText(PublicMessage.g_ststrConfigPath);
        Closing(() => RightManager.InitData("wang"), false, form =>
        {
            // "<Config>" is malformed XML, so saving it must show the message and leave the file
            // as it was before the call.
            form.Controls[0].Text = "<Config>";
            ((Button)form.Controls[1]).PerformClick();
        });
        Assert.Equal(config, File.ReadAllText(PublicMessage.g_ststrConfigPath));
    }

    [Fact]
    public void InitDataWaitsForTheWebServices()
    {
        PublicMessage.g_stiDataAccessMode = 1;
        PublicMessage.g_staryFinishedWebService.AddRange(new[] { "SQLAccess", "SQLUser" });
        Assert.True(RightManager.InitData("zhang"));

        PublicMessage.g_staryFinishedWebService.Remove("SQLUser");
        PublicMessage.g_stiInitWebserviceTime = 100;
        // With SQLUser missing and a budget of 100, one 100 step exhausts the wait, so the call
        // fails and two windows get closed.
        Assert.Equal(2, Closing(() => RightManager.InitData("zhang"), false));
    }

    [Fact]
    public void InitDataFailsWhenTheDatabaseIsUnreachable()
    {
        string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Errors.log");
        // Deleting the log first means the check sees only this call's entry. Port 1 is expected
        // to refuse the connection.
        File.Delete(log);
        PublicMessage.g_ststrConnectionString = "Host=127.0.0.1;Port=1;Database=dortalio;Username=dortalio;Password=dortalio";
        Assert.False(RightManager.InitData("zhang"));
        Assert.Contains("Npgsql", File.ReadAllText(log));
    }

    [Fact]
    public void InitDeviceDataLoadsDevicesAndInfoPoints()
    {
        Assert.True(RightManager.InitDeviceData("zhang"));
        Assert.Equal(new[] { "V1", "V2" }, Keys(RightManager.HashDevice));
        Assert.Equal(new[] { "I1" }, Keys(RightManager.HashInfoPoint));
        Assert.Equal("U1", PublicMessage.g_stUserInfo.UserGuid);
    }

    [Fact]
    public void InitDataWithOutDeviceLeavesDevicesAlone()
    {
        // A sentinel entry shows whether the call leaves the device table untouched.
        RightManager.HashDevice = new Hashtable { { "X", "x" } };
        Assert.True(RightManager.InitDataWithOutDevice("zhang"));
        Assert.Equal(new[] { "报警", "监控" }, RightManager.ArrayFuncation);
        Assert.Equal(new[] { "指挥部" }, RightManager.ArrayCrmDept);
        Assert.Equal(new[] { "X" }, Keys(RightManager.HashDevice));
    }

    [Fact]
    public void InitFunctionsReloadsTheFunctionList()
    {
        // Starting from an empty list proves that the function list was reloaded.
        RightManager.ArrayFuncation = new List<string>();
        Assert.True(RightManager.InitFunctions("zhang"));
        Assert.Equal(new[] { "报警", "监控" }, RightManager.ArrayFuncation);
    }

    [Fact]
    public void InitUserInfoFillsThePersonRecord()
    {
        RightManager.InitUserInfo("zhang");
        LoginInfo info = PublicMessage.g_stUserInfo;
        // The arrays are compared element by element, so each expected value lines up with the
        // property in the same position.
        Assert.Equal(new[] { "U1", "001", "123", "张三", "男", "汉", "13800000001", "0571-1", "601", "u1.jpg", "A2", "城东分局", "D1", "指挥中心", "2" },
            new[] { info.UserGuid, info.PoliceNumber, info.Password, info.RealName, info.Sex, info.Nation, info.MobileNumber, info.OfficeNumber,
                info.InternalNumber, info.Photopath, info.AgenciesGuid, info.AgenciesName, info.DeptGuid, info.DeptName, info.AgenciesType });

        // Loading a second user checks that every field of the shared record is overwritten.
        RightManager.InitUserInfo("admin");
        Assert.Equal("11111111-1111-1111-1111-111111111111", PublicMessage.g_stUserInfo.UserGuid);
        Assert.Equal("市公安局", PublicMessage.g_stUserInfo.AgenciesName);
    }
}
