using System;
using ClosedXML.Excel;

namespace PritaRo
{
    /// <summary>
    /// Writes a downloaded run to an .xlsx file: the four header lines, then one row per sample.
    /// </summary>
    public static class Export
    {
        /// <summary>
        /// error is "" when the file was written, otherwise the exception's message; nothing is
        /// thrown.
        /// </summary>
        public static void ExportToExcel(String fileName, Datos datos, out String error)
        {
            error = "";
            try
            {
                using (XLWorkbook wb = new XLWorkbook())
                {
                    IXLWorksheet ws = wb.Worksheets.Add("Datos");
                    ws.Cell(1, 1).Value = datos.c1;
                    ws.Cell(2, 1).Value = datos.c2;
                    ws.Cell(3, 1).Value = datos.c3;
                    ws.Cell(4, 1).Value = datos.c4;

                    int fila = 6;
                    ws.Cell(fila, 1).Value = Idioma.Idioma.DataWindow_tblOrden;
                    ws.Cell(fila, 2).Value = "Hora";
                    ws.Cell(fila, 3).Value = Idioma.Idioma.DataWindow_tblDato;
                    ws.Cell(fila, 4).Value = Idioma.Idioma.DataWindow_tblValor;
                    foreach (Datos.Par par in datos.Data)
                    {
                        fila++;
                        ws.Cell(fila, 1).Value = par.Addr;
                        // Time is a time of day on DateTime's default date, which Excel cannot
                        // hold as a date: only the time of day is written.
                        ws.Cell(fila, 2).Value = par.Time.TimeOfDay;
                        ws.Cell(fila, 3).Value = par.Dato;
                        ws.Cell(fila, 4).Value = par.Valor;
                    }
                    wb.SaveAs(fileName);
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}
