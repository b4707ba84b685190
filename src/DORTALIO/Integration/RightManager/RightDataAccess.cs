/*
 * Reads permission data from PostgreSQL through Npgsql. Every statement passes through Query,
 * which binds the user name as @user and turns any failure into an Errors.log entry and a null
 * result. Items builds the RightItem query for one item type and narrows it to the user's roles
 * when a user is given. LoadList and LoadHash shape that result into a name list or a guid-to-name
 * Hashtable, falling back to empty collections, and the public Load methods only fix the type
 * string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Npgsql;

namespace DORTATEC.Integration
{
    /// <summary>
    /// 权限数据访问（PostgreSQL，表见Right.sql）
    /// </summary>
    public class RightDataAccess
    {
        /// <summary>
        /// 查询；失败时记录错误并返回null
        /// </summary>
        private static DataSet Query(string sql, string user)
        {
            try
            {
                // The connection string is read on every call, so a value saved through
                // OpenConfigXML applies to the next query. Fill opens and closes the connection
                // itself.
                using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(sql, PublicMessage.g_ststrConnectionString))
                {
                    // The parameter is added even when the SQL has no @user, and a null user is
                    // sent as DBNull.
                    adapter.SelectCommand.Parameters.AddWithValue("user", (object)user ?? DBNull.Value);
                    DataSet ds = new DataSet();
                    adapter.Fill(ds);
                    return ds;
                }
            }
            catch (Exception e)
            {
                // An unreachable server, such as a refused port, ends here, so callers get null
                // instead of an exception.
                ErrorsAccess.Write(e);
                return null;
            }
        }

        /// <summary>
        /// 某类权限项（名称、guid）；user为null时取全部，否则取该用户角色授予的
        /// </summary>
        private static DataSet Items(string type, string user)
        {
            // With type "Plan" and a non-null user, the role filter is appended. The IN subquery
            // keeps an item single even when several roles grant it, and rows come back in guid
            // order, not name order.
            return Query("SELECT ItemName, ItemGuid FROM RightItem WHERE ItemType = '" + type + "'" + (user == null ? "" :
                " AND ItemGuid IN (SELECT ItemGuid FROM RoleRight JOIN UserRole USING (RoleName) WHERE UserName = @user)") + " ORDER BY ItemGuid", user);
        }

        /// <summary>
        /// 首列的值
        /// </summary>
        private static List<string> FirstColumn(DataSet ds)
        {
            if (ds == null)
            {
                return null;
            }
            List<string> list = new List<string>();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                // A DBNull cell becomes an empty string.
                list.Add(row[0].ToString());
            }
            return list;
        }

        /// <summary>
        /// 名称列表
        /// </summary>
        private static List<string> LoadList(string type, string user)
        {
            // A failed query and a user with no grants both give an empty list.
            return FirstColumn(Items(type, user)) ?? new List<string>();
        }

        /// <summary>
        /// guid到名称
        /// </summary>
        private static Hashtable LoadHash(string type, string user)
        {
            Hashtable hash = new Hashtable();
            DataSet ds = Items(type, user);
            if (ds != null)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    // The indexer overwrites instead of throwing, so a repeated guid keeps the
                    // name from its last row.
                    hash[row["ItemGuid"].ToString()] = row["ItemName"].ToString();
                }
            }
            return hash;
        }

        /// <summary>
        /// 用户的角色名
        /// </summary>
        public static List<string> GetUserRoleName(string user)
        {
            // Unlike the Load methods, this returns null on failure, which distinguishes it from a
            // user without roles (an empty list).
            return FirstColumn(Query("SELECT RoleName FROM UserRole WHERE UserName = @user", user));
        }

        /// <summary>
        /// 功能
        /// </summary>
        public static List<string> LoadFuncationList(string user = null)
        {
            return LoadList("Funcation", user);
        }

        /// <summary>
        /// 指挥调度、指挥部
        /// </summary>
        public static List<string> LoadCrmDeptList(string user = null)
        {
            return LoadList("CrmDept", user);
        }

        /// <summary>
        /// 预案
        /// </summary>
        public static List<string> LoadPlanList(string user)
        {
            return LoadList("Plan", user);
        }

        /// <summary>
        /// 平面图
        /// </summary>
        public static Hashtable LoadMapList(string user = null)
        {
            return LoadHash("Map", user);
        }

        /// <summary>
        /// 设备
        /// </summary>
        public static Hashtable LoadDeviceList(string user = null)
        {
            return LoadHash("Device", user);
        }

        /// <summary>
        /// 信息点
        /// </summary>
        public static Hashtable LoadInfoPointList(string user = null)
        {
            return LoadHash("InfoPoint", user);
        }

        /// <summary>
        /// 区域
        /// </summary>
        public static Hashtable LoadRegionList()
        {
            // This always loads every region, with no user filter.
            return LoadHash("Region", null);
        }

        /// <summary>
        /// 顶级单位
        /// </summary>
        public static DataSet GetTopOrg()
        {
            return Query("SELECT AgenciesGuid, AgenciesName, AgenciesType FROM Agencies WHERE ParentGuid IS NULL", null);
        }

        /// <summary>
        /// 人员信息及其部门、单位
        /// </summary>
        public static DataSet GetPersonInfoByUser(string user)
        {
            // The LEFT JOINs keep the person row even without a department or agency. The table is
            // empty when the user name is unknown.
            return Query("SELECT u.*, DeptName, a.* FROM UserInfo u LEFT JOIN Dept USING (DeptGuid) LEFT JOIN Agencies a USING (AgenciesGuid) WHERE UserName = @user", user);
        }
    }
}
