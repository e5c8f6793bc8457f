using System;
using System.IO;
using System.Xml.Serialization;

namespace PritaRo
{
    /// <summary>
    /// Contents of WELVATRAConfig.cfg, an XML file beside the program.
    /// </summary>
    public class WELVATRAConfig
    {
        public String PortName { get; set; }
        public int Baud { get; set; }
        public String Idioma { get; set; }

        /// <summary>
        /// Throws when the file is absent or is not a valid configuration; App then uses its
        /// defaults.
        /// </summary>
        public static WELVATRAConfig Deserialize(String fileName)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(WELVATRAConfig));
            using (StreamReader reader = new StreamReader(fileName))
            {
                return (WELVATRAConfig)serializer.Deserialize(reader);
            }
        }
    }
}
