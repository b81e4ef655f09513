/*
 * Plain data classes for the cloud's remote-assistance calls: engineer login and management,
 * appointment queries and status changes, the relay address of a customer's screen, assist-record
 * upload and speed tests. Each reply type extends CzCloudResponse for its ErrorCode and adds a
 * Data property of its own payload type, so callers check the code first and read Data only on
 * success. Lists start empty, so a payload whose list is never set reads as empty rather than
 * null. CzRamsGetSignNpsClientResult does not extend CzCloudResponse and carries its own ErrorCode
 * and a list of relay entries.
 */
using System.Collections.Generic;

namespace jalnoRo.ScreenModel.Models.HttpUtilities
{
    #region 通用应答

    /// <summary>
    /// 云端应答 {ErrorCode, Data}
    /// </summary>
    public class CzCloudResponse
    {
        /// <summary>
        /// Zero is success: the tests compare it with 0, and AppointmentHistVm casts it to
        /// EErrorCode and compares it with EErrorCode.Success.
        /// </summary>
        public int ErrorCode { get; set; }
    }

    /// <summary>
    /// 数据项(Id/名称)
    /// </summary>
    public class DataItemDto
    {
        public string ItemId { get; set; }
        /// <summary>
        /// AppointmentHistVm uses the name, not the id, both as the shown text and as the ApplyOrg
        /// filter value.
        /// </summary>
        public string ItemName { get; set; }
    }

    public class CzCloudDataItemListData
    {
        public List<DataItemDto> ItemList { get; set; } = new List<DataItemDto>();
    }

    #endregion

    #region 登录

    /// <summary>
    /// 云端/远程协助登录参数(密码为Base64)
    /// </summary>
    public class CzCloudLoginParam
    {
        public string Account { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// Adds only a constructor that copies both values into the inherited properties as given; it
    /// does no Base64 encoding itself.
    /// </summary>
    public class CzRamsLoginParam : CzCloudLoginParam
    {
        public CzRamsLoginParam(string account, string password)
        {
            Account = account;
            Password = password;
        }
    }

    /// <summary>
    /// The login reply nests the token under Data.Authorization.Token, while CzRamsGetTokenResponse
    /// carries it under Data.Token.
    /// </summary>
    public class JwtAuthorizationDto
    {
        public string Token { get; set; }
    }

    public class CzRamsTokenData
    {
        public string Token { get; set; }
    }

    public class CzRamsGetTokenResponse : CzCloudResponse
    {
        public CzRamsTokenData Data { get; set; }
    }

    /// <summary>
    /// 登录结果：令牌及用户
    /// </summary>
    public class UserLoginResponseData
    {
        public JwtAuthorizationDto Authorization { get; set; }
        public CzRamsUserDto User { get; set; }
    }

    /// <summary>
    /// Adds nothing to UserLoginResponseData; it only gives the RAMS login reply its own type.
    /// </summary>
    public class CzRamsUserLoginResponseData : UserLoginResponseData
    {
    }

    public class CzRamsLoginResponse : CzCloudResponse
    {
        public CzRamsUserLoginResponseData Data { get; set; }
    }

    public class CzRamsUserData
    {
        public CzRamsUserDto User { get; set; }
    }

    public class CzRamsUserResponse : CzCloudResponse
    {
        public CzRamsUserData Data { get; set; }
    }

    #endregion

    #region 工程师

    /// <summary>
    /// 远程协助工程师
    /// </summary>
    public class CzRamsUserDto
    {
        public string UserId { get; set; }
        public string Account { get; set; }
        public string UserName { get; set; }
        public string Avatar { get; set; }
        public byte UserRole { get; set; }
        public string Title { get; set; }
        public byte NoticeFlag { get; set; }
        public string Email { get; set; }
        public byte Enable { get; set; }
        public byte Experience { get; set; }
        /// <summary>
        /// Arrives as an array, while AddEngineerParam sends the same permissions as PagePermits;
        /// the engineer test adds {1}, edits to {1, 3} and reads both back here.
        /// </summary>
        public int[] Permits { get; set; }
        public string Contact { get; set; }
        /// <summary>
        /// Starts as an empty string so a record whose Social is never set does not hold null.
        /// </summary>
        public string Social { get; set; } = string.Empty;
    }

    public class AddEngineerParam
    {
        public string UserName { get; set; }
        /// <summary>
        /// An int here, although CzRamsUserDto holds the role as a byte.
        /// </summary>
        public int UserRole { get; set; }
        public string Account { get; set; }
        public string Title { get; set; }
        public byte NoticeFlag { get; set; }
        public string Email { get; set; }
        public byte Enable { get; set; }
        public byte Experience { get; set; }
        public List<int> PagePermits { get; set; }
        public string Contact { get; set; }
        public string Social { get; set; }
    }

    /// <summary>
    /// 编辑工程师(Enable=3 删除；Password/OldPassword为Base64)
    /// </summary>
    public class EditEngineerParam : AddEngineerParam
    {
        public string UserId { get; set; }
        public string Password { get; set; }
        public string OldPassword { get; set; }
        /// <summary>
        /// The tests set it for edits made from engineer management (profile, permits, delete with
        /// Enable 3) and leave it false for a self password change, which also sends OldPassword.
        /// </summary>
        public bool FromManage { get; set; }
    }

    public class CzRamsEngineerListData
    {
        public int Total { get; set; }
        public List<CzRamsUserDto> Records { get; set; } = new List<CzRamsUserDto>();
    }

    public class CzRamsGetEngineerListResponse : CzCloudResponse
    {
        public CzRamsEngineerListData Data { get; set; }
    }

    /// <summary>
    /// 可分派的工程师
    /// </summary>
    public class AssignEngineerDto
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        public int Workload { get; set; }
        public bool IsOnline { get; set; }
        public bool IsOn { get; set; }
    }

    public class CzRamsAssignEngineerListData
    {
        /// <summary>
        /// Keep the spelling: the payload is bound to this property by name, and the tests read the
        /// engineer list through it.
        /// </summary>
        public List<AssignEngineerDto> EgineerList { get; set; } = new List<AssignEngineerDto>();
    }

    public class CzRamsGetAssignEngineerListResponse : CzCloudResponse
    {
        public CzRamsAssignEngineerListData Data { get; set; }
    }

    #endregion

    #region 预约

    /// <summary>
    /// 预约记录
    /// </summary>
    public class CzRamsAppointmentSignDto
    {
        public string Id { get; set; }
        public string ApplyUser { get; set; }
        public string ApplyOrg { get; set; }
        public string CreateTime { get; set; }
        public string AppointmentTime { get; set; }
        public string SignName { get; set; }
        public string SignType { get; set; }
        public string SignMac { get; set; }
        public string SignAddr { get; set; }
        public string SignWidth { get; set; }
        public string SignHeight { get; set; }
        public string ProgressUser { get; set; }
        public int ConnectStatus { get; set; }
        public int ConnectSpeed { get; set; }
        public long Duration { get; set; }
        /// <summary>
        /// AppointmentHistVm offers the AssistStatus values as the status filter; the tests use 1,
        /// 2 and 5.
        /// </summary>
        public int Status { get; set; }
    }

    /// <summary>
    /// 预约查询(PageRow=0 全部；Status 以逗号分隔)
    /// </summary>
    public class CzRamsQueryAppointmentsParam
    {
        public int PageNo { get; set; }
        public int PageRow { get; set; }
        /// <summary>
        /// AppointmentHistVm sends one value taken from the chosen option, or null when "all" is
        /// chosen.
        /// </summary>
        public string Status { get; set; }
        public string HandlerId { get; set; }
        public string ApplyOrg { get; set; }
    }

    public class CzRamsAppointmentListData
    {
        public int Total { get; set; }
        public List<CzRamsAppointmentSignDto> Records { get; set; } = new List<CzRamsAppointmentSignDto>();
    }

    public class CzRamsGetAppointmentListResponse : CzCloudResponse
    {
        public CzRamsAppointmentListData Data { get; set; }
    }

    /// <summary>
    /// 更新预约状态(分派时带处理人，拒绝时带原因)
    /// </summary>
    public class CzRamsUpdateAppointmentParam
    {
        public string Id { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// In the tests a user id takes or assigns the appointment, an empty string hands it back
        /// (with Remark as the reason), and null changes only Status.
        /// </summary>
        public string HandlerId { get; set; }
        public string Remark { get; set; }
    }

    public class CzRamsGetDataTextResponse : CzCloudResponse
    {
        public CzCloudDataItemListData Data { get; set; }
    }

    #endregion

    #region 客户屏连接

    public class CzRamsSignClientParam
    {
        /// <summary>
        /// The appointment id whose customer screen is to be reached.
        /// </summary>
        public string RecordId { get; set; }
    }

    public class CzRamsSignNpsClientData
    {
        public string ServerIp { get; set; }
        public int Port { get; set; }
    }

    public class CzRamsGetSignNpsClientResponse : CzCloudResponse
    {
        public CzRamsSignNpsClientData Data { get; set; }
    }

    /// <summary>
    /// 中转地址
    /// </summary>
    public class CzConnectIp
    {
        public string Ip { get; set; }
        public int Port { get; set; }
    }

    public class CzRamsSignNpsClientExt
    {
        public string FromUrl { get; set; }
        public CzConnectIp ServerIp { get; set; }
    }

    /// <summary>
    /// Not a CzCloudResponse: each ClientList entry pairs a FromUrl with a relay address, and the
    /// tests pass each pair to CzConnectInfo.SetAstConnection.
    /// </summary>
    public class CzRamsGetSignNpsClientResult
    {
        public int ErrorCode { get; set; }
        public List<CzRamsSignNpsClientExt> ClientList { get; set; } = new List<CzRamsSignNpsClientExt>();
    }

    #endregion

    #region 协助记录上传 测速

    /// <summary>
    /// 远程协助期间的设备请求记录
    /// </summary>
    public class CzRamsRequestParam
    {
        public string AppointId { get; set; }
        public string RequestCmd { get; set; }
        public int ReturnCode { get; set; }
        public int Progress { get; set; }
        public uint ProgressTime { get; set; }
    }

    public class CzRemoteUploadRequestParam
    {
        /// <summary>
        /// No initializer, so it stays null until the caller sets it.
        /// </summary>
        public List<CzRamsRequestParam> Records { get; set; }
    }

    public class CzRamsTestSpeedResponse : CzCloudResponse
    {
        /// <summary>
        /// 速度(B/s)
        /// </summary>
        public int Speed { get; set; }
    }

    public class CzTcpConnectResponse : CzCloudResponse
    {
        public long ResponseMiliSecond { get; set; }
    }

    #endregion
}
