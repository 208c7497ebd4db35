using System.IO.Ports;
using System.Threading.Tasks;
using Xunit;

namespace KC200H_Konfigurasyon.Tests
{
    public class TModbusTests
    {
        [Fact]
        public void MessageAddsAndTakesHighByteFirst()
        {
            TModbusMessage Mesaj = new TModbusMessage();
            Mesaj.AddShort(-2);
            Mesaj.AddInt(0x01020304);
            Mesaj.AddFloat(23.5f);

            Assert.Equal(new byte[] { 0xFF, 0xFE, 0x01, 0x02, 0x03, 0x04, 0x41, 0xBC, 0x00, 0x00 }, Mesaj.Sent.ToArray());
            Mesaj.Recieved.AddRange(Mesaj.Sent);
            Assert.Equal(-2, Mesaj.TakeShort(0, 0));
            Assert.Equal(0xFFFE, Mesaj.TakeUnsignedShort(0, 0));
            Assert.Equal(0x01020304, Mesaj.TakeInt32(2, 0));
            Assert.Equal(23.5f, Mesaj.TakeFloat(2, 1));
        }

        static TModbusMessage Read(TModbus Comm, short Address, short Count)
        {
            TModbusMessage Mesaj = new TModbusMessage();
            Mesaj.Add(1);
            Mesaj.Add(3);
            Mesaj.AddShort(Address);
            Mesaj.AddShort(Count);
            Mesaj.EstimatedResponseTime = 300;
            Comm.SendMessage(Mesaj);
            return Mesaj;
        }

        static TModbus Open(Line Line)
        {
            TModbus Comm = new TModbus();
            Comm.Configure(Line.Port, 9600, Parity.Even, 8, StopBits.One);
            return Comm;
        }

        [Fact]
        public void ReadsTheBlockAndWritesARegister()
        {
            using (Line Line = new Line(3))
            {
                TModbus Comm = Open(Line);
                TModbusMessage Block = Read(Comm, 0, 0x27);
                Assert.Equal(TModbusResult.mrOK, Block.Result);
                Assert.Equal(3 + 0x27 * 2 + 2, Block.Recieved.Count);
                Assert.Equal(23.5f, Block.TakeFloat(3, 0));

                Assert.Equal(TModbusResult.mrOK, Comm.SendWord(1, 0x21, 0x55));
                Assert.Equal(0x55, Read(Comm, 0x21, 1).TakeShort(3, 0));
                Comm.Close();
            }
        }

        [Fact]
        public void AnExceptionAnswerIsFunctionErrorAndSilenceIsNoResponse()
        {
            using (Line Line = new Line(3))
            {
                TModbus Comm = Open(Line);
                Assert.Equal(TModbusResult.mrFUNERR, Read(Comm, 0x100, 1).Result);
                Comm.Close();
            }
            using (Line Line = new Line(0))
            {
                TModbus Comm = Open(Line);
                TModbusMessage Mesaj = Read(Comm, 0, 1);
                Assert.Equal(TModbusResult.mrNORESPONSE, Mesaj.Result);
                Comm.Close();
                Assert.Equal(8, Mesaj.Sent.Count);
            }
        }

        [Fact]
        public async Task ALostLineReleasesEachSender()
        {
            TModbus Comm;
            using (Line Line = new Line(3))
                Comm = Open(Line);

            Task<TModbusResult> Write = Task.Run(() => Comm.SendWord(1, 0x21, 0x55));
            Assert.Same(Write, await Task.WhenAny(Write, Task.Delay(5000)));
            Assert.Equal(TModbusResult.mrNORESPONSE, await Write);
            Assert.False(Comm.Started);
            Assert.Equal(TModbusResult.mrNORESPONSE, Read(Comm, 0, 1).Result);
            Comm.Close();
        }
    }
}
