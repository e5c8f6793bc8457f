using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using Xunit;

namespace PritaRo.Tests
{
    /// <summary>
    /// A null-modem pair made by socat, with the device's stand-in serving address 3 at one end;
    /// Puerto is the other end, for the program.
    /// </summary>
    public class LineaSerie : IDisposable
    {
        public string Puerto;
        private Process socat, equipo;

        public LineaSerie()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pritaro-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Puerto = Path.Combine(dir, "programa");
            string puertoEquipo = Path.Combine(dir, "equipo");
            socat = Process.Start("socat", "pty,raw,echo=0,link=" + Puerto + " pty,raw,echo=0,link=" + puertoEquipo);
            for (int i = 0; i < 50 && !(File.Exists(Puerto) && File.Exists(puertoEquipo)); i++)
                Thread.Sleep(100);
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + typeof(Equipo.Program).Assembly.Location + "\" " + puertoEquipo + " 3");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            equipo = Process.Start(psi);
            // The stand-in writes one line once its port is open.
            equipo.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            equipo.Kill();
            socat.Kill();
        }
    }

    public class DlgInfoTests : IClassFixture<LineaSerie>
    {
        private LineaSerie linea;

        public DlgInfoTests(LineaSerie linea)
        {
            this.linea = linea;
        }

        private string Mostrar(int direccion)
        {
            using (SerialPort sp = new SerialPort(linea.Puerto, 19200))
            {
                sp.NewLine = "\r";
                sp.ReadTimeout = 1000;
                sp.WriteTimeout = 1000;
                using (DlgInfo dlg = new DlgInfo(sp, direccion))
                {
                    string texto = null;
                    dlg.Shown += (s, e) =>
                    {
                        texto = dlg.Controls.Find("txtInfo", true)[0].Text;
                        dlg.Close();
                    };
                    dlg.ShowDialog();
                    // The dialog opened the closed port, so it closes it again.
                    Assert.False(sp.IsOpen);
                    return texto;
                }
            }
        }

        [Fact]
        public void MuestraLaLineaDelEquipo()
        {
            string texto = Mostrar(2);
            Assert.StartsWith("*3", texto);
            Assert.Contains("JALMEVEX", texto);
        }

        [Fact]
        public void SinEquipoEnLaDireccionMuestraElTimeout()
        {
            Assert.Equal(new TimeoutException().Message, Mostrar(4));
        }
    }
}
