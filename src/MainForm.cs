/*
 * Detects which serial device family is attached and hands off to the matching configuration
 * program. MainForm_Load starts ScanDevice on a background thread. That thread probes every serial
 * port with FindKC100, which only listens at 1200 baud, and with FindKC200, which sends a Modbus
 * read at 9600 baud through TModbus, until one of them sets DeviceType. After the user confirms,
 * it starts an external program or opens Form1. The scan thread and the UI share the static flags
 * ScanStat, FormClsStat and FormHideStat, which timer1_Tick polls on the UI thread to update
 * label1 and to hide or close the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace KC200H_Konfigurasyon
{
    public class MainForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.PictureBox pictureBox5;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.PictureBox pictureBox4;
        private System.Windows.Forms.Button button6;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Timer timer1;
        public static Form1 Form1P;
        /// <summary>
        /// Refreshed after every scan pass, so a port plugged in during scanning is tried on the
        /// next pass.
        /// </summary>
        public static string[] Ports;
        private DialogResult WarnMessage;
        /// <summary>
        /// IsBackground lets the process exit while this scan thread is still looping.
        /// </summary>
        private static System.Threading.Thread Communication;

        /// <summary>
        /// Stays 0 until a probe matches. FindKC100 sets 1, and FindKC200 sets 2 or 3 depending on
        /// the Modbus result. ScanDevice keeps looping while it is 0.
        /// </summary>
        private int DeviceType = 0;
        /// <summary>
        /// While true, timer1_Tick shows the scanning text; otherwise it shows the text saying the
        /// user did not confirm.
        /// </summary>
        public static bool ScanStat;
        public static bool FormClsStat;
        public static bool FormHideStat;
        public static string CommPort;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Lays out two bordered panels: one holds the device pictures and the status label1, the
        /// other holds the driver button6. It wires button6.Click, timer1.Tick and Load, and leaves
        /// timer1 disabled until MainForm_Load turns it on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.panel5 = new System.Windows.Forms.Panel();
            this.label8 = new System.Windows.Forms.Label();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.button6 = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
            this.panel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(365, 45);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(150, 132);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(3, 45);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(150, 132);
            this.pictureBox2.TabIndex = 1;
            this.pictureBox2.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.label9);
            this.panel1.Controls.Add(this.pictureBox5);
            this.panel1.Controls.Add(this.pictureBox2);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Location = new System.Drawing.Point(10, 11);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(526, 270);
            this.panel1.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Location = new System.Drawing.Point(0, 208);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(515, 44);
            this.label1.TabIndex = 12;
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.label9.Location = new System.Drawing.Point(3, 11);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(503, 18);
            this.label9.TabIndex = 10;
            this.label9.Text = "E-KC-100 / E-KC-101 / E-KC-200 / E-700 Serisi Cihazlar";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBox5
            // 
            this.pictureBox5.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox5.Image")));
            this.pictureBox5.Location = new System.Drawing.Point(159, 45);
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.Size = new System.Drawing.Size(200, 147);
            this.pictureBox5.TabIndex = 5;
            this.pictureBox5.TabStop = false;
            // 
            // panel5
            // 
            this.panel5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel5.Controls.Add(this.label8);
            this.panel5.Controls.Add(this.pictureBox4);
            this.panel5.Controls.Add(this.button6);
            this.panel5.Location = new System.Drawing.Point(542, 11);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(232, 270);
            this.panel5.TabIndex = 12;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.label8.Location = new System.Drawing.Point(38, 9);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(150, 54);
            this.label8.TabIndex = 9;
            this.label8.Text = "E-PK-700 Serisi\r\nİletişim Kablosu \r\nSürücüsü\r\n";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBox4
            // 
            this.pictureBox4.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox4.Image")));
            this.pictureBox4.Location = new System.Drawing.Point(10, 72);
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.Size = new System.Drawing.Size(200, 120);
            this.pictureBox4.TabIndex = 5;
            this.pictureBox4.TabStop = false;
            // 
            // button6
            // 
            this.button6.Font = new System.Drawing.Font("Verdana", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.button6.Location = new System.Drawing.Point(26, 208);
            this.button6.Name = "button6";
            this.button6.Size = new System.Drawing.Size(179, 46);
            this.button6.TabIndex = 3;
            this.button6.Text = "ÇALIŞTIR";
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Click += new System.EventHandler(this.button6_Click);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 291);
            this.Controls.Add(this.panel5);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "ÇEVİRİCİ KONFİGURASYON YAZILIMI ";
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components = null;

        public MainForm()
        {
            InitializeComponent();
        }



        private void button1_Click(object sender, EventArgs e)
        {
            MainForm.Form1P = new Form1();
            this.Hide();
            MainForm.Form1P.ShowDialog();
            this.Close();
        }

        /// <summary>
        /// Each pass waits 100 ms before each of three steps per port: step 0 runs FindKC100 and
        /// step 2 runs FindKC200. DeviceType is checked only after a full pass, so if several ports
        /// answer, the last match in that pass decides.
        /// </summary>
        private void ScanDevice()
        {
            bool Flag = false;

            Ports = System.IO.Ports.SerialPort.GetPortNames();
            WarnMessage = DialogResult.None;
            ScanStat = true;

            while (!Flag)
            {
                for (int i = 0; i < Ports.Length; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        System.Threading.Thread.Sleep(100);
                        switch (j)
                        {
                            case 0:
                                FindKC100(Ports[i]);
                                break;

                            case 2:
                                FindKC200(Ports[i]);
                                break;
                        }
                    }
                }

                if (DeviceType != 0)
                    Flag = true;

                Ports = System.IO.Ports.SerialPort.GetPortNames();
            }

            // On Yes, types 1 and 2 start a program from a subfolder of the executable's
            // directory, and type 3 opens Form1. On No, only ScanStat is cleared, so the form
            // stays open showing the not-confirmed text.
            switch (DeviceType)
            {
                case 1:
                    WarnMessage = MessageBox.Show("Cihaz bulundu. Bu program kapatılıp, E-KC-100 PC YAZILIMI açılacak. Onaylıyor musunuz?", "Uyarı", MessageBoxButtons.YesNo);
                    if (WarnMessage == DialogResult.Yes)
                    {
                        System.Diagnostics.Process.Start(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\E-Y-KC100-V1-1\\E_Y_KC100_V1_1.exe");
                        FormClsStat = true;
                    }
                    break;

                case 2:
                    WarnMessage = MessageBox.Show("Cihaz bulundu. E-700 KONFIGURASYON YAZILIMI açılıp, bu program kapatılacak. Onaylıyor musunuz?", "Uyarı", MessageBoxButtons.YesNo);
                    if (WarnMessage == DialogResult.Yes)
                    {
                        System.Diagnostics.Process.Start(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\E-Y-700-V2-1\\E_Y_700_V2_1.exe");
                        FormClsStat = true;
                    }
                    break;

                case 3:
                    WarnMessage = MessageBox.Show("Cihaz bulundu. E-KC-200 KONFIGURASYON YAZILIMI açılıp, bu program kapatılacak. Onaylıyor musunuz?", "Uyarı", MessageBoxButtons.YesNo);
                    if (WarnMessage == DialogResult.Yes)
                    {
                        // Set before Invoke so timer1_Tick hides this form while Form1 is up.
                        // Invoke blocks this thread until the Form1 dialog closes, and only then
                        // is FormClsStat raised to close this form.
                        FormHideStat = true;
                        this.Invoke((MethodInvoker)delegate { MainForm.Form1P = new Form1(); MainForm.Form1P.ShowDialog(); });
                        FormClsStat = true;
                    }
                    break;
            }

            ScanStat = false;
        }


        private void button6_Click(object sender, EventArgs e)
        {
            WarnMessage = MessageBox.Show("E-PK-700 İletişim Kablosu sürücüsü yükleme programı başlatılıp, bu program kapatılacak.", "Uyarı", MessageBoxButtons.YesNo);
            if (WarnMessage == DialogResult.Yes)
            {
                System.Diagnostics.Process.Start(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\QuarerixUSBDriverSetup1.0\\QuarerixUsbDriverSetup1_0.exe");
                this.Close();
            }
        }

        /// <summary>
        /// Sends one Modbus function 3 request to slave 1, with register bytes 252 and 19 and a
        /// count of one register, and allows 100 ms for the reply. A reply with the same function
        /// code marks type 3. A CRC-valid reply with a different function byte marks type 2;
        /// TModbus only accepts the sent code or that code plus 0x80. No reply, a bad CRC or an
        /// exception leaves DeviceType unchanged.
        /// </summary>
        private void FindKC200(string PortName)
        {
            try
            {
                TModbus Comm = new TModbus();
                Comm.Configure(PortName, 9600, System.IO.Ports.Parity.Even, 8, System.IO.Ports.StopBits.One);

                TModbusMessage Mesaj = new TModbusMessage();

                Mesaj.Add(001); //Cihazın slave adresi
                Mesaj.Add(003); //fonksiyon kodu
                Mesaj.Add(252);
                Mesaj.Add(019);
                Mesaj.AddShort(1);

                Mesaj.TRY_COUNT = 1;
                Mesaj.EstimatedResponseTime = 100;
                Comm.SendMessage(Mesaj);

                if (Mesaj.Result == TModbusResult.mrOK)
                {
                    CommPort = PortName;
                    DeviceType = 3;
                }
                else if (Mesaj.Result == TModbusResult.mrFUNERR)
                {
                    CommPort = PortName;
                    DeviceType = 2;
                }
                Comm.Close();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Sends nothing: it opens the port at 1200 baud and busy-waits one second (TicksPerSecond
        /// ticks). It then reads at most 21 bytes that the device transmitted on its own.
        /// </summary>
        private void FindKC100(string PortName)
        {
            System.IO.Ports.SerialPort Port;
            List<byte> Buf = new List<byte>();

            long start_time, now_time;
            int deviceselect_pos = 0;
            int deviceequal_pos = 0;

            Port = new System.IO.Ports.SerialPort(PortName, 1200, System.IO.Ports.Parity.Even, 8, System.IO.Ports.StopBits.One);
            if (Port.IsOpen) Port.Close();
            try
            {
                Port.Open();

                start_time = DateTime.Now.Ticks;
                now_time = start_time;

                for (; now_time - start_time < TimeSpan.TicksPerSecond ; now_time = DateTime.Now.Ticks) ;

                while (Port.BytesToRead > 0)
                {
                    Buf.Add((byte)Port.ReadByte());
                    if (Buf.Count > 20) break;
                }

                // The positions are the last index of 0xde and of 0xdc, and both default to 0.
                // Example: bytes 10 de 4D 33 dc give positions 1 and 4, and Buf[2] is 0x4D, so
                // type 1 is set. Because select is below equal, select + 1 stays in range. If 0xde
                // is absent, Buf[0] is not 0xde and the check fails.
                if (Buf.Count != 0)
                {
                    for (int i = 0; i < Buf.Count; i++)
                    {
                        if (Buf[i] == 0xde)
                            deviceselect_pos = i;
                        if (Buf[i] == 0xdc)
                            deviceequal_pos = i;
                    }

                    if (deviceselect_pos < deviceequal_pos)
                    {
                        if (Buf[deviceselect_pos] == 0xde && Buf[deviceselect_pos + 1] == 0x4D)
                        {
                            CommPort = PortName;
                            DeviceType = 1; //E-KC-100
                        }
                    }
                }
                Port.Close();
            }
            catch (Exception) { Port.Close(); }
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            ScanStat = false;
            FormClsStat = false;
            FormHideStat = false;
            CommPort = "";
            Communication = new System.Threading.Thread(new System.Threading.ThreadStart(ScanDevice));
            Communication.Priority = System.Threading.ThreadPriority.Highest;
            Communication.IsBackground = true;
            Communication.Start();
            timer1.Enabled = true;
        }

        private void button1_Click_1(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs on the UI thread, so this is the only place the form is closed or hidden in answer
        /// to the scan thread.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (ScanStat)
                label1.Text = "Bilgisayara bağlı cihazlar taranıyor.";
            else
                label1.Text = "Cihaz yazılımı açılması kullanıcı tarafından onaylanmadı.";

            if (FormClsStat)
                this.Close();

            if (FormHideStat)
                this.Hide();
        }
    }
}
