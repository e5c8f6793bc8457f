/*
 * Runs a data-logger window over a serial port: DataContext is the view model that DataWindow
 * binds to, with commands to program a logging run, download the logged samples and export them to
 * Excel. A one-second DispatcherTimer keeps the start and end times current while idle, and once a
 * run starts it moves the window's progress bar until Intervalo × NumMuestras seconds have passed.
 * Both serial commands open the shared SerialPort only if it is closed, and close it only in that
 * case. The download sends a text request, parses four header lines for range, start time and
 * sample interval, then reads 6-byte binary records into Datos until an end marker. Datos holds
 * those header lines, a scale digit and an observable list of Par records, and is handed to the
 * export.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace PritaRo
{
    /// <summary>
    /// View model for one DataWindow. It shares the caller's SerialPort and talks to the logger at
    /// the address derived from direccion.
    /// </summary>
    public class DataContext : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChangedEvent(String propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        
        /// <summary>
        /// bIni is true while a started run is being timed, and it disables the start command. bFin
        /// is set when that run's time has elapsed. bLeer is true during a download.
        /// </summary>
        private bool bIni = false, bFin = false, bLeer = false;
        /// <summary>
        /// Run length in seconds, always Intervalo × NumMuestras. The timer uses it both for the
        /// end time and for the progress limit.
        /// </summary>
        private int numsecs = 0;
        private String portSetupStr = "", msg = "", horaIniStr = "", horaFinStr = "";
        /// <summary>
        /// Zero-based index from the window. -1 means none is selected, and 32 maps to logger
        /// address 0.
        /// </summary>
        private int direccion;

        private SerialPort sp;

        public String PortSetupStr
        {
            get { return portSetupStr; }
            set
            {
                portSetupStr = value;
                RaisePropertyChangedEvent("PortSetupStr");
            }
        }

        public String Msg
        {
            get { return msg; }
            set
            {
                msg = value;
                RaisePropertyChangedEvent("Msg");
            }
        }

        private int intervalo=1;
        /// <summary>
        /// Seconds between samples. Setting it recomputes the run length and the end time shown,
        /// counted from the current start time.
        /// </summary>
        public int Intervalo
        {
            get { return intervalo; }
            set
            {
                intervalo = value;
                // For example, 30 s × 10 samples gives a numsecs of 300 s.
                numsecs = intervalo * numMuestras;
                RaisePropertyChangedEvent("Intervalo");
                horaFin = horaIni.AddSeconds(numsecs);
                // "HH" is the 24-hour clock, so 13:05:00 is neither shown nor sent as 01:05:00.
                HoraFinStr = horaFin.ToString("HH:mm:ss");
            }
        }

        private int numMuestras=10;
        /// <summary>
        /// Number of samples to log. Setting it updates the run length and the end time the same
        /// way Intervalo does.
        /// </summary>
        public int NumMuestras
        {
            get { return numMuestras; }
            set
            {
                numMuestras = value;
                numsecs = intervalo * numMuestras;
                RaisePropertyChangedEvent("NumMuestras");
                horaFin = horaIni.AddSeconds(numsecs);
                HoraFinStr = horaFin.ToString("HH:mm:ss");
            }
        }

        public String HoraIniStr
        {
            get { return horaIniStr; }
            set
            {
                horaIniStr = value;
                RaisePropertyChangedEvent("HoraIniStr");
            }
        }

        public String HoraFinStr
        {
            get { return horaFinStr; }
            set
            {
                horaFinStr = value;
                RaisePropertyChangedEvent("HoraFinStr");
            }
        }

        private Datos data = new Datos();
        public Datos Datos { get { return data; } }

        DataWindow window;
        DispatcherTimer timer;
        DateTime horaIni, horaFin;
        bool bRun = false;

        /// <summary>
        /// The command objects must exist before the view binds to them. The timer starts right
        /// away, so the idle start and end times refresh every second from construction on.
        /// </summary>
        public DataContext(DataWindow mWin, SerialPort sp, int direccion)
        {
            window = mWin;
            this.direccion = direccion;
            this.sp = sp;
            // In step with the default inputs, so the end time shown is right before either is
            // edited.
            numsecs = intervalo * numMuestras;
            PortSetupStr = GlobalContext.PortName + ":" + GlobalContext.Baud;
            CreateIniciarCommand();
            CreateLeerCommand();
            CreateExportCommand();
            timer = new DispatcherTimer();
            timer.Tick += new EventHandler(timer_Tick);
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Start();
        }

        /// <summary>
        /// When idle, moves the start time to now and shows the end time it would have. While a run
        /// is timed, sets the progress bar to the elapsed seconds. Once numsecs seconds have
        /// passed, it marks the run finished.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (!bIni)
            {
                horaIni = DateTime.Now;
                HoraIniStr = horaIni.ToString("HH:mm:ss");
                horaFin = horaIni.AddSeconds(numsecs);
                HoraFinStr = horaFin.ToString("HH:mm:ss");
            }
            else if (!bFin)
            {
                DateTime now = DateTime.Now;
                double span = (now - horaIni).TotalSeconds;
                // Capped at numsecs, so the bar never passes the maximum that was set when the run
                // started.
                window.ProgressBar.Value = Math.Min(span, numsecs);
                if (span >= numsecs)
                {
                    bIni = false;
                    bFin = true;
                    bRun = false;
                    // The end of a run comes with no input, so start is enabled again here.
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        public ICommand IniciarCommand { get; internal set; }
        private void CreateIniciarCommand()
        {
            IniciarCommand = new DelegateCommand(ExecuteIniciarCommand, CanExecuteIniciarCommand);
        }
        /// <summary>
        /// Start is allowed whenever no run is being timed. A run that is under way must finish
        /// before another can be sent.
        /// </summary>
        private bool CanExecuteIniciarCommand(object parameter)
        {
            return !bIni;
        }

        /// <summary>
        /// Checks the inputs, then sends one line that programs the logger with the interval, the
        /// sample count and the start time. On success it starts timing the run locally. On any
        /// failure it shows the exception message.
        /// </summary>
        private void ExecuteIniciarCommand(object parameter)
        {
            if (direccion == -1)
            {
                Msg = "Debe seleccionar la dirección";
            }
            else if (Intervalo <= 0)
            {
                Msg = "El intervalo ha de ser mayor de 0";
            }
            else if (NumMuestras <= 0)
            {
                Msg = "El Número de Muestras ha de ser mayor de 0";
            }
            else
            {
                Msg = "";
                bool bCierre=false;
                try
                {
                    int addr = direccion + 1;
                    // Index 32 gives 33, which is sent as address 0. For that address, no echo
                    // line is read back.
                    if (addr == 33) addr = 0;
                    numsecs = Intervalo * NumMuestras;
                    window.ProgressBar.Value = 0.0;
                    // Kept at 1 or more, so the bar always has a positive range.
                    window.ProgressBar.Maximum = Math.Max(1,numsecs);
                    bIni = true;
                    // The start time is taken at the moment of sending, so the time sent to the
                    // logger is the second the local timer counts from.
                    horaIni = DateTime.Now;
                    HoraIniStr = horaIni.ToString("HH:mm:ss");
                    bFin = false;
                    bRun = true;

                    //Open serial port
                    if (!sp.IsOpen)
                    {
                        // Pauses 100 ms before and after opening, before anything is written.
                        Thread.Sleep(100);
                        sp.Open();
                        bCierre = true;
                        Thread.Sleep(100);
                    }
                    //Enviamos Instrucciones
                    String s = "#" + (char)('0' + addr) + "DLC" + intervalo.ToString("0000") + numMuestras.ToString("00000") + HoraIniStr + '\r';
                    // Frame layout: '#' is followed by the character '0'+addr, so addr 17 gives
                    // 'A'. Then come "DLC", the interval in four digits, the count in five digits,
                    // the start time and a carriage return. For example, addr 5, 30 s, 100 samples
                    // and 14:02:09 give "#5DLC00300010014:02:09\r".
                    sp.Write(s);
                    if (addr != 0) sp.ReadLine();       // la primera linea es un echo y la descartamos

                    try
                    {
                        // The port is closed only if this call opened it, so a port the caller
                        // left open stays open.
                        if (bCierre && sp != null && sp.IsOpen) sp.Close();
                    }
                    catch { }
                }
                catch (Exception e)
                {
                    if (bCierre && sp != null && sp.IsOpen)
                    {
                        try
                        {
                            sp.Close();
                        }
                        catch { }
                    }
                    // Nothing was started, so no run is timed and start stays enabled.
                    bIni = false;
                    bRun = false;
                    Msg = e.Message;
                }
            }
        }

        public ICommand LeerCommand { get; internal set; }
        private void CreateLeerCommand()
        {
            LeerCommand = new DelegateCommand(ExecuteLeerCommand, CanExecuteLeerCommand);
        }
        /// <summary>
        /// Disabled only while bLeer is set during a download.
        /// </summary>
        private bool CanExecuteLeerCommand(object parameter)
        {
            return !bLeer;
        }

        /// <summary>
        /// Downloads the logger's memory. It reads four text header lines in reply to "DL1", then
        /// binary samples in reply to "DL2", and fills Datos with records timed from the logged
        /// start and interval. Address 0 (index 32) is refused, as is no selection.
        /// </summary>
        private void ExecuteLeerCommand(object parameter)
        {
            if (direccion == -1 || direccion == 32)
            {
                Msg = "Debe seleccionar la dirección";
            }
            else
            {
                int timeout = 10000;     // timeout en milisegundos
                bool bCierre = false;
                Msg = "Leyendo datos...";
                try
                {
                    int addr = (direccion + 1);
                    bLeer = true;
                    window.ProgressBar.Value = 0.0;
                    // The bar is scaled to the current NumMuestras field and advances with each
                    // record stored.
                    window.ProgressBar.Maximum = numMuestras;
                    Datos.c1 = "";
                    Datos.c2 = "";
                    Datos.c3 = "";
                    Datos.c4 = "";
                    // Earlier results are cleared first, so a new download never mixes with the
                    // previous one.
                    Datos.Data.Clear();
                    if (!sp.IsOpen)
                    {
                        Thread.Sleep(100);
                        sp.Open();
                        bCierre = true;
                        Thread.Sleep(100);
                    }
                    //discard in buffer
                    sp.DiscardInBuffer();
                    // Stale bytes in both directions are dropped, so the first line read is the
                    // reply to this request.
                    sp.DiscardOutBuffer();

                    //Leemos Pag 1
                    String s = "#" + (char)('0' + addr) + "DL1\r";
                    sp.Write(s);
                    String s2;
                    s2 = sp.ReadLine();
                    // The first two characters are dropped. For example, "P1 text" is stored as "
                    // text".
                    if (s2 != null && s2.Length >= 2) Datos.c1 = s2.Substring(2, s2.Length - 2);

                    //Leemos Pag 2
                    s2 = sp.ReadLine();
                    if (s2 != null && s2.Length >= 2) Datos.c2 = s2.Substring(2, s2.Length - 2);
                    // The number after "RANGE:" gives a decimal factor: one tenth per digit
                    // between the point and the next space. For example, "RANGE: 12.345 V" has
                    // point 2 and space 6, so div is 3 and factor is 0.001. The digit after the
                    // last 'R' in the line becomes Datos.factor.
                    int posR=s2.LastIndexOf('R');
                    int ind = s2.IndexOf("RANGE:");
                    String nums = s2.Substring(ind + "RANGE:".Length).Trim();
                    int point = nums.IndexOf(".");
                    int pos = nums.IndexOf(" ");
                    int div = pos - point - 1;
                    double factor = 1.0;
                    for(int i=0;i<div;i++) 
                        factor *= 0.1;
                    Datos.factor = (posR >= 0) ? s2.Substring(posR + 1, 1)[0] - '0' : 0;

                    //leer primera linea de pag 3 Starttime
                    s2 = sp.ReadLine();
                    if (s2 != null && s2.Length >= 2) Datos.c3 = s2.Substring(2, s2.Length - 2);
                    // The start time is the text before the trailing label and one separator, cut
                    // using the untrimmed line's length. For example, "10:00:00" gives r1 = 36000.
                    int r1 = getSeconds(s2.Trim().Substring(0, s2.Length - "START_TIME".Length - 1));

                    //leer segunda linea de pag 3 Sample_Rate en segundos
                    s2 = sp.ReadLine();
                    if (s2 != null && s2.Length >= 2) Datos.c4 = s2.Substring(2, s2.Length - 2);
                    int r2 = getSeconds(s2.Trim().Substring(0, s2.Length - "SAMPLE_INTERVAL_TIME".Length - 1));

                    // After this pause, any text left from the header reply is discarded, so the
                    // binary reader starts on the first 6-byte record of the "DL2" reply.
                    Thread.Sleep(500);

                    // default(DateTime) is midnight of 1 January, year 1, so only the time of day
                    // carries the start time.
                    DateTime time = default(DateTime).AddSeconds(r1);

                    sp.DiscardInBuffer();
                    sp.DiscardOutBuffer();

                    //Leemos Pag 2 Datos
                    s = "#" + (char)('0' + addr) + "DL2\r";
                    sp.Write(s);

                    //Leemos en modo binario
                    while (true)
                    {
                        ushort addr2;
                        short dato;
                        //siguiente dato
                        if (leerBin(sp, out addr2, out dato, timeout))
                        {
                            //  si visto el fin de datos
                            if (addr2 == 0xFFFF)
                            {
                                Msg = "Datos leidos OK";
                                break;
                            }
                            // Time is start + record address × interval. With r1 = 36000 and r2 =
                            // 60, address 3 gives 10:03:00. Valor is the raw value × the R digit ×
                            // the decimal factor, so 1234 × 2 × 0.001 = 2.468.
                            data.addDato(addr2, time.AddSeconds(addr2*r2), dato, dato*data.factor*factor);
                            window.ProgressBar.Value = data.Data.Count;
                        }
                        else
                        {
                            Msg = "error de lectura";
                            break;
                        }
                    }
                    // The port is closed only if this call opened it, whether the data ended with
                    // the marker or with a read error.
                    try
                    {
                        if (bCierre && sp!=null && sp.IsOpen) sp.Close();
                    }
                    catch { }
                }
                catch (Exception e)
                {
                    if (bCierre && sp != null && sp.IsOpen)
                    {
                        try
                        {
                            sp.Close();
                        }
                        catch { }
                    }
                    Msg = e.Message;
                }
                // Cleared after success and after failure alike, so reading can be started again.
                bLeer = false;
            }
        }

        /// <summary>
        /// Polls every 100 ms until at least 6 bytes are waiting, then reads one record. Bytes 2–3
        /// hold the address and bytes 4–5 the signed value, decoded in the machine's byte order by
        /// BitConverter; bytes 0–1 are ignored. It returns false if the timeout, counted from this
        /// call, passes first; with 10000 ms, that means ten seconds with no full record.
        /// </summary>
        private bool leerBin(SerialPort sp, out ushort addr, out short dato, int timeout)
        {
            DateTime timeIni = DateTime.Now;
            int c;
            while (true)
            {
                c = sp.BytesToRead;
                if (c >= 6)
                {
                    byte[] buff = new byte[6];
                    sp.Read(buff, 0, 6);
                    addr = BitConverter.ToUInt16(buff, 2);
                    dato = BitConverter.ToInt16(buff, 4);
                    return true;
                }
                //control timeout
                if ((DateTime.Now - timeIni).TotalMilliseconds > timeout)
                {
                    addr = 0;
                    dato = 0;
                    return false;
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Reads [h]h:[m]m:[s]s from the right end. For example, "9:05:07" is padded to " 9:05:07":
        /// "07" gives 7 seconds, "05" gives 5 minutes, and the space before '9' selects the
        /// one-digit hour, so the result is 32707. "45" alone gives 45. A null string or a parse
        /// error returns 0.
        /// </summary>
        private int getSeconds(string s)
        {
            if (s == null)
                return 0;
            try
            {
                // Padded to eight characters, so a one-digit or missing field reads as a space
                // instead of an index before the start; an empty string still returns 0.
                s = s.Trim().PadLeft(8);
                int sec = 0, min = 0, hor = 0;
                char c = s[s.Length - 2];
                if (c >= '0' && c <= '9') sec = int.Parse(s.Substring(s.Length - 2, 2));
                else sec = int.Parse(s.Substring(s.Length - 1, 1));
                if (s[s.Length - 3] == ':')
                {
                    c = s[s.Length - 5];
                    if (c >= '0' && c <= '9') min = int.Parse(s.Substring(s.Length - 5, 2));
                    else min = int.Parse(s.Substring(s.Length - 4, 1));
                    if (s[s.Length - 6] == ':')
                    {
                        c = s[s.Length - 8];
                        if (c >= '0' && c <= '9') hor = int.Parse(s.Substring(s.Length - 8, 2));
                        else hor = int.Parse(s.Substring(s.Length - 7, 1));
                    }
                }
                return 3600 * hor + 60 * min + sec;
            }
            catch { }
            return 0;
        }

        public ICommand ExportCommand { get; internal set; }
        private void CreateExportCommand()
        {
            ExportCommand = new DelegateCommand(ExecuteExportCommand, CanExecuteExportCommand);
        }
        private bool CanExecuteExportCommand(object parameter)
        {
            // Always enabled, even before any data has been read.
            return true;
        }

        /// <summary>
        /// Asks for a file name, passes Datos to Export.ExportToExcel, shows its error text, then
        /// opens the saved file with the program that Windows associates with it. Cancelling the
        /// dialog does nothing.
        /// </summary>
        private void ExecuteExportCommand(object parameter)
        {
            try
            {
                Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                sfd.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
                sfd.FilterIndex = 1;
                bool? result = sfd.ShowDialog();
                // Process save file dialog box results 
                if (result == true)
                {
                    string error;
                    Export.ExportToExcel(sfd.FileName, Datos, out error);
                    Msg = error;
                    System.Diagnostics.Process.Start(sfd.FileName);
                }
            }
            catch (Exception e)
            {
                try
                {
                    // Setting Msg is itself guarded, so no exception leaves the command.
                    Msg = e.Message;
                }
                catch { }
            }
        }
    }


    /// <summary>
    /// Result of one download: the four header lines without their first two characters, the scale
    /// digit taken from the range line, and the sample records in the order they were received.
    /// </summary>
    public class Datos : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChangedEvent(String propertyName)
        {
            if (PropertyChanged!=null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        
        /// <summary>
        /// One stored sample: the record address, its computed time, the raw value and the scaled
        /// value. Each change raises PropertyChanged for any bound view.
        /// </summary>
        public class Par : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            protected void RaisePropertyChangedEvent(String propertyName)
            {
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            
            private ushort addr;
            private DateTime time;
            private short dato;
            private double valor;

            public ushort Addr 
            { 
                get { return addr; } 
                set
                {
                    addr = value;
                    RaisePropertyChangedEvent("Addr");
                }
            }
            public DateTime Time 
            { 
                get { return time; } 
                set
                {
                    time = value;
                    RaisePropertyChangedEvent("Time");
                }
            }
            public short Dato 
            { 
                get { return dato; }
                set
                {
                    dato = value;
                    RaisePropertyChangedEvent("Dato");
                }
            }
            public double Valor 
            { 
                get { return valor; }
                set
                {
                    valor = value;
                    RaisePropertyChangedEvent("Valor");
                }
            }

            public Par()
            {
            }

            public Par(ushort addr, DateTime time, short dato, double valor)
            {
                Addr = addr;
                Time = time;
                Dato = dato;
                Valor = valor;
            }
        }

        /// <summary>
        /// Observable, so a bound list shows each record as it is added during a download.
        /// </summary>
        private ObservableCollection<Par> data = new ObservableCollection<Par>();
        public ObservableCollection<Par> Data
        {
            get { return data; }
        }
        public String c1 { get; set; }
        public String c2 { get; set; }
        public String c3 { get; set; }
        public String c4 { get; set; }
        /// <summary>
        /// Holds the digit read after the last 'R' of the second header line, or 0 if that line has
        /// no 'R'.
        /// </summary>
        public double factor { get; set; }

        /// <summary>
        /// Appends in arrival order, with no check for duplicate addresses.
        /// </summary>
        public void addDato(ushort addr, DateTime time, short dato, double valor)
        {
            data.Add(new Par(addr, time, dato, valor));
        }
    }

    public class DelegateCommand : ICommand
    {
        /// <summary>
        /// Tied to WPF's requery, so bound buttons follow CanExecute after each input, e.g. start
        /// is disabled while a run is timed.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        private readonly Predicate<object> _canExecute;
        private readonly Action<object> _execute;

        public DelegateCommand(Action<object> execute) : this(execute, null) { }

        /// <summary>
        /// canExecute may be null; CanExecute then always returns true.
        /// </summary>
        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this._execute = execute;
            this._canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            if (this._canExecute == null)
            {
                return true;
            }
            return this._canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            this._execute(parameter);
        }

        /// <summary>
        /// Asks WPF to re-query every command at once, for a change that no input brings.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
