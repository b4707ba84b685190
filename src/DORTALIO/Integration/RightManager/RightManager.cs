/*
 * Loads the logged-in user's permissions and profile into shared static state that other code
 * reads after login. InitData and InitDataWithOutDevice share one path: in data access mode 1 they
 * wait until two web services report ready, then look up the user's roles and pick a branch. A
 * user named "admin", or one holding the role "admin", gets the unfiltered lists; anyone else gets
 * lists filtered by user name. InitDeviceData and InitFunctions refresh only part of that state.
 * Every loader calls InitUserInfo, which rebuilds the global login record.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using DORTATEC;


namespace DORTATEC.Integration
{
    /// <summary>
    /// 权限管理简要说明
    /// </summary>
    public class RightManager
    {
        /// <summary>
        /// Each load reassigns these fields with new collections rather than filling the old ones.
        /// A call that fails partway keeps whatever fields it had already reassigned, next to
        /// values left from the previous user.
        /// </summary>
        public static List<string> ArrayFuncation = new List<string>();
        public static List<string> ArrayCrmDept = new List<string>();
        public static List<string> ArrayPlans = new List<string>();
        public static Hashtable HashMap = new Hashtable();
        public static Hashtable HashDevice = new Hashtable();
        public static Hashtable HashRegion = new Hashtable();
        public static Hashtable HashInfoPoint = new Hashtable();

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <returns></returns>
        public static bool InitData(string user)
        {
            // Any exception from the waiting or the loading is logged and turned into a false
            // result, so callers only ever see true or false.
            try
            {
                // Only mode 1 waits for the web services. In other modes the role lookup runs at
                // once.
                if (PublicMessage.g_stiDataAccessMode == 1)
                {
                    int k = -1;
                    // The loop sleeps 1000 ms but takes only 100 off the shared counter each pass.
                    // A counter of 3000 allows up to 30 passes, about 30 seconds. If the counter
                    // is already zero or below, the loop never runs and the login fails.
                    while (PublicMessage.g_stiInitWebserviceTime > 0)
                    {
                        if (PublicMessage.g_staryFinishedWebService.Contains("SQLAccess") && PublicMessage.g_staryFinishedWebService.Contains("SQLUser"))
                        {
                            k = 1;
                            break;
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(1000);
                            // The counter is global and is never reset here. A later call, such as
                            // InitDataWithOutDevice, starts with whatever time this wait left
                            // over.
                            PublicMessage.g_stiInitWebserviceTime -= 100;
                        }
                    }
                    // k keeps its initial -1 unless both service names appeared before the counter
                    // ran out.
                    if (k != 1)
                    {
                        MessageBox.Show("权限比对超时，请重新登录，或检查网络！");
                        PublicMessage.OpenConfigXML(0);
                        return false;
                    }
                }
                // A null role list means the lookup failed and ends the load. An empty list is
                // still accepted here if the user name itself is "admin".
                List<string> listRoleName = RightDataAccess.GetUserRoleName(user);
                if (listRoleName == null)
                {
                    return false;
                }
                //以角色admin登录
                if (user == "admin" || listRoleName.Contains("admin"))
                {
                    // 加载功能表
                    ArrayFuncation = RightDataAccess.LoadFuncationList();
                    // An empty function list is treated as a failed connection. The user is told,
                    // the config file is opened, and loading stops before any of the other lists
                    // are replaced.
                    if (ArrayFuncation.Count == 0)
                    {
                        MessageBox.Show("数据库连接超时，请检查网络配置文件！");
                        PublicMessage.OpenConfigXML(0);
                        return false;
                    }

                    // The profile is loaded after the function check passes and before the
                    // remaining lists, so a failed check leaves the old g_stUserInfo in place.
                    InitUserInfo(user);


                    // 加载指挥调度、指挥部Group
                    ArrayCrmDept = RightDataAccess.LoadCrmDeptList();

                    //加载预案列表
                    ArrayPlans = RightDataAccess.LoadPlanList(user);

                    //加载平面图
                    HashMap = RightDataAccess.LoadMapList();

                    // 加载设备
                    HashDevice = RightDataAccess.LoadDeviceList();
                    // Only the admin branch fills info points and regions, using the unfiltered
                    // loaders.
                    HashInfoPoint = RightDataAccess.LoadInfoPointList();

                    // 加载区域

                    HashRegion = RightDataAccess.LoadRegionList();
                }
                // 以其他角色登录
                else
                {
                    // A non-admin user with no roles is refused before any state is changed.
                    if (listRoleName.Count < 1)
                    {
                        return false;
                    }

                    // 加载功能表
                    ArrayFuncation = RightDataAccess.LoadFuncationList(user);
                    if (ArrayFuncation.Count == 0)
                    {
                        MessageBox.Show("数据库连接超时，请检查网络配置文件！");
                        PublicMessage.OpenConfigXML(0);
                        return false;
                    }

                    InitUserInfo(user);
                    // 加载指挥调度、指挥部Group
                    ArrayCrmDept = RightDataAccess.LoadCrmDeptList(user);

                    //加载预案列表
                    ArrayPlans = RightDataAccess.LoadPlanList(user);
                    //加载平面图
                    HashMap = RightDataAccess.LoadMapList(user);
                    //加载设备
                    HashDevice = RightDataAccess.LoadDeviceList(user);
                    //清掉前一个用户的信息点、区域
                    HashInfoPoint = new Hashtable();
                    // Non-admin users get empty tables here, so lists left over from an earlier
                    // admin login are not visible to them.
                    HashRegion = new Hashtable();
                }

                return true;

            }
            catch (System.Exception e)
            {
                ErrorsAccess.Write(e);
                return false;
            }
        }


        /// <summary>
        /// 加载数据
        /// </summary>
        /// <returns></returns>
        public static bool InitDeviceData(string user)
        {
            try
            {
                
                // The readiness wait and the role check are skipped. The device and info point
                // tables are filtered by user name whatever the user's role.
                InitUserInfo(user);

                // 加载设备
                HashDevice = RightDataAccess.LoadDeviceList(user);
                // Unlike InitData, info points are loaded with the user filter here. Functions,
                // departments, plans, maps and regions keep their previous values.
                HashInfoPoint = RightDataAccess.LoadInfoPointList(user);

                return true;

            }
            catch (System.Exception e)
            {
                ErrorsAccess.Write(e);
                return false;
            }
        }

        /// <summary>
        /// 用于初始化快捷菜单
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public static bool InitDataWithOutDevice(string user)
        {
            try
            {
                // Same wait and role logic as InitData, but it stops after the function and
                // department lists. Plans, maps, devices, info points and regions are left as they
                // were.
                if (PublicMessage.g_stiDataAccessMode == 1)
                {
                    int k = -1;
                    while (PublicMessage.g_stiInitWebserviceTime > 0)
                    {
                        if (PublicMessage.g_staryFinishedWebService.Contains("SQLAccess") && PublicMessage.g_staryFinishedWebService.Contains("SQLUser"))
                        {
                            k = 1;
                            break;
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(1000);
                            PublicMessage.g_stiInitWebserviceTime -= 100;
                        }
                    }
                    if (k != 1)
                    {
                        MessageBox.Show("权限比对超时，请重新登录，或检查网络！");
                        PublicMessage.OpenConfigXML(0);
                        return false;
                    }
                }
                List<string> listRoleName = RightDataAccess.GetUserRoleName(user);
                if (listRoleName == null)
                {
                    return false;
                }
                //以角色admin登录
                if (user == "admin" || listRoleName.Contains("admin"))
                {
                    // 加载功能表
                    ArrayFuncation = RightDataAccess.LoadFuncationList();
                    if (ArrayFuncation.Count == 0)
                    {
                        MessageBox.Show("数据库连接超时，请检查网络配置文件！");
                        PublicMessage.OpenConfigXML(0);
                        return false;
                    }

                    // The profile loads only after the function list is confirmed non-empty, in
                    // the same order as InitData.
                    InitUserInfo(user);


                    // 加载指挥调度、指挥部Group
                    ArrayCrmDept = RightDataAccess.LoadCrmDeptList();

                }
                // 以其他角色登录
                else
                {
                    if (listRoleName.Count < 1)
                    {
                        return false;
                    }

                    // 加载功能表
                    ArrayFuncation = RightDataAccess.LoadFuncationList(user);
                    if (ArrayFuncation.Count == 0)
                    {
                        MessageBox.Show("数据库连接超时，请检查网络配置文件！");
                        PublicMessage.OpenConfigXML(0);
                        return false;
                    }

                    // The department list is filtered by user name for non-admin roles, matching
                    // the admin/non-admin split used for the function list.
                    InitUserInfo(user);
                    // 加载指挥调度、指挥部Group
                    ArrayCrmDept = RightDataAccess.LoadCrmDeptList(user);
                }

                return true;

            }
            catch (System.Exception e)
            {
                ErrorsAccess.Write(e);
                return false;
            }
        }

        /// <summary>
        /// 加载功能项
        /// </summary>
        /// <returns></returns>
        public static bool InitFunctions(string user)
        {
            try
            {
                // 加载功能表
                ArrayFuncation = RightDataAccess.LoadFuncationList(user);
                // There is no empty-list check here. An empty result replaces the function list
                // and still returns true.
                return true;

            }
            catch (System.Exception e)
            {
                ErrorsAccess.Write(e);
                return false;
            }
        }

        /// <summary>
        /// 人员登录基本信息
        /// </summary>
        /// <param name="user"></param>
        public static void InitUserInfo(string user)
        {
            try
            {
                // The old profile is discarded first. If a lookup below returns nothing, the
                // global record stays a fresh LoginInfo, holding only the admin fields already
                // set.
                PublicMessage.g_stUserInfo = new LoginInfo();

                //默认管理员登录
                if (user == "admin")
                {
                    // The built-in admin account has no person row, so it gets a fixed GUID and
                    // its name in place of a real name and police number.
                    PublicMessage.g_stUserInfo.UserGuid = "11111111-1111-1111-1111-111111111111";
                    PublicMessage.g_stUserInfo.RealName = "admin";
                    PublicMessage.g_stUserInfo.PoliceNumber = "admin";

                    // The admin's organisation fields come from the first row of GetTopOrg. A null
                    // result or an empty first table leaves them unset.
                    DataSet dsINfo = RightDataAccess.GetTopOrg();
                    if (dsINfo == null)
                    {
                        return;
                    }
                    // Only Tables[0] is read. Extra rows beyond the first are ignored.
                    if (dsINfo.Tables[0].Rows.Count == 0)
                    {
                        return;
                    }
                    DataRow row = dsINfo.Tables[0].Rows[0];
                    //登录用户信息
                    PublicMessage.g_stUserInfo.AgenciesGuid = row["AgenciesGuid"].ToString();
                    PublicMessage.g_stUserInfo.AgenciesName = row["AgenciesName"].ToString();
                    PublicMessage.g_stUserInfo.AgenciesType = row["AgenciesType"].ToString();
                }
                else
                {
                    // Other users are looked up by user name, and only the first matching row is
                    // used.
                    DataSet dsINfo = RightDataAccess.GetPersonInfoByUser(user);
                    if (dsINfo == null)
                    {
                        return;
                    }
                    if (dsINfo.Tables[0].Rows.Count == 0)
                    {
                        return;
                    }
                    DataRow row = dsINfo.Tables[0].Rows[0];
                    //登录用户信息
                    PublicMessage.g_stUserInfo.UserGuid = row["UserGuid"].ToString();
                    PublicMessage.g_stUserInfo.PoliceNumber = row["PoliceNumber"].ToString();
                    PublicMessage.g_stUserInfo.Password = row["Password"].ToString();
                    PublicMessage.g_stUserInfo.RealName = row["RealName"].ToString();
                    PublicMessage.g_stUserInfo.Sex = row["sex"].ToString();
                    PublicMessage.g_stUserInfo.Nation = row["Nation"].ToString();
                    PublicMessage.g_stUserInfo.MobileNumber = row["MobileNumber"].ToString();
                    PublicMessage.g_stUserInfo.OfficeNumber = row["OfficeNumber"].ToString();
                    // The InternalNumber property is filled from the ShortNumber column.
                    PublicMessage.g_stUserInfo.InternalNumber = row["ShortNumber"].ToString();
                    PublicMessage.g_stUserInfo.Photopath = row["Photopath"].ToString();
                    PublicMessage.g_stUserInfo.AgenciesGuid = row["AgenciesGuid"].ToString();
                    PublicMessage.g_stUserInfo.AgenciesName = row["AgenciesName"].ToString();
                    PublicMessage.g_stUserInfo.DeptGuid = row["DeptGuid"].ToString();
                    PublicMessage.g_stUserInfo.DeptName = row["DeptName"].ToString();
                    PublicMessage.g_stUserInfo.AgenciesType = row["AgenciesType"].ToString();

                }
            }
            catch (System.Exception e)
            {
                // Errors are logged and swallowed, so callers carry on with whatever profile
                // fields were set before the failure.
                ErrorsAccess.Write(e);
            }
        }
    }


}
