using System.Reflection;
using Xunit;

namespace KC200H_Konfigurasyon.Tests
{
    public class MainFormTests
    {
        // Runs one of the scan's private probes on Port, as ScanDevice does, and gives DeviceType.
        static int Probe(string Method, string Port)
        {
            MainForm Form = new MainForm();
            MainForm.CommPort = "";
            typeof(MainForm).GetMethod(Method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { Port });
            int DeviceType = (int)typeof(MainForm).GetField("DeviceType", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
            Assert.Equal(DeviceType == 0 ? "" : Port, MainForm.CommPort);
            Form.Dispose();
            return DeviceType;
        }

        [Theory]
        [InlineData(3)]
        [InlineData(2)]
        public void FindKC200TellsANormalAnswerFromAnExceptionAnswer(int DeviceType)
        {
            using (Line Line = new Line(DeviceType))
                Assert.Equal(DeviceType, Probe("FindKC200", Line.Port));
        }

        [Fact]
        public void FindKC100RecognisesTheFrame()
        {
            using (Line Line = new Line(1))
                Assert.Equal(1, Probe("FindKC100", Line.Port));
        }

        [Fact]
        public void ASilentLineIsNoDevice()
        {
            using (Line Line = new Line(0))
            {
                Assert.Equal(0, Probe("FindKC100", Line.Port));
                Assert.Equal(0, Probe("FindKC200", Line.Port));
            }
        }
    }
}
