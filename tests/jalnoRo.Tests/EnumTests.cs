using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using Xunit;

namespace jalnoRo.Tests
{
    public class EnumTests
    {
        [Fact]
        public void ToCmdStr_OfAnAliasGivesTheCommandOfItsCanonicalRequest()
        {
            Assert.Equal("getControlEventLogTable", EMagerRequest.MonitorGetCtrLog.ToCmdStr());
            Assert.Equal("login", EMagerRequest.AccountLogin.ToCmdStr());
            Assert.Equal("hubStatus", EMagerRequest.GET_HUB_STATUS.ToCmdStr());
            Assert.Equal("OLEDUpgrade", EMagerRequest._440_UPGRADE_OLED.ToCmdStr());
            Assert.Equal("getSystemDiagnosisProgress", EMagerRequest.获取系统诊断进度.ToCmdStr());
            // 以整数调用（alriZa 的写法）
            Assert.Equal("SetSFTPSetting", ((int)EMagerRequest.CmSetFtpConnection).ToCmdStr());
        }

        [Fact]
        public void SuccessAndKeyExpiredNamesEqualTheDeviceCodesAndWhatParseReposoneContentReturns()
        {
            // 设备原始码：0 成功，255 Key失效
            foreach (var ok in new[] { EErrorCode.Succ, EErrorCode.Ok, EErrorCode.EC_OK, EErrorCode.ConfirmSuccess, EErrorCode.成功,
                EErrorCode.ERROR_SUCCESS, EErrorCode.jalnoro_sys_success, EErrorCode.SUCCESS, EErrorCode.EErrorCode_NONE, EErrorCode.NULL, EErrorCode.NoError, EErrorCode.ErrorSuccess })
            {
                Assert.Equal(JalnoRoHttpCode.KSuccess, (int)ok);
            }
            Assert.Equal(JalnoRoHttpCode.KTokenInvalidate, (int)EErrorCode.First);
            Assert.Equal(JalnoRoHttpCode.KTokenInvalidate, (int)EErrorCode.OtherError);
            Assert.Equal(JalnoRoHttpCode.KTokenInvalidate, (int)ECommError.令牌失效);
            // ParseReposoneContent 对 255 返回 EC_AUTHERR；各调用处用自己的名称（或字面 13）比较
            foreach (var expired in new[] { EErrorCode.TokenInvalid, EErrorCode.TokenInvalide, EErrorCode.UserHasLoggedOutOrExpired, EErrorCode.MagerRamsTokenInvalid,
                EErrorCode.TokenExpired, EErrorCode.未授权, EErrorCode.TokenerrorOrTimeout, EErrorCode.Unauthorized })
            {
                Assert.Equal(EErrorCode.EC_AUTHERR, expired);
            }
            Assert.Equal(13, (int)EErrorCode.EC_AUTHERR);
            Assert.NotEqual(EErrorCode.EC_AUTHERR, EErrorCode.EC_Connect_Error);
        }

        [Fact]
        public void ProgressTypesAndComponentTypesPassedByThePagesReachTheirBranches()
        {
            Assert.Equal(EProcessType.Chip_Upgrade, EProcessType.UPGRADE_HUB);
            Assert.Equal(EProcessType.RaaS_Upgrade, EProcessType.UPGRADE_EGRAMER);
            Assert.Equal(EProcessType.System_Backup, EProcessType.BackupSys);
            Assert.Equal(EProcessType.ExportEventLog, EProcessType.DownloadLog);
            Assert.Equal(EProcessType.Diagnose, EProcessType.CheckReport);
            Assert.Equal(EProcessType.Module_Upgrade_Multi, EProcessType.UPDATING);
            Assert.Equal(EProcessType.Module_Upgrade_Multi, EProcessType.PROCES_UPGRADE_TILE);
            Assert.Equal(EProcessType.WarningSetting_Multi, EProcessType.WarningConfigOn);
            Assert.Equal(EProcessType.AdvanceSetting_Multi, EProcessType.PendingConfigOn);
            Assert.NotEqual(EProcessType.Chip_Upgrade, EProcessType.RaaS_Upgrade);
            // 页面传 Tiler/Fanner，窗口判 Egramer，VM 判 Hub/Fan
            Assert.Equal(EMagerComponentType.Hub, EMagerComponentType.Tiler);
            Assert.Equal(EMagerComponentType.Fan, EMagerComponentType.Fanner);
            Assert.Equal(EMagerComponentType.Egramer, EMagerComponentType.Fanner);
            Assert.Equal("hub", EMagerComponentType.HUB.GetDescription().ToLower());
        }
    }
}
