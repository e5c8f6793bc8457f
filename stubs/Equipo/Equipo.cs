// Stand-in for the measuring device, which is hardware: it serves one bus address on a serial
// port and answers the commands that PritaRo sends, in the forms PritaRo reads. Other addresses
// get no answer, as on a bus where nothing is there.
// Use: Equipo.exe <port> <address 1..32>
using System;
using System.Globalization;
using System.IO.Ports;

namespace Equipo
{
    public static class Program
    {
        static int intervalo = 1, numMuestras = 0;
        static String horaIniStr = "00:00:00";
        static DateTime horaIni;

        public static void Main(String[] args)
        {
            using (SerialPort sp = new SerialPort(args[0], 19200))
            {
                char dir = (char)('0' + int.Parse(args[1]));
                sp.NewLine = "\r";
                sp.Open();
                Console.WriteLine("Equipo en " + args[0] + ", dirección " + args[1]);
                while (true)
                {
                    String cmd = sp.ReadLine().Trim();
                    if (cmd.Length < 2 || cmd[0] != '#' || cmd[1] != dir)
                        continue;
                    Atender(sp, "*" + dir, cmd.Substring(2));
                }
            }
        }

        static void Atender(SerialPort sp, String marca, String cmd)
        {
            if (cmd == "RM")
            {
                sp.Write(marca + "JALMEVEX equipo simulado\r");
            }
            else if (cmd == "RP")
            {
                sp.Write(marca + " " + Valor(Lectura(DateTime.Now)) + "\r");
            }
            else if (cmd.StartsWith("DLC") && cmd.Length >= 20)
            {
                // DLC iiii nnnnn hh:mm:ss: interval in seconds, number of samples, start time.
                intervalo = int.Parse(cmd.Substring(3, 4));
                numMuestras = int.Parse(cmd.Substring(7, 5));
                horaIniStr = cmd.Substring(12, 8);
                horaIni = DateTime.Now;
                sp.Write(marca + cmd + "\r");
            }
            else if (cmd == "DL1")
            {
                TimeSpan t = TimeSpan.FromSeconds(intervalo);
                sp.Write(marca + "JALMEVEX DATA LOGGER\r");
                sp.Write(marca + "RANGE: 327.67 V R1\r");
                sp.Write(marca + horaIniStr + " START_TIME\r");
                sp.Write(marca + String.Format("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds) + " SAMPLE_INTERVAL_TIME\r");
            }
            else if (cmd == "DL2")
            {
                // Samples taken so far, one each interval from the start; each is the reading at
                // its time.
                int n = numMuestras == 0 ? 0 : Math.Min(numMuestras, (int)((DateTime.Now - horaIni).TotalSeconds / intervalo) + 1);
                for (int i = 0; i < n; i++)
                    Registro(sp, (ushort)i, Lectura(horaIni.AddSeconds(i * intervalo)));
                Registro(sp, 0xFFFF, 0);
            }
        }

        // Raw reading in hundredths of a volt, following the clock.
        static short Lectura(DateTime t)
        {
            return (short)(t.Minute * 100 + t.Second);
        }

        static String Valor(short lectura)
        {
            return (lectura / 100.0).ToString("0.00", CultureInfo.InvariantCulture);
        }

        // 6-byte record: two marker bytes, the index and the reading, little-endian.
        static void Registro(SerialPort sp, ushort indice, short lectura)
        {
            byte[] buff = new byte[6];
            buff[0] = (byte)'*';
            buff[1] = (byte)'D';
            BitConverter.GetBytes(indice).CopyTo(buff, 2);
            BitConverter.GetBytes(lectura).CopyTo(buff, 4);
            sp.Write(buff, 0, 6);
        }
    }
}
