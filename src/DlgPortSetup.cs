using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace PritaRo
{
    /// <summary>
    /// Chooses the port and the baud rate; Aceptar hands them to GlobalContext.
    /// </summary>
    public partial class DlgPortSetup : Form
    {
        public DlgPortSetup()
        {
            InitializeComponent();
            // The port combo also takes a typed name, for a port that is not listed.
            cmbPuerto.Items.AddRange(SerialPort.GetPortNames());
            cmbPuerto.Text = GlobalContext.PortName;
            if (!cmbBaud.Items.Contains(GlobalContext.Baud.ToString()))
                cmbBaud.Items.Add(GlobalContext.Baud.ToString());
            cmbBaud.SelectedItem = GlobalContext.Baud.ToString();
        }

        private void btnAceptar_Click(object sender, EventArgs e)
        {
            GlobalContext.PortName = cmbPuerto.Text;
            GlobalContext.Baud = int.Parse(cmbBaud.Text);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancelar_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
