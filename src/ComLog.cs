/*
 * Shows received bytes, sent bytes and up to twenty description lines in three list boxes. Other
 * code pushes data through the static RefreshListbox, and a timer started on Load rebuilds every
 * box from the static fields on each tick. Creating a ComLog resets that state, and RefreshListbox
 * throws NullReferenceException if no ComLog has been constructed yet.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace KC200H_Konfigurasyon
{
    public class ComLog : Form
    {
        public static List<byte> Rx;
        public static List<byte> Tx;
        /// <summary>
        /// Messages fill from slot 0 upward, and index marks the last filled slot (−1 when empty);
        /// LoadListboxes stops at the first null.
        /// </summary>
        public static string[] Message;
        public static int index;
        public static int PosX;
        public static int PosY;
        private ListBox gidenListbox;
        private Label label1;
        private Label label2;
        private ListBox gelenListbox;
        private Label label3;
        private ListBox aciklamaListbox;
        private Timer timer1;
        private System.ComponentModel.IContainer components = null;

        public ComLog()
        {
            this.InitializeComponent();
            ComLog.Message = new string[20];
            for (int index = 0; index < 20; ++index)
                ComLog.Message[index] = null;
            ComLog.Rx = new List<byte>();
            ComLog.Tx = new List<byte>();
            ComLog.index = -1;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gidenListbox = new ListBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.gelenListbox = new ListBox();
            this.label3 = new Label();
            this.aciklamaListbox = new ListBox();
            this.timer1 = new Timer(this.components);
            this.SuspendLayout();
            this.gidenListbox.Font =
                new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Regular,
                    System.Drawing.GraphicsUnit.Point, (byte)162);
            this.gidenListbox.FormattingEnabled = true;
            this.gidenListbox.ItemHeight = 16;
            this.gidenListbox.Location = new System.Drawing.Point(12, 43);
            this.gidenListbox.Name = "gidenListbox";
            this.gidenListbox.Size = new System.Drawing.Size(120, 516);
            this.gidenListbox.TabIndex = 0;
            this.label1.BackColor = System.Drawing.Color.Green;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25f, System.Drawing.FontStyle.Bold,
                System.Drawing.GraphicsUnit.Point, (byte)162);
            this.label1.Location = new System.Drawing.Point(12, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 24);
            this.label1.TabIndex = 1;
            this.label1.Text = "GİDEN";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label2.BackColor = System.Drawing.Color.Green;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25f, System.Drawing.FontStyle.Bold,
                System.Drawing.GraphicsUnit.Point, (byte)162);
            this.label2.Location = new System.Drawing.Point(138, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(120, 24);
            this.label2.TabIndex = 3;
            this.label2.Text = "GELEN";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.gelenListbox.BorderStyle = BorderStyle.FixedSingle;
            this.gelenListbox.Font =
                new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Regular,
                    System.Drawing.GraphicsUnit.Point, (byte)162);
            this.gelenListbox.FormattingEnabled = true;
            this.gelenListbox.ItemHeight = 16;
            this.gelenListbox.Location = new System.Drawing.Point(138, 43);
            this.gelenListbox.Name = "gelenListbox";
            this.gelenListbox.Size = new System.Drawing.Size(120, 514);
            this.gelenListbox.TabIndex = 2;
            this.label3.BackColor = System.Drawing.Color.Green;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25f, System.Drawing.FontStyle.Bold,
                System.Drawing.GraphicsUnit.Point, (byte)162);
            this.label3.Location = new System.Drawing.Point(264, 16);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(307, 24);
            this.label3.TabIndex = 5;
            this.label3.Text = "AÇIKLAMA";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.aciklamaListbox.BorderStyle = BorderStyle.FixedSingle;
            this.aciklamaListbox.Font =
                new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Regular,
                    System.Drawing.GraphicsUnit.Point, (byte)162);
            this.aciklamaListbox.FormattingEnabled = true;
            this.aciklamaListbox.ItemHeight = 16;
            this.aciklamaListbox.Location = new System.Drawing.Point(264, 43);
            this.aciklamaListbox.Name = "aciklamaListbox";
            this.aciklamaListbox.Size = new System.Drawing.Size(307, 514);
            this.aciklamaListbox.TabIndex = 4;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(583, 582);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.aciklamaListbox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.gelenListbox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.gidenListbox);
            this.Name = "ComLog";
            this.Text = "ComLog";
            this.Load += new EventHandler(this.ComLog_Load);
            this.ResumeLayout(false);
        }

        public static void RefreshListbox(List<byte> R, List<byte> T, string Msg)
        {
            // Clear empties the list being replaced, so passing the same list instance again
            // leaves it empty.
            ComLog.Rx.Clear();
            ComLog.Rx = R;
            ComLog.Tx.Clear();
            ComLog.Tx = T;
            ++ComLog.index;
            // After slot 19 the next message wipes all twenty slots and restarts at 0, so the 21st
            // message is shown alone.
            if (ComLog.index > 19)
            {
                ComLog.index = 0;
                for (int index = 0; index < 20; ++index)
                    ComLog.Message[index] = null;
            }
            ComLog.Message[ComLog.index] = Msg;
        }

        private void LoadListboxes()
        {
            this.gelenListbox.Items.Clear();
            for (int index = 0; index < ComLog.Rx.Count; ++index)
                this.gelenListbox.Items.Add(ComLog.Rx[index]);
            this.gidenListbox.Items.Clear();
            for (int index = 0; index < ComLog.Tx.Count; ++index)
                this.gidenListbox.Items.Add(ComLog.Tx[index]);
            this.aciklamaListbox.Items.Clear();
            for (int index = 0; index < 20; ++index)
            {
                if (ComLog.Message[index] == null)
                    break;
                this.aciklamaListbox.Items.Add(ComLog.Message[index]);
            }
        }

        private void ComLog_Load(object sender, EventArgs e)
        {
            this.Location = new System.Drawing.Point(ComLog.PosX, ComLog.PosY);
            // Interval is never set, so the timer ticks every 100 ms, the Windows Forms default,
            // on the UI thread.
            this.timer1.Enabled = true;
            this.label1.Text = Form1.FindLanguage(Form1.Param.Dil, "GİDEN", "SENT");
            this.label2.Text = Form1.FindLanguage(Form1.Param.Dil, "GELEN", "RECEIVED");
            this.label3.Text = Form1.FindLanguage(Form1.Param.Dil, "AÇIKLAMA", "DEFINITION");
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            this.LoadListboxes();
        }
    }
}
