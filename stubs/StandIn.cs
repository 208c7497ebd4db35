/*
 * Stand-ins for what is not here (see README.md):
 * - Run with a DeviceType (1, 2 or 3): the transmitter on the other end of the stand-in serial
 *   line, on its standard input and output, which socat joins to the pty.
 *   3: a Modbus RTU slave at address 1 that answers functions 3 and 6 from its own registers
 *      (the parameter block 0x0000-0x0026 and 0xFC13); another register gets exception 2.
 *   2: answers every request with an exception (function code | 0x80, exception code 1).
 *   1: sends its 7-byte frame (0xDE, 0x4D, ..., 0xDC) over and over and answers nothing.
 *   A frame with a bad CRC gets no answer.
 * - Run with no arguments: the three programs that MainForm starts (the E-KC-100 program, the
 *   E-700 configuration program and the cable's driver setup), copied under their names by the
 *   build; it says that it was started and ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace StandIn
{
    static class Program
    {
        static Dictionary<int, ushort> Registers = new Dictionary<int, ushort>();

        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Stand-in " + AppDomain.CurrentDomain.FriendlyName + " started.");
                return 0;
            }

            int mode = int.Parse(args[0]);
            Stream input = Console.OpenStandardInput();
            Stream output = Console.OpenStandardOutput();
            Console.Error.WriteLine("Device stand-in " + mode + " ready.");

            if (mode == 1)
            {
                byte[] frame = { 0xDE, 0x4D, 0x00, 0x00, 0x00, 0x00, 0xDC };
                while (true)
                {
                    output.Write(frame, 0, frame.Length);
                    output.Flush();
                    Thread.Sleep(frame.Length * 11 * 1000 / 1200);
                }
            }

            for (int r = 0; r <= 0x26; r++)
                Registers[r] = 0;
            Registers[0xFC13] = 200;
            SetFloat(0x00, 23.5f);  // PV, °C
            SetFloat(0x04, 7.76f);  // CUR, mA
            SetFloat(0x08, 100f);   // Span
            Registers[0x1A] = 1;    // InputType
            Registers[0x1B] = 32;   // PVUnit: °C
            ushort[] tag = { 0x51, 0x4B, 0x71, 0xC3, 0x18, 0x20 }; // "TT-101" packed
            for (int k = 0; k < 6; k++)
                Registers[0x21 + k] = tag[k];

            List<byte> window = new List<byte>();
            int b;
            while ((b = input.ReadByte()) >= 0)
            {
                window.Add((byte)b);
                if (window.Count > 8)
                    window.RemoveAt(0);
                if (window.Count < 8 || Crc(window) != 0)
                    continue;
                List<byte> answer = Answer(mode, window.ToArray());
                window.Clear();
                if (answer == null)
                    continue;
                // A device answers once the request has crossed the line at 9600 baud (11 bits a byte)
                // and 3.5 characters of silence have passed.
                Thread.Sleep((int)((8 + 3.5) * 11 * 1000 / 9600) + 1);
                output.Write(answer.ToArray(), 0, answer.Count);
                output.Flush();
            }
            return 0;
        }

        static List<byte> Answer(int mode, byte[] q)
        {
            List<byte> a = new List<byte> { q[0], q[1] };
            int address = q[2] * 256 + q[3];
            int value = q[4] * 256 + q[5];
            if (mode == 3 && q[0] != 1)
                return null;
            if (mode != 3 || (q[1] != 3 && q[1] != 6))
                return Exception(a, 1);

            if (q[1] == 3)
            {
                a.Add((byte)(2 * value));
                for (int r = address; r < address + value; r++)
                {
                    if (!Registers.ContainsKey(r))
                        return Exception(a, 2);
                    a.Add((byte)(Registers[r] >> 8));
                    a.Add((byte)Registers[r]);
                }
            }
            else
            {
                if (!Registers.ContainsKey(address))
                    return Exception(a, 2);
                Registers[address] = (ushort)value;
                a.AddRange(new[] { q[2], q[3], q[4], q[5] });
            }
            return AddCrc(a);
        }

        static List<byte> Exception(List<byte> a, byte code)
        {
            return AddCrc(new List<byte> { a[0], (byte)(a[1] | 0x80), code });
        }

        static List<byte> AddCrc(List<byte> a)
        {
            ushort crc = Crc(a);
            a.Add((byte)crc);
            a.Add((byte)(crc >> 8));
            return a;
        }

        // Modbus CRC-16 (polynomial 0xA001, start 0xFFFF); over a frame with its CRC it gives 0.
        static ushort Crc(List<byte> data)
        {
            ushort crc = 0xFFFF;
            foreach (byte d in data)
            {
                crc ^= d;
                for (int j = 0; j < 8; j++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }

        static void SetFloat(int register, float value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            Registers[register] = (ushort)(bytes[3] << 8 | bytes[2]);
            Registers[register + 1] = (ushort)(bytes[1] << 8 | bytes[0]);
        }
    }
}
