/*
 * Implements a Modbus RTU master over a serial port. A caller builds a TModbusMessage with the Add
 * methods, passes it to TModbus.SendMessage, then reads Result and decodes the reply with the Take
 * methods. TModbus owns one worker thread running Sender. The caller and the worker hand the
 * message across with the ready, go and sent events, so one request is handled at a time and the
 * caller blocks until it is answered or its tries run out. Sender appends the CRC, retries, picks
 * the reply out of the incoming bytes and classifies it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO.Ports;

namespace KC200H_Konfigurasyon
{
    #region TModbus Serial Port and TCP communication according to master sends

    public enum TModbusConnectionType { NoConnection = 0, modbusTCP = 1, modbus485 = 2 };

    /// <summary>
    /// mrFUNERR means a CRC-valid reply whose function byte differs from the request's; mrERROR
    /// means a reply that failed the CRC check.
    /// </summary>
    public enum TModbusResult { mrOK = 0, mrNORESPONSE = 1, mrERROR = 2, mrFUNERR = 3 };

    public class TModbusMessage
    {
        public TModbusResult Result;
        public List<byte> Sent;
        public List<byte> Recieved;

        /// <summary>
        /// Number of writes Sender makes before giving up. Below 1, nothing is sent and Result
        /// keeps its previous value.
        /// </summary>
        public int TRY_COUNT;
        public int EstimatedResponseTime;

        public string IP;
        public TModbusConnectionType Type;

        public TRegisterType RegType;

        public TModbusMessage()
        {
            Result = TModbusResult.mrNORESPONSE;
            Sent = new List<byte>();
            Recieved = new List<byte>();

            TRY_COUNT = 1;
            EstimatedResponseTime = 50;
            Type = TModbusConnectionType.modbus485;
            RegType = TRegisterType.regInteger;
        }


        /// <summary>
        /// Needed before reuse, because Sender appends the two CRC bytes to Sent in place.
        /// </summary>
        public void Init()
        { 
            Result = TModbusResult.mrNORESPONSE;
            Sent.Clear();
            Recieved.Clear();
        }


        public void Add(byte Value)
        {
            Sent.Add(Value);
        }

        /// <summary>
        /// Big-endian: 300 (0x012C) is sent as 0x01 then 0x2C.
        /// </summary>
        public void AddShort(short Value)
        {
            Sent.Add((byte)((Value & 0xFF00) / 0x100));
            Sent.Add((byte)((Value & 0x00FF) / 0x1));
        }

        /// <summary>
        /// Also sent most significant byte first. 0xFF000000 is a uint literal, so the mask is done
        /// in long and a negative Value still yields its top byte.
        /// </summary>
        public void AddInt(int Value)
        {
            Sent.Add((byte)((Value & 0xFF000000) >> 24));
            Sent.Add((byte)((Value & 0x00FF0000) >> 16));
            Sent.Add((byte)((Value & 0x0000FF00) >> 8));
            Sent.Add((byte)(Value & 0x000000FF));
        }

        /// <summary>
        /// BitConverter returns the machine's byte order; on a little-endian machine, taking Helper
        /// in reverse puts the most significant byte first, matching AddShort.
        /// </summary>
        public void AddFloat(float Value)
        {
            byte[] Helper = BitConverter.GetBytes(Value);

            Sent.Add(Helper[3]);
            Sent.Add(Helper[2]);
            Sent.Add(Helper[1]);
            Sent.Add(Helper[0]);

        }

        /// <summary>
        /// Reads 16-bit register i counted from Ofset, big-endian: bytes 0x01 0x2C give 300. The
        /// cast to short turns 0xFF 0xFF into -1 in an unchecked context.
        /// </summary>
        public short TakeShort(int Ofset, int i)
        {
            return (short)(Recieved[Ofset + i * 2] * 256 + Recieved[Ofset + i * 2 + 1]);
        }

        public UInt16 TakeUnsignedShort(int Ofset, int i)
        {
            return (UInt16)(Recieved[Ofset + i * 2] * 256 + Recieved[Ofset + i * 2 + 1]);
        }

        /// <summary>
        /// The static overloads decode from a raw array at a byte offset. The instance ones index
        /// Recieved at Ofset plus i times the value's width.
        /// </summary>
        public static int TakeInt32(ref byte[] Buffer, int Ofset)
        {
            byte[] Helper = new byte[4];
            Helper[0] = Buffer[Ofset + 3];
            Helper[1] = Buffer[Ofset + 2];
            Helper[2] = Buffer[Ofset + 1];
            Helper[3] = Buffer[Ofset];

            return BitConverter.ToInt32(Helper, 0);
        }

        public UInt32 TakeUnsignedInt32(int Ofset, int i)
        {
            byte[] Helper = new byte[4];
            Helper[0] = Recieved[Ofset + i * 4 + 3];
            Helper[1] = Recieved[Ofset + i * 4 + 2];
            Helper[2] = Recieved[Ofset + i * 4 + 1];
            Helper[3] = Recieved[Ofset + i * 4];

            return BitConverter.ToUInt32(Helper, 0);
        }

        /// <summary>
        /// Maps each byte to the char with the same code.
        /// </summary>
        public string TakeString(int Start, int Length)
        {
            char[] TString = new char[Length];
            for (int i = 0; i < Length; i++)
                TString[i] = (char)Recieved[Start + i];

            return new string(TString, 0, Length);
        }

        public int TakeInt32(int Ofset, int i)
        {
            byte[] Helper = new byte[4];
            Helper[0] = Recieved[Ofset + i * 4 + 3];
            Helper[1] = Recieved[Ofset + i * 4 + 2];
            Helper[2] = Recieved[Ofset + i * 4 + 1];
            Helper[3] = Recieved[Ofset + i * 4];

            return BitConverter.ToInt32(Helper, 0);
        }

        public float TakeFloat(int Ofset, int i)
        {
            byte[] Helper = new byte[4];
            Helper[0] = Recieved[Ofset + i * 4 + 3];
            Helper[1] = Recieved[Ofset + i * 4 + 2];
            Helper[2] = Recieved[Ofset + i * 4 + 1];
            Helper[3] = Recieved[Ofset + i * 4];

            return BitConverter.ToSingle(Helper, 0);
        }

        public static float TakeFloat(ref byte[] Buffer, int Ofset)
        {
            byte[] Helper = new byte[4];
            Helper[0] = Buffer[Ofset + 3];
            Helper[1] = Buffer[Ofset + 2];
            Helper[2] = Buffer[Ofset + 1];
            Helper[3] = Buffer[Ofset];

            return BitConverter.ToSingle(Helper, 0);
        }

        public double TakeDouble(int Ofset, int i)
        {
            byte[] Helper = new byte[8];
            Helper[0] = Recieved[Ofset + i * 8 + 7];
            Helper[1] = Recieved[Ofset + i * 8 + 6];
            Helper[2] = Recieved[Ofset + i * 8 + 5];
            Helper[3] = Recieved[Ofset + i * 8 + 4];
            Helper[4] = Recieved[Ofset + i * 8 + 3];
            Helper[5] = Recieved[Ofset + i * 8 + 2];
            Helper[6] = Recieved[Ofset + i * 8 + 1];
            Helper[7] = Recieved[Ofset + i * 8];

            return BitConverter.ToDouble(Helper, 0);
        }

        public static double TakeDouble(ref byte[] Buffer, int Ofset)
        {
            byte[] Helper = new byte[8];
            Helper[0] = Buffer[Ofset + 7];
            Helper[1] = Buffer[Ofset + 6];
            Helper[2] = Buffer[Ofset + 5];
            Helper[3] = Buffer[Ofset + 4];
            Helper[4] = Buffer[Ofset + 3];
            Helper[5] = Buffer[Ofset + 2];
            Helper[6] = Buffer[Ofset + 1];
            Helper[7] = Buffer[Ofset];

            return BitConverter.ToDouble(Helper, 0);
        }

        public Int64 TakeLongInt(int Ofset, int i)
        {
            byte[] Helper = new byte[8];
            Helper[0] = Recieved[Ofset + i * 8 + 7];
            Helper[1] = Recieved[Ofset + i * 8 + 6];
            Helper[2] = Recieved[Ofset + i * 8 + 5];
            Helper[3] = Recieved[Ofset + i * 8 + 4];
            Helper[4] = Recieved[Ofset + i * 8 + 3];
            Helper[5] = Recieved[Ofset + i * 8 + 2];
            Helper[6] = Recieved[Ofset + i * 8 + 1];
            Helper[7] = Recieved[Ofset + i * 8];

            return BitConverter.ToInt64(Helper, 0);
        }

        /// <summary>
        /// Unlike TakeLongInt, the bytes are copied without reversal, so the value follows the
        /// machine's byte order; i is a plain byte index.
        /// </summary>
        public Int64 GetInt64(int i)
        {
            byte[] K = new byte[8];
            for (int j = 0; j < 8; j++)
                K[j] = Recieved[i + j];

            return BitConverter.ToInt64(K, 0);
        }

        public UInt64 TakeUnsignedLongInt(int Ofset, int i)
        {
            byte[] Helper = new byte[8];
            Helper[0] = Recieved[Ofset + i * 8 + 7];
            Helper[1] = Recieved[Ofset + i * 8 + 6];
            Helper[2] = Recieved[Ofset + i * 8 + 5];
            Helper[3] = Recieved[Ofset + i * 8 + 4];
            Helper[4] = Recieved[Ofset + i * 8 + 3];
            Helper[5] = Recieved[Ofset + i * 8 + 2];
            Helper[6] = Recieved[Ofset + i * 8 + 1];
            Helper[7] = Recieved[Ofset + i * 8];

            return BitConverter.ToUInt64(Helper, 0);
        }
    }


    /// <summary>
    /// ready is set by the worker when it is idle, go wakes it with a new Task or a stop request,
    /// and sent signals that Task.Result is final.
    /// </summary>
    public class TModbus
    {
        SerialPort Serial;
        public AutoResetEvent ready;
        public AutoResetEvent go;
        public AutoResetEvent sent;
        TModbusMessage Task;
        public bool Stop = false;
        public bool Started = false;

        private Thread Worker;
        public static string[] Ports;

        public TModbus()
        {
            Serial = new SerialPort("COM1", 38400, Parity.Even, 8, StopBits.One);
            Task = new TModbusMessage();
            ready = new AutoResetEvent(false);
            go = new AutoResetEvent(false);
            sent = new AutoResetEvent(false);
            Ports = SerialPort.GetPortNames();
        }

        /// <summary>
        /// Starts a new Sender thread on every call. If Serial.Open throws, no worker is started.
        /// </summary>
        public void Configure(string PortName, int Baud, Parity Prty, int DataBits, StopBits StopBit)
        {
            if (Serial.IsOpen) Serial.Close();

            Serial.PortName = PortName;
            Serial.BaudRate = Baud;
            Serial.Parity = Prty;
            Serial.DataBits = DataBits;
            Serial.StopBits = StopBit;
            Serial.Handshake = Handshake.None;
            Serial.Open();
            Stop = false;

            Worker = new Thread(Sender);
            Worker.IsBackground = true;
            Worker.Priority = ThreadPriority.Highest;
            Started = true;
            Worker.Start();
        }

        /// <summary>
        /// Starts a worker only when Started is false, so port settings can change under a running
        /// worker.
        /// </summary>
        public void Configure2(string PortName, int Baud, Parity Prty, int DataBits, StopBits StopBit)
        {
            if (Serial.IsOpen) Serial.Close();

            Serial.PortName = PortName;
            Serial.BaudRate = Baud;
            Serial.Parity = Prty;
            Serial.DataBits = DataBits;
            Serial.StopBits = StopBit;
            Serial.Handshake = Handshake.None;
            Serial.Open();

            if (!Started)
            {
                Stop = false;
                Worker = new Thread(Sender);
                Worker.IsBackground = true;
                Worker.Priority = ThreadPriority.Highest;
                Started = true;
                Worker.Start();
            }
        }

        /// <summary>
        /// go wakes the worker so it can see Stop and leave its loop; Close waits for it to end
        /// before closing the port.
        /// </summary>
        public void Close()
        {
            Stop = true;

            if (Started)
            {
                go.Set();

                if (!Worker.Join(0))
                {
                    Worker.Join();
                }

                Started = false;
            }

            Serial.Close();
        }

        /// <summary>
        /// Modbus CRC-16: start at 0xFFFF, XOR each byte in, then shift right eight times, XORing
        /// 0xA001 whenever a 1 bit drops out. When what is 1 it returns the high byte; any other
        /// value returns the low byte. An empty list gives 0xFF for either half.
        /// </summary>
        private ushort CRC(List<byte> Data, int what)
        {
            ushort Crc = 0xFFFF;
            ushort lsb;
            ushort current;
            for (int i = 0; i < Data.Count; i++)
            {
                current = Data[i];
                Crc ^= current;
                for (int j = 0; j < 8; j++)
                {
                    lsb = (ushort)(Crc & 0x01);
                    Crc >>= 1;
                    if (lsb == 1)
                        Crc ^= 0xA001;
                }
            }
            if (what == 1)
                return (ushort)((Crc & 0xFF00) / 0x100);
            else
                return (ushort)(Crc & 0x00FF);
        }

        /// <summary>
        /// Returns at once if no worker is started, leaving M.Result unchanged; otherwise it waits
        /// for the worker to be idle and then for sent.
        /// </summary>
        public void SendMessage(TModbusMessage M)
        {
            if (!Started) return;
            ready.WaitOne();
            Task = M;
            go.Set();
            sent.WaitOne();
        }

        /// <summary>
        /// Builds a function 6 request: slave, then register address and value, each as big-endian
        /// 16 bits. It waits 300 ms for the reply and makes one try.
        /// </summary>
        public TModbusResult SendWord(short Adres, short RegAdres, short Value)
        {
            TModbusMessage M = new TModbusMessage();
            M.Add((byte)Adres); M.Add(0x06); M.AddShort(RegAdres); M.AddShort(Value); M.EstimatedResponseTime = 300;
            SendMessage(M);
            return M.Result;
        }

        #region Send Private Messages

        /// <summary>
        /// Stop is checked right after waking, so Close ends the loop without sending.
        /// </summary>
        private void Sender()
        {
            try
            {
                while (!Stop)
                {
                    ready.Set();
                    go.WaitOne();
                    if (Stop) break;
                    int tryno = Task.TRY_COUNT;

                    bool gotIt = false;
                    // The CRC is appended low byte first, as Modbus RTU frames require.
                    ushort crc1 = CRC(Task.Sent, 0);
                    ushort crc2 = CRC(Task.Sent, 1);
                    Task.Sent.Add((byte)crc1);
                    Task.Sent.Add((byte)crc2);

                    while (tryno > 0 & !gotIt)
                    {
                        tryno--;
                        Serial.Write(Task.Sent.ToArray(), 0, Task.Sent.Count);
                        // Discards bytes received before the reply window, so only bytes that
                        // arrive during the sleep are parsed.
                        Serial.DiscardInBuffer();
                        Thread.Sleep(Task.EstimatedResponseTime);
                        Task.Recieved.Clear();

                        byte now = 0xFF, before = 0xFF;
                        bool filling = false;

                        // Skips bytes until one equal to the slave address is followed by the sent
                        // function code or that code plus 0x80; every byte after that is kept.
                        // Example: for a request 01 03 …, incoming bytes 00 01 03 02 … start the
                        // reply at 01 03.
                        while (Serial.BytesToRead > 0)
                        {
                            now = (byte)Serial.ReadByte();
                            if (filling)
                            {
                                Task.Recieved.Add(now);
                            }
                            else
                            {
                                if ((now == Task.Sent[1] || now == Task.Sent[1] + 0x80) && before == Task.Sent[0])
                                {
                                    Task.Recieved.Add(before);
                                    Task.Recieved.Add(now);
                                    filling = true;
                                }
                                else
                                {
                                    before = now;
                                }
                            }
                        }

                        // A valid CRC ends the retries with mrOK or mrFUNERR. A bad CRC or no
                        // reply leaves gotIt false, so the next try runs, and the last try's
                        // result stands.
                        if (Task.Recieved.Count > 0)
                        {
                            if (CheckCRC(Task.Recieved))
                            {
                                if (Task.Recieved.Count > 2 && Task.Sent.Count > 2 && Task.Recieved[1] == Task.Sent[1])
                                {
                                    Task.Result = TModbusResult.mrOK;
                                    gotIt = true;
                                }
                                else
                                {
                                    Task.Result = TModbusResult.mrFUNERR;
                                    gotIt = true;
                                }
                            }
                            else
                            {
                                Task.Result = TModbusResult.mrERROR;
                            }
                        }
                        else
                        {
                            Task.Result = TModbusResult.mrNORESPONSE;
                        }
                    }
                    if (Task.TRY_COUNT > 1 && !gotIt)
                    { 
                    }
                    sent.Set();
                }
            }
            catch (Exception)
            {
                // Still sets sent, so a caller waiting in SendMessage returns.
                Started = false;
                sent.Set();
            }
        }

        /// <summary>
        /// Running the CRC over a frame together with its two trailing CRC bytes gives zero when
        /// the frame is intact.
        /// </summary>
        private bool CheckCRC(List<byte> Data)
        {
            return CRC(Data, 0) == 0 & CRC(Data, 1) == 0;
        }

        #endregion
    }

    #endregion
}
