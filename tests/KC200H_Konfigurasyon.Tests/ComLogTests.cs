using System.Collections.Generic;
using Xunit;

namespace KC200H_Konfigurasyon.Tests
{
    public class ComLogTests
    {
        [Fact]
        public void TwentySlotsFillThenTheTwentyFirstMessageStandsAlone()
        {
            using (new ComLog())
            {
                for (int i = 0; i < 20; i++)
                    ComLog.RefreshListbox(new List<byte> { (byte)i }, new List<byte> { 1, 3 }, "M" + i);
                Assert.Equal("M19", ComLog.Message[19]);
                Assert.Equal(new byte[] { 19 }, ComLog.Rx.ToArray());

                ComLog.RefreshListbox(new List<byte>(), new List<byte>(), "M20");

                Assert.Equal(0, ComLog.index);
                Assert.Equal(new[] { "M20", null }, new[] { ComLog.Message[0], ComLog.Message[1] });
            }
        }
    }
}
