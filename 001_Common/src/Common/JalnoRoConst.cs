/*
 * Shared constants: menu ids, file and folder names, date format strings, data keys, address
 * offsets and screen-source codes. The date format strings are used by the ConvertHelper parsers,
 * which pad hour-only offsets so that the zzz specifier can match them.
 */
using System;

namespace jalnoRo.Common
{
    public class JalnoRoConst
    {
        /// <summary>
        /// Menu ids are grouped by thousands (1xxx, 2xxx, 3xxx), and within the 1xxx range entries
        /// that share a tens digit sit together, such as 1030 to 1032.
        /// </summary>
        public class Menu
        {
            public const int OverView = 1011;

            public const int Check = 1020;
            public const int Report = 1021;
            public const int AlarmLog = 1022;

            public const int Maintainence_S = 1030;
            public const int Configuration = 1031;
            public const int Components = 1032;

            public const int Setting = 1040;
            public const int WarningSetting = 1042;
            public const int AdvanceSetting = 1043;
            public const int SystemSetting = 1044;

            public const int Construction = 1050;
            public const int Drawings = 1051;
            public const int Instructions = 1052;

            public const int OperationLog = 1061;

            public const int Maintainence_M = 2010;
            public const int WarningRule = 2020;
            public const int AdvancedRule = 2030;

            public const int AppointmentList = 3010;
            public const int ServiceLogList = 3020;
            public const int EngineerList = 3030;

        }

        public const string KProjectJsonFile = "prjConfig.json";
        public const string KUserJsonFile = "userConfig.json";
        public const string KModelJsonFile = "model.json";
        public const string KScreenImage = "screen.jpg";
        public const string KProjectFolder = "MagerFiles";
        public const string KProductFolder = "ModelFiles";
        public const string KWorkFolder = "WorkPlace";
        public const string CmpDllDir1 = "dll";
        /// <summary>
        /// LogDir and BackupDir hold the same value, so both name the same folder.
        /// </summary>
        public const string LogDir = "Backup";
        public const string UpgradeDir = "UpgradeTool";
        public const string TempDir = "Temp";
        public const string BackupDir = "Backup";
        public const string TempExtractDir = "Extract";
        public const string SoftwareGzFile = "zalbeNia.tar";
        public const string UpgradeToolFile = "jalnoRoUpgradeTool.exe";

        public const string KeyPwd = "<key-password>";

        public const int KHttpApiDefaultPort = 80;


        /// <summary>
        /// The compact form parsed by ISO8601BackToDateTime; its zzz part needs a +hh:mm offset,
        /// which is why that parser pads hour-only offsets.
        /// </summary>
        public const string KIsoDateString = "yyyyMMddTHHmmsszzz";
        public const string KDateFormatTZ = "yyyy-MM-dd HH:mm:ss \"GMT\"zzz";
        /// <summary>
        /// A space-separated format with an offset, used by BackToDateTime after it turns 'T' into
        /// a space; KDateFormat is its fallback when no offset is found.
        /// </summary>
        public const string KDateFormatGTZ = "yyyy-MM-dd HH:mm:sszzz";
        public const string KDateFormatSTZ = "yyyy-MM-ddTHH:mm:ss";
        public const string KDateFormatIsoGTZ = "yyyy-MM-ddTHH:mm:sszzz";

        public const string KDateFormat = "yyyy-MM-dd HH:mm:ss";
        public const string KIsoDateStringNoTz = "yyyyMMddTHHmmss";
        public const string KDefaultDateStr = "2000-01-01";

        public const string KRamsDataKeyOrg = "organization";
        public const string KRamsDataKeyModel = "sign_model";

        public const string KEmptyIp = "127.0.0.1";
        public const string KEmptyMac = "00-00-00-00-00-00";
        public const int KFanAddrOffset = 4096;
        public const int KHubPortOffset = 100;
        public const int KFirstPortAddr = 1;
        public const int KFirstHubAddr = 1;
        public const int KFirstModuleAddr = 1;

        public const int PixelDotSize = 4;

        //Current Screen Source.
        public const Byte KLocalScreen = 1;
        public const Byte KCloudScreen = 2;
        public const Byte KAssistScreen = 3;
    }
}
