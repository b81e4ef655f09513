/*
 * Checks three helpers from jalnoRo.Common: the command string a device request maps to, the file
 * extension of an upgrade file type, and JSON reading that gives the default value instead of
 * throwing.
 */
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
            // 99 is not a defined EUpgradeFileType, so this pins the fallback for an unknown type
            // to the wildcard "*".
            Assert.Equal("*", ((EUpgradeFileType)99).ToExt());
        }

        [Fact]
        public void DeserializeToObject_GivesDefaultOnEmptyOrInvalidJson()
        {
            // Sample is a class, so the default that empty or malformed JSON gives is null.
            Assert.Null(SerializerHelper.DeserializeToObject<Sample>(""));
            Assert.Null(SerializerHelper.DeserializeToObject<Sample>("{not json"));
            Assert.Equal(255, SerializerHelper.DeserializeToObject<Sample>("{\"ErrorCode\":255}").ErrorCode);
        }
    }
}
