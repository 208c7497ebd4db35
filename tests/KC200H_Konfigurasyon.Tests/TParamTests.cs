/*
 * Tests that TParam.LoadFromFile reads back a file written through TFileIO, returns defaults when
 * the file is missing, and recovers a corrupt file's values from a "BackupOf" copy beside it.
 * Form1.Write is a shared static flag, so each test clears it before loading and then checks
 * whether loading set it.
 */
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace KC200H_Konfigurasyon.Tests
{
    public class TParamTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own random temp path that
        /// starts out absent.
        /// </summary>
        readonly string FileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
        readonly XmlSerializer CF = new XmlSerializer(typeof(TParam));

        [Fact]
        public void ASavedParamReadsBack()
        {
            TParam Param = new TParam { COMPort = "/dev/ttyUSB0", Dil = "English", DeviceID = 7 };
            new TFileIO<TParam>(FileName).Write(Param);
            Form1.Write = false;

            TParam Read = TParam.LoadFromFile(FileName, CF);

            // Code is never set here, yet "10" is expected back.
            Assert.Equal(new object[] { "10", "/dev/ttyUSB0", "English", 7 }, new object[] { Read.Code, Read.COMPort, Read.Dil, Read.DeviceID });
            Assert.False(Form1.Write);
        }

        [Fact]
        public void AMissingFileGivesTheDefaultsAndAsksForAWrite()
        {
            Form1.Write = false;

            TParam Read = TParam.LoadFromFile(FileName, CF);

            Assert.Equal(new object[] { "10", "COM1", "Türkçe", 50 }, new object[] { Read.Code, Read.COMPort, Read.Dil, Read.DeviceID });
            Assert.True(Form1.Write);
        }

        [Fact]
        public void ACorruptFileFallsBackToItsBackup()
        {
            new TFileIO<TParam>(FileName).Write(new TParam { Dil = "English" });
            // Truncated XML cannot deserialize, so the expected "English" can only come from the
            // backup.
            File.WriteAllText(FileName, "<TParam><Dil>");
            Form1.Write = false;

            TParam Read = TParam.LoadFromFile(FileName, CF);

            Assert.Equal("English", Read.Dil);
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(FileName), "BackupOf" + Path.GetFileName(FileName))));
            Assert.True(Form1.Write);
            new TFileIO<TParam>(FileName).Write(Read, FileName);
        }
    }
}
