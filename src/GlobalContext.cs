using System;

namespace PritaRo
{
    /// <summary>
    /// Settings shared by the whole process: App fills them from WELVATRAConfig.cfg and the port
    /// dialog changes them.
    /// </summary>
    public static class GlobalContext
    {
        public static String PortName { get; set; }
        public static int Baud { get; set; }
        // Culture name, e.g. "es-ES".
        public static String Idioma { get; set; }
    }
}
