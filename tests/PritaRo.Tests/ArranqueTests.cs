using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PritaRo.Tests
{
    public class ArranqueTests
    {
        [Fact]
        public void LeeElWELVATRAConfigQueSeEntrega()
        {
            WELVATRAConfig config = WELVATRAConfig.Deserialize(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WELVATRAConfig.cfg"));
            Assert.Equal("COM1", config.PortName);
            Assert.Equal(19200, config.Baud);
            Assert.Equal("es-ES", config.Idioma);
        }

        [Fact]
        public void SinFicheroDeConfiguracionLanza()
        {
            // App falls back to its defaults on this exception.
            Assert.ThrowsAny<Exception>(() => WELVATRAConfig.Deserialize(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "noexiste.cfg")));
        }

        [Fact]
        public void LosTextosDeIdiomaEstanEnElPrograma()
        {
            Assert.Equal("Scan", Idioma.Idioma.MainWindow_btnScan);
        }
    }
}
