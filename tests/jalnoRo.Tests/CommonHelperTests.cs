using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using Xunit;

namespace jalnoRo.Tests
{
    public class CommonHelperTests
    {
        private class Sample { public int ErrorCode { get; set; } }

        [Fact]
        public void ToCmdStr_GivesTheDeviceCommandOfARequest()
        {
            Assert.Equal("login", EMagerRequest.UserLogin.ToCmdStr());
            Assert.Equal("getStatusEventLogTable", EMagerRequest.GetStatusEventlogList.ToCmdStr());
        }

        [Fact]
        public void ToExt_GivesTheExtensionTheUpgradeFilesAreNamedWith()
        {
            Assert.Equal("pga", EUpgradeFileType.EFpga.ToExt());
            Assert.Equal("cpu", EUpgradeFileType.ECpu.ToExt());
            Assert.Equal("*", ((EUpgradeFileType)99).ToExt());
        }

        [Fact]
        public void DeserializeToObject_GivesDefaultOnEmptyOrInvalidJson()
        {
            Assert.Null(SerializerHelper.DeserializeToObject<Sample>(""));
            Assert.Null(SerializerHelper.DeserializeToObject<Sample>("{not json"));
            Assert.Equal(255, SerializerHelper.DeserializeToObject<Sample>("{\"ErrorCode\":255}").ErrorCode);
            Assert.Null(((string)null).DeserializeToObject<Sample>());
            Assert.Null("{not json".DeserializeToObject<Sample>());
            Assert.Equal(255, "{\"ErrorCode\":255}".DeserializeToObject<Sample>().ErrorCode);
        }

        [Fact]
        public void QueueLength_DropsTheOldestPastItsCapacity()
        {
            var que = new QueueLength<string>(2);
            que.Enqueue("a");
            que.Enqueue("b");
            que.Enqueue("c");
            Assert.Equal(2, que.Count);
            Assert.Equal("b", que.Dequeue());
            Assert.Equal("c", que.Dequeue());
            Assert.Null(que.Dequeue());
        }

        [Fact]
        public void FileZipHelper_PacksAndExtractsTarAndTarGz()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                var files = new List<string>();
                for (int i = 0; i < 2; i++)
                {
                    string f = Path.Combine(dir, $"f{i}.mod");
                    File.WriteAllText(f, "content" + i);
                    files.Add(f);
                }
                Assert.True(FileZipHelper.TarFile(files, Path.Combine(dir, "work"), "tiles.tar"));
                string tar = Path.Combine(dir, "work", "tiles.tar");

                Assert.True(FileZipHelper.ExtractTarGz(tar, Path.Combine(dir, "x1")));
                Assert.Equal("content1", File.ReadAllText(Path.Combine(dir, "x1", "f1.mod")));

                string gz = Path.Combine(dir, "upgrade.tar");
                using (var src = File.OpenRead(tar))
                using (var dst = new GZipStream(File.Create(gz), CompressionMode.Compress))
                {
                    src.CopyTo(dst);
                }
                Assert.True(FileZipHelper.ExtractTarGz(gz, Path.Combine(dir, "x2")));
                Assert.Equal("content0", File.ReadAllText(Path.Combine(dir, "x2", "f0.mod")));

                Assert.False(FileZipHelper.ExtractTarGz(Path.Combine(dir, "missing.tar"), Path.Combine(dir, "x3")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
