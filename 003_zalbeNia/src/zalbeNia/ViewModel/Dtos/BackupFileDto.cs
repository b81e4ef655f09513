/*
 * Read-only display wrapper over one backup-file record that formats its size and time for a list.
 */
using System;
using jalnoRo.Common;
using jalnoRo.ScreenModel.Models.HttpUtilities;

namespace zalbeNia.ViewModel.Dtos
{
    public class BackupFileDto
    {
        CzSystemBackupFileInfo _obj;

        public BackupFileDto(CzSystemBackupFileInfo obj)
        {
            _obj = obj;
        }

        public string FileName
        {
            get { return _obj.FileName; }
        }

        public string FilePath
        {
            get { return _obj.FilePath; }
        }

        public string FileSize
        {
            // Divides the byte count by 1048576 and keeps two decimals, so 5242880 bytes shows
            // "5.00mb".
            get { return string.Format("{0:F2}mb",_obj.FileSize/1048576.0); }
        }

        public string BackupTime
        {
            // Replaces every "T" with a space, turning an ISO-style date-time into a readable one.
            get { return _obj.BackupTime.Replace("T"," "); }
        }
    }
}
