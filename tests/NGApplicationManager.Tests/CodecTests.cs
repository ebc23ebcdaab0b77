using System.Collections.Generic;
using System.IO;
using System.Linq;
using NGSolutionGlobals;
using NGSynapseCodec;
using Xunit;

namespace NGApplicationManager.Tests
{
    public class CodecTests
    {
        private static string WriteFile(string name, string content)
        {
            string path = Path.Combine(TestEnvironment.Root, "Codecs", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        [Theory]
        [InlineData("PAABLS00-001-R00", "PAABLS00-002-R00", GlobalEnumerations.FirmwareCompareReturnCodes.OLDER_FIRMWARE_DETECTED)]
        [InlineData("PAABLS00-003-R00", "PAABLS00-002-R00", GlobalEnumerations.FirmwareCompareReturnCodes.NEWER_FIRMWARE_DETECTED)]
        [InlineData("paabls00-002-r00 ", "PAABLS00-002-R00", GlobalEnumerations.FirmwareCompareReturnCodes.OK)]
        [InlineData("PAABLS00-001-R00", "PAABLS00-001", GlobalEnumerations.FirmwareCompareReturnCodes.INVALID_FIRMWARE_INPUT)]
        [InlineData("NBRPUAAM", "NBRPUAAP", GlobalEnumerations.FirmwareCompareReturnCodes.OLDER_FIRMWARE_DETECTED)]
        [InlineData("NBRPUAAM", "XBRPUAAM", GlobalEnumerations.FirmwareCompareReturnCodes.INVALID_FIRMWARE_INPUT)]
        public void CompareFirmwareOrdersReleasesOfOneFamily(string firmware1, string firmware2, GlobalEnumerations.FirmwareCompareReturnCodes expected)
        {
            Assert.Equal(expected, TestEnvironment.Manager.CompareFirmware(firmware1, firmware2));
        }

        [Fact]
        public void BarcodeListForMDFHoldsTheTypesWithAnMDFValue()
        {
            ApplicationManager manager = TestEnvironment.Manager;

            List<BarcodeList> barcodes = manager.GetBarcodeListForMDF();

            Assert.Equal(3, manager.BarcodeListObj.Count);
            Assert.Equal(new[] { "BARCODE 128", "STANDARD BARCODE 25 (INTERLEAVED)" }, barcodes.Select(o => o.Name));
        }

        [Theory]
        [InlineData("1.1", GlobalEnumerations.IOReturnCodes.Success)]
        [InlineData("", GlobalEnumerations.IOReturnCodes.Success)]
        [InlineData("9.9", GlobalEnumerations.IOReturnCodes.VersionMismatch)]
        [InlineData("x", GlobalEnumerations.IOReturnCodes.VersionMismatch)]
        public void ConfigurationCompatibilityFollowsTheCompatibleVersions(string version, GlobalEnumerations.IOReturnCodes expected)
        {
            string path = WriteFile("version" + version + ".scncfg", "<scannerconfig version=\"" + version + "\" />");

            Assert.Equal(expected, TestEnvironment.Manager.CheckConfigurationCompatibility(path));
        }

        [Fact]
        public void FillBufferPadsToEightyBytesAndReplacesWhatIsNoBuffer()
        {
            ApplicationManager manager = TestEnvironment.Manager;

            string[] padded = manager.FillBuffer("0x01 0x00").Split(' ');
            string[] replaced = manager.FillBuffer("0x01 zz").Split(' ');

            Assert.Equal(80, padded.Length);
            Assert.Equal(new[] { "0x01", "0x00", "0x00" }, padded.Take(3));
            Assert.Equal(80, replaced.Length);
            Assert.All(replaced, o => Assert.Equal("0x00", o));
        }

        [Fact]
        public void SynapseBufferGivesBackItsCablesAndRefusesAnotherVersion()
        {
            SynapseCodec codec = TestEnvironment.Manager.GetSynapseCodec();
            Dictionary<int, string> cables = new Dictionary<int, string> { { 45001, "1" }, { 46002, "9600" }, { 45003, "0x0d" } };

            string buffer = codec.GetSynapseBuffer(cables, "1.0");
            Dictionary<string, List<string>> decoded = codec.DecodedBufferString(TestEnvironment.Manager.FillBuffer(buffer), "1.0");

            Assert.Equal(cables.OrderBy(o => o.Key), codec.GetCableConfiguration(buffer, "1.0").OrderBy(o => o.Key));
            Assert.Equal(new[] { "USB\0", "232\0" }, decoded.Keys);
            Assert.Equal(new[] { "45001=1", "45003=0x0d" }, decoded["USB\0"]);
            Assert.Throws<BufferDecodingFailedException>(() => codec.GetCableConfiguration(buffer, "2.0"));
            Assert.Throws<BufferDecodingFailedException>(() => codec.GetCableConfiguration("0x01 0x00 0x55 0x53", "1.0"));
        }
    }
}
