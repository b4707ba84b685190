/*
 * Carries the logged-in person's record as string-only properties, so a value such as the agency
 * type arrives as text ("2"). PublicMessage keeps one shared instance, which InitUserInfo fills
 * and the example prints by reflection.
 */
namespace DORTATEC
{
    /// <summary>
    /// 登录人员信息
    /// </summary>
    public class LoginInfo
    {
        public string UserGuid { get; set; }
        public string RealName { get; set; }
        public string PoliceNumber { get; set; }
        public string Password { get; set; }
        public string Sex { get; set; }
        public string Nation { get; set; }
        public string MobileNumber { get; set; }
        public string OfficeNumber { get; set; }
        public string InternalNumber { get; set; }
        public string Photopath { get; set; }
        public string AgenciesGuid { get; set; }
        public string AgenciesName { get; set; }
        public string AgenciesType { get; set; }
        public string DeptGuid { get; set; }
        public string DeptName { get; set; }
    }
}
