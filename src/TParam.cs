/*
 * Holds the application settings (code, serial port name, interface language and device address)
 * and stores them as XML in Param.xml under the user's Documents folder. A new instance starts
 * with fixed defaults, and LoadFromFile reads a saved instance back using the serializer the
 * caller supplies. WriteToFile only sets Form1.Write, while WriteToFileDirect writes at once while
 * holding Form1.lockerParam.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace KC200H_Konfigurasyon
{
    public class TParam : MyBlock, MyBlockInterface
    {
        public string Code;
        public string COMPort;
        public string Dil;
        public int DeviceID;

        public TParam()
        {
            this.Default();
            this.Init();
        }

        public void Default()
        {
            this.Code = "10";
            this.COMPort = "COM1";
            this.Dil = "Türkçe";
            this.DeviceID = 50;
        }

        public void Init()
        {
        }

        public void WriteToFile()
        {
            Form1.Write = true;
        }

        public void WriteToFileDirect()
        {
            lock (Form1.lockerParam)
            {
                new TFileIO<TParam>(TParam.FileName()).Write(this);
            }
        }

        /// <summary>
        /// Shallow copy: all four field values are copied, and the strings stay shared.
        /// </summary>
        public static TParam CopyofObject(TParam P)
        {
            return (TParam)P.MemberwiseClone();
        }

        public static TParam LoadFromFile(string FName, XmlSerializer CF)
        {
            return new TFileIO<TParam>(FName).Read(CF);
        }

        public static TParam LoadFromFile(XmlSerializer CF)
        {
            return TParam.LoadFromFile(TParam.FileName(), CF);
        }

        /// <summary>
        /// Creates the folder if it is missing, so every call may touch the disk.
        /// </summary>
        public static string FileName()
        {
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) +
                                "\\QUARERIX\\EKC200Konfigurasyon\\";
            if (!Directory.Exists(folderPath))
                Directory.CreateDirectory(folderPath);
            return folderPath + "Param.xml";
        }
    }
}
