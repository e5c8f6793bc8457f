using System;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace PritaRo
{
    /// <summary>
    /// Shows the identification line of the device at the given address. The port is shared with
    /// the caller; it is opened here only when closed and is then closed again.
    /// </summary>
    public partial class DlgInfo : Form
    {
        private SerialPort sp;
        private int direccion;

        public DlgInfo(SerialPort sp, int direccion)
        {
            this.sp = sp;
            this.direccion = direccion;
            InitializeComponent();
        }

        private void DlgInfo_Load(object sender, EventArgs e)
        {
            bool bCierre = false;
            try
            {
                if (!sp.IsOpen)
                {
                    Thread.Sleep(100);
                    sp.Open();
                    bCierre = true;
                    Thread.Sleep(100);
                }
                sp.DiscardInBuffer();
                // Same identification command as the scan; with no device answering, ReadLine
                // throws at the port's read timeout and its message is shown.
                String cmd = "#" + (char)(direccion + 1 + 48) + "RM\r";
                sp.Write(cmd);
                txtInfo.Text = sp.ReadLine().Trim();
            }
            catch (Exception exc)
            {
                txtInfo.Text = exc.Message;
            }
            try
            {
                if (bCierre && sp.IsOpen) sp.Close();
            }
            catch { }
        }

        private void btnCerrar_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
