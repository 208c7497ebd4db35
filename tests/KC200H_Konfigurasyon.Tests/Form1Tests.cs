using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xunit;

namespace KC200H_Konfigurasyon.Tests
{
    public class Form1Tests
    {
        public Form1Tests()
        {
            // Form1 keeps Param.xml under HOME: the test command points HOME at a temporary folder.
            Assert.StartsWith(Path.GetTempPath(), Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            foreach (string File in Directory.GetFiles(Path.GetDirectoryName(TParam.FileName())))
                System.IO.File.Delete(File);
            Form1.Write = false;
        }

        static Form1 Open(string Port)
        {
            MainForm.CommPort = Port;
            Form1 Form = new Form1();
            Form.Show();
            return Form;
        }

        static string Text(Form Form, string Name)
        {
            return Form.Controls[Name].Text;
        }

        // Lets Form1's timer run until it has written Param.
        static void WaitForTheTimer()
        {
            for (int i = 0; i < 50 && Form1.Write; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
        }

        [Fact]
        public void OpeningReadsTheDeviceAndAWrittenTagReadsBack()
        {
            using (Line Line = new Line(3))
            {
                Form1 Form = Open(Line.Port);
                Assert.Equal(23.5f, DevParameters.PV);
                Assert.Equal(32, DevParameters.PVUnit);
                Assert.Equal("TT-101", Text(Form, "textBox1"));
                Assert.Equal(23.5f.ToString("0.00") + " °C", Text(Form, "label3"));
                Assert.Equal(7.76f.ToString("0.000") + " mA", Text(Form, "label5"));
                Assert.Equal(3 + 0x27 * 2 + 2, ComLog.Rx.Count);

                Form.Controls["textBox1"].Text = "TT-202";
                ((Button)Form.Controls["button2"]).PerformClick();
                Form.Controls["textBox1"].Text = "";
                ((Button)Form.Controls["button1"]).PerformClick();
                Assert.Equal("TT-202", Text(Form, "textBox1"));
                Form.Close();
            }
        }

        [Fact]
        public void TheTimerSavesParamWithThePortAndItsBackup()
        {
            Form1 Form = Open("/nonexistent/ttyUSB9");
            Assert.True(Form1.Write);
            WaitForTheTimer();

            Assert.False(Form1.Write);
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(TParam.FileName()), "BackupOfParam.xml")));
            Assert.Equal("/nonexistent/ttyUSB9", TParam.LoadFromFile(new XmlSerializer(typeof(TParam))).COMPort);
            Form.Close();
        }

        [Fact]
        public void EnglishTurnsTheTextsAndStaysChosen()
        {
            Form1 Form = Open("");
            Assert.Equal("OKU", Text(Form, "button1"));
            ((ComboBox)Form.Controls["comboBox1"]).SelectedItem = "English";

            Assert.Equal("English", Form1.Param.Dil);
            Assert.Equal("READ", Text(Form, "button1"));
            ((Button)Form.Controls["button3"]).PerformClick();
            Assert.Equal("SENT", Text(Application.OpenForms["ComLog"], "label1"));
            WaitForTheTimer();
            Application.OpenForms["ComLog"].Close();
            Form.Close();

            Form = Open("");
            Assert.Equal("English", Form1.Param.Dil);
            Assert.Equal("WRITE", Text(Form, "button2"));
            Form.Close();
        }

        [Fact]
        public void ASilentLineLeavesTheValuesAndSaysSo()
        {
            using (Line Line = new Line(0))
            {
                DevParameters.PV = 12.5f;
                Form1 Form = Open(Line.Port);

                Assert.Equal(12.5f, DevParameters.PV);
                Assert.Equal("Parametreler okunamadı: mrNORESPONSE", ComLog.Message[ComLog.index]);
                Form.Close();
            }
        }
    }
}
