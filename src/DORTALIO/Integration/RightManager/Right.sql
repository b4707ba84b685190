-- 权限数据：表结构与示例数据（可重复载入）
DROP TABLE IF EXISTS Agencies, Dept, UserInfo, UserRole, RightItem, RoleRight;
CREATE TABLE Agencies (AgenciesGuid text PRIMARY KEY, AgenciesName text, AgenciesType text, ParentGuid text);
CREATE TABLE Dept (DeptGuid text PRIMARY KEY, DeptName text, AgenciesGuid text);
CREATE TABLE UserInfo (UserGuid text PRIMARY KEY, UserName text UNIQUE, Password text, PoliceNumber text, RealName text, Sex text, Nation text,
  MobileNumber text, OfficeNumber text, ShortNumber text, Photopath text, DeptGuid text);
CREATE TABLE UserRole (UserName text, RoleName text);
-- ItemType: Funcation, CrmDept, Plan, Map, Device, InfoPoint, Region
CREATE TABLE RightItem (ItemGuid text PRIMARY KEY, ItemName text, ItemType text);
CREATE TABLE RoleRight (RoleName text, ItemGuid text);

INSERT INTO Agencies VALUES ('A1', '市公安局', '1', NULL), ('A2', '城东分局', '2', 'A1');
INSERT INTO Dept VALUES ('D1', '指挥中心', 'A2');
INSERT INTO UserInfo VALUES ('U1', 'zhang', '123', '001', '张三', '男', '汉', '13800000001', '0571-1', '601', 'u1.jpg', 'D1');
-- li：无角色；wang：角色不授予功能；chen：角色admin
INSERT INTO UserRole VALUES ('admin', 'admin'), ('chen', 'admin'), ('zhang', 'duty'), ('wang', 'guest');
INSERT INTO RightItem VALUES ('F1', '报警', 'Funcation'), ('F2', '监控', 'Funcation'), ('F3', '系统', 'Funcation'),
  ('C1', '指挥部', 'CrmDept'), ('C2', '调度组', 'CrmDept'), ('P1', '反恐预案', 'Plan'), ('P2', '防汛预案', 'Plan'),
  ('M1', '一层', 'Map'), ('M2', '二层', 'Map'), ('V1', '门禁', 'Device'), ('V2', '摄像机', 'Device'), ('V3', '道闸', 'Device'),
  ('I1', '岗亭', 'InfoPoint'), ('I2', '哨位', 'InfoPoint'), ('R1', '东区', 'Region'), ('R2', '西区', 'Region');
INSERT INTO RoleRight VALUES ('admin', 'P1'), ('duty', 'F1'), ('duty', 'F2'), ('duty', 'C1'), ('duty', 'P2'), ('duty', 'M1'),
  ('duty', 'V1'), ('duty', 'V2'), ('duty', 'I1'), ('duty', 'R1'), ('guest', 'V3');
