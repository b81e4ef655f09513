/*
 * Wraps System.IO to create, delete and copy files and directories. The two delete methods catch
 * any exception, log it through LogHelper with the path as the message, and return false.
 * CreateDirectory and DirectoryCopy let exceptions reach the caller.
 */
using System;
using System.IO;

namespace jalnoRo.Common
{
    public static class FileHelper
    {
        /// <summary>
        /// 创建目录（已存在时不处理）
        /// </summary>
        public static void CreateDirectory(string dirPath)
        {
            // Directory.CreateDirectory also accepts an existing directory, so this check only
            // skips a call that would do nothing.
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        public static bool DeleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                // A file that does not exist also counts as success, so true means the file is
                // gone afterwards.
                return true;
            }
            catch (Exception ex)
            {
                // The ?? stops a null path from reaching the logger as a null message.
                LogHelper.Error(filePath ?? "", ex);
                return false;
            }
        }

        /// <summary>
        /// 删除目录及其内容
        /// </summary>
        public static bool DeleteDir(string dirPath)
        {
            try
            {
                if (Directory.Exists(dirPath))
                {
                    // The recursive flag removes all files and subdirectories; without it, a
                    // directory that is not empty throws IOException.
                    Directory.Delete(dirPath, true);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error(dirPath ?? "", ex);
                return false;
            }
        }

        /// <summary>
        /// 复制目录（含子目录），同名文件覆盖
        /// </summary>
        public static void DirectoryCopy(string sourceDirPath, string destDirPath)
        {
            // Also creates any missing parent directories, and does nothing if the directory
            // already exists.
            Directory.CreateDirectory(destDirPath);
            foreach (string file in Directory.GetFiles(sourceDirPath))
            {
                // Passing overwrite true replaces files of the same name; files that exist only in
                // the destination are kept.
                File.Copy(file, Path.Combine(destDirPath, Path.GetFileName(file)), true);
            }
            foreach (string dir in Directory.GetDirectories(sourceDirPath))
            {
                // Recurses once for each subdirectory, and builds the same relative path under the
                // destination.
                DirectoryCopy(dir, Path.Combine(destDirPath, Path.GetFileName(dir)));
            }
        }
    }
}
