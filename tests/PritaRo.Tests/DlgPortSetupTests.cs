using System.Windows.Forms;
using Xunit;

namespace PritaRo.Tests
{
    public class DlgPortSetupTests
    {
        private static DialogResult Elegir(string puerto, string baud, string boton)
        {
            using (DlgPortSetup dlg = new DlgPortSetup())
            {
                dlg.Shown += (s, e) =>
                {
                    dlg.Controls.Find("cmbPuerto", true)[0].Text = puerto;
                    ((ComboBox)dlg.Controls.Find("cmbBaud", true)[0]).SelectedItem = baud;
                    ((Button)dlg.Controls.Find(boton, true)[0]).PerformClick();
                };
                return dlg.ShowDialog();
            }
        }

        [Fact]
        public void AceptarPasaLaEleccionAGlobalContext()
        {
            GlobalContext.PortName = "COM1";
            GlobalContext.Baud = 19200;
            Assert.Equal(DialogResult.OK, Elegir("/dev/ttyUSB0", "9600", "btnAceptar"));
            Assert.Equal("/dev/ttyUSB0", GlobalContext.PortName);
            Assert.Equal(9600, GlobalContext.Baud);
        }

        [Fact]
        public void CancelarNoCambiaNada()
        {
            GlobalContext.PortName = "COM1";
            GlobalContext.Baud = 19200;
            Assert.Equal(DialogResult.Cancel, Elegir("COM7", "9600", "btnCancelar"));
            Assert.Equal("COM1", GlobalContext.PortName);
            Assert.Equal(19200, GlobalContext.Baud);
        }
    }
}
