using System;
using System.Windows.Forms;

namespace KC200H_Konfigurasyon
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
