using Xunit;

namespace KC200H_Konfigurasyon.Tests
{
    public class DevParametersTests
    {
        [Fact]
        public void InitFillsTheTablesAndTheDefaults()
        {
            DevParameters.Init();

            Assert.Equal(new float[] { -200f, -60f, 100f, 0f }, new[] { DevParameters.MinValues[0], DevParameters.MinValues[9], DevParameters.MinValues[10], DevParameters.MinValues[21] });
            Assert.Equal(new float[] { 840f, 240f, 1800f, 5000f }, new[] { DevParameters.MaxValues[3], DevParameters.MaxValues[4], DevParameters.MaxValues[10], DevParameters.MaxValues[21] });
            Assert.Equal(new float[] { 25f, 100f, 50f, 25f }, new[] { DevParameters.SpanValues[0], DevParameters.SpanValues[16], DevParameters.SpanValues[18], DevParameters.SpanValues[20] });
            Assert.Equal(1, DevParameters.InputType);
            Assert.Equal(32, DevParameters.PVUnit);
            Assert.Equal("????????", DevParameters.ConvertPackedtoASCII(DevParameters.TAG, 6));
        }

        [Theory]
        [InlineData(5, 32, 100f, 100f)]
        [InlineData(5, 33, 100f, 212f)]
        [InlineData(19, 34, 100f, 671.67f)]
        [InlineData(0, 35, 100f, 373.1f)]
        [InlineData(20, 58, 1500f, 1.5f)]
        [InlineData(20, 33, 1500f, 1500f)]
        [InlineData(21, 163, 2500f, 2.5f)]
        [InlineData(21, 58, 2500f, 2500f)]
        [InlineData(22, 33, 100f, 100f)]
        public void PVConversionFollowsInputTypeAndUnitAndReverses(short InputType, short Unit, float Value, float Converted)
        {
            DevParameters.InputType = InputType;

            Assert.Equal(Converted, DevParameters.ConvertPVValue(Value, Unit), 3);
            Assert.Equal(Value, DevParameters.ConvertPVValue1(Converted, Unit), 3);
        }

        [Fact]
        public void TagPacksSixBitsACharacterAndUnpacksWithoutTrailingSpaces()
        {
            Assert.Equal(new short[] { 0x04, 0x20, 0x20, 0x82, 0x08, 0x20 }, DevParameters.ConvertASCIItoPacked("AB@", 6));
            Assert.Equal("AB@", DevParameters.ConvertPackedtoASCII(new short[] { 0x04, 0x20, 0x20, 0x82, 0x08, 0x20 }, 6));
            Assert.Equal("TT-101", DevParameters.ConvertPackedtoASCII(DevParameters.ConvertASCIItoPacked("TT-101", 6), 6));
            Assert.Equal("A B1?", DevParameters.ConvertPackedtoASCII(DevParameters.ConvertASCIItoPacked("A B1?   ", 6), 6));
        }
    }
}
