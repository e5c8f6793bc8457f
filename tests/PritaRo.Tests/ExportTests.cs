using System;
using System.IO;
using ClosedXML.Excel;
using Xunit;

namespace PritaRo.Tests
{
    public class ExportTests
    {
        [Fact]
        public void EscribeCabecerasYMuestras()
        {
            Datos datos = new Datos();
            datos.c1 = "JALMEVEX DATA LOGGER";
            datos.c2 = "RANGE: 327.67 V R1";
            datos.c3 = "10:00:00 START_TIME";
            datos.c4 = "00:00:30 SAMPLE_INTERVAL_TIME";
            DateTime hora = default(DateTime).AddSeconds(36000);
            datos.addDato(0, hora, 1234, 12.34);
            datos.addDato(1, hora.AddSeconds(30), -5, -0.05);
            string fichero = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");

            string error;
            Export.ExportToExcel(fichero, datos, out error);

            Assert.Equal("", error);
            using (XLWorkbook wb = new XLWorkbook(fichero))
            {
                IXLWorksheet ws = wb.Worksheet(1);
                Assert.Equal("JALMEVEX DATA LOGGER", ws.Cell(1, 1).GetString());
                Assert.Equal("00:00:30 SAMPLE_INTERVAL_TIME", ws.Cell(4, 1).GetString());
                Assert.Equal("N. orden", ws.Cell(6, 1).GetString());
                Assert.Equal("Dato", ws.Cell(6, 3).GetString());
                Assert.Equal("Valor", ws.Cell(6, 4).GetString());
                Assert.Equal(0, ws.Cell(7, 1).GetValue<int>());
                Assert.Equal(new TimeSpan(10, 0, 0), ws.Cell(7, 2).GetValue<TimeSpan>());
                Assert.Equal(1234, ws.Cell(7, 3).GetValue<int>());
                Assert.Equal(12.34, ws.Cell(7, 4).GetValue<double>());
                Assert.Equal(1, ws.Cell(8, 1).GetValue<int>());
                Assert.Equal(new TimeSpan(10, 0, 30), ws.Cell(8, 2).GetValue<TimeSpan>());
                Assert.Equal(-5, ws.Cell(8, 3).GetValue<int>());
                Assert.Equal(-0.05, ws.Cell(8, 4).GetValue<double>());
            }
            File.Delete(fichero);
        }

        [Fact]
        public void FicheroNoEscribibleDaErrorSinLanzar()
        {
            // A file where the folder should be: not writable, even as root.
            string fichero = Path.GetTempFileName();
            string error;
            Export.ExportToExcel(Path.Combine(fichero, "datos.xlsx"), new Datos(), out error);
            Assert.NotEqual("", error);
            File.Delete(fichero);
        }
    }
}
