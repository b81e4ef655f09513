/*
 * Packs files into a tar archive and unpacks tar or gzip-compressed tar archives with
 * System.Formats.Tar. Both methods first create the target directory through FileHelper. They
 * catch any exception, log it under a fixed tag, and return false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Formats.Tar;
using System.IO;
using System.IO.Compression;

namespace jalnoRo.Common
{
    public static class FileZipHelper
    {
        /// <summary>
        /// 将文件打包为tar（文件放在包的根目录）
        /// </summary>
        /// <param name="files">要打包的文件</param>
        /// <param name="targetDir">tar所在目录</param>
        /// <param name="tarName">tar文件名</param>
        public static bool TarFile(List<string> files, string targetDir, string tarName)
        {
            try
            {
                FileHelper.CreateDirectory(targetDir);
                // File.Create truncates an existing archive that has the same name.
                using (var stream = File.Create(Path.Combine(targetDir, tarName)))
                using (var writer = new TarWriter(stream, TarEntryFormat.Ustar, false))
                {
                    foreach (var file in files)
                    {
                        // Each entry takes only the file name, so the archive is flat: two inputs
                        // with the same name from different folders get the same entry name.
                        writer.WriteEntry(file, Path.GetFileName(file));
                    }
                }
                // True is returned only after the writer is disposed, which is when the
                // end-of-archive records are written.
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("<TarFile>", ex);
                return false;
            }
        }

        /// <summary>
        /// 解压tar.gz（也接受未压缩的tar）到指定目录
        /// </summary>
        public static bool ExtractTarGz(string tarFile, string extractDir)
        {
            try
            {
                FileHelper.CreateDirectory(extractDir);
                using (var stream = File.OpenRead(tarFile))
                {
                    // 0x1f 0x8b are the gzip magic bytes. The && reads the second byte only if the
                    // first matched, and a file that is empty or too short gives -1 and is read as
                    // plain tar.
                    bool isGz = stream.ReadByte() == 0x1f && stream.ReadByte() == 0x8b;
                    // Rewinds, so the decompressor or the tar reader starts at the first byte.
                    stream.Position = 0;
                    using (Stream tar = isGz ? new GZipStream(stream, CompressionMode.Decompress) : stream)
                    {
                        // The type is fully qualified because the TarFile method of this class
                        // hides the type name. Passing true overwrites existing files in
                        // extractDir.
                        System.Formats.Tar.TarFile.ExtractToDirectory(tar, extractDir, true);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("<ExtractTarGz>", ex);
                return false;
            }
        }
    }
}
