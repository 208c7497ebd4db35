/*
 * Stores an object of type T as XML in a file and in a copy named with a BackupOf prefix beside
 * it. Read uses the main file first. It falls back to the backup only when the main file exists
 * but yields null or fails to deserialize. If the backup fails too, a default T is created. The
 * one-argument write methods write both files and show failures in a message box instead of
 * throwing.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace KC200H_Konfigurasyon
{
    class TFiler
    {
        public TFiler()
        {
        }

    }

    public interface MyBlockInterface
    {
        void WriteToFile();
    }

    public class TFileIO<T> where T : MyBlock, MyBlockInterface, new()
    {
        public string FileName;

        /// <summary>
        /// Example: data\set.xml gives data\BackupOfset.xml.
        /// </summary>
        public string BackupName()
        {
            return Path.GetDirectoryName(FileName)+"\\BackupOf"+Path.GetFileName(FileName);
        }

        public TFileIO(string F)
        {
            FileName = F;
        }

        /// <summary>
        /// A restored backup has WriteToFile called on it. Read("", CF) finds no file, so the last
        /// fallback is a new default T.
        /// </summary>
        public T ReadBackUp(XmlSerializer CF)
        {
            try
            {
                T Result = Read(BackupName(), CF);
                Result.WriteToFile();
                return Result;
            }
            catch (Exception)
            {
                return Read("", CF);
            }
        }

        public T Read()
        {
            XmlSerializer CF = new XmlSerializer(typeof(T));
            return Read(CF);
        }

        public T Read(XmlSerializer CF)
        {
            try
            {
                T Result = Read(FileName, CF);
                if (Result == null) return ReadBackUp(CF);
                return Result;
            }
            catch (Exception)
            {
                return ReadBackUp(CF);
            }
        }

        /// <summary>
        /// A missing file is not an error: a new T is created and WriteToFile is called on it, and
        /// the backup is not consulted.
        /// </summary>
        public T Read(String FileName, XmlSerializer CF)
        {
            if (File.Exists(FileName))
            {
                // The whole file is copied into memory and the file is closed before
                // deserializing; the stream position is still 0, so Deserialize reads from the
                // start.
                FileStream FS = new FileStream(FileName, FileMode.Open, FileAccess.Read);
                MemoryStream MS = new MemoryStream();
                MS.SetLength(FS.Length);
                FS.Read(MS.GetBuffer(), 0, (int)FS.Length);
                FS.Close();
                T Result = (T)CF.Deserialize(MS);
                MS.Close();
                MS = null;
                return Result;
            }
            else
            {
                T result = new T();
                result.WriteToFile();
                return result;
            }
        }

        public void Write(T O, String File)
        {
            XmlSerializer CF = new XmlSerializer(typeof(T));

            FileStream FS = new FileStream(File,FileMode.Create, FileAccess.ReadWrite);
            CF.Serialize(FS, O);
            FS.Close();
        }

        public void Write(T O)
        {
            try
            {
                Write(O, FileName);
                Write(O, BackupName());
            }
            catch (Exception E)
            {
                MessageBox.Show(E.Message);
            }
        }

        public void WriteFileOverMemory(T O)
        {
            try
            {
                WriteFileOverMemory(O, FileName);
            }
            catch (Exception E)
            {
                MessageBox.Show(E.Message);
            }
        }

        /// <summary>
        /// The data is serialized once and the same bytes go to both files. The backup path always
        /// comes from the FileName field, even when another path is passed.
        /// </summary>
        public void WriteFileOverMemory(T O,string FileName)
        {
            XmlSerializer CF = new XmlSerializer(typeof(T));
            MemoryStream MS = new MemoryStream();
            CF.Serialize(MS, O);

            FileStream FS = new FileStream(FileName, FileMode.Create, FileAccess.ReadWrite);
            MS.WriteTo(FS);
            FS.Close();

            FS = new FileStream(BackupName(), FileMode.Create, FileAccess.ReadWrite);
            MS.WriteTo(FS);
            FS.Close();
            MS.Close();
            MS = null;
        }
    }
}
