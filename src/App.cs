using System;
using System.Windows;
using System.Globalization;

namespace PritaRo
{
    /// <summary>
    /// Lógica de interacción para App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Settings come from WELVATRAConfig.cfg; any failure to read it falls back to COM1 at
        /// 19200 baud and the installed UI culture, so startup never stops on a bad or absent file.
        /// </summary>
        public App()
        {
            try
            {
                WELVATRAConfig config = WELVATRAConfig.Deserialize("WELVATRAConfig.cfg");
                GlobalContext.PortName = config.PortName;
                GlobalContext.Baud = config.Baud;
                GlobalContext.Idioma = config.Idioma;
            }
            catch
            {
                GlobalContext.PortName = "COM1";
                GlobalContext.Baud = 19200;
                GlobalContext.Idioma = CultureInfo.InstalledUICulture.Name;
            }

            // Must run after Idioma is set in either branch; an unknown culture name throws here,
            // outside the catch.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(GlobalContext.Idioma);
            System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo.DefaultThreadCurrentCulture;
        }
    }
}
