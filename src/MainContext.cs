/*
 * Drives a serial-port device from a WPF window. Bound commands open a port and poll a reading
 * every second, scan addresses for the device, and open the capture, info and port-setup dialogs.
 * Polling, capture and info share one SerialPort field. The scan opens its own port on a
 * background worker and can only run while polling is off. Flags coordinate the paths: bIni marks
 * an open polling session, bLeer pauses polling while a modal dialog uses the port, and
 * bScan/bScanStop track a running scan.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace PritaRo
{
  public class MainContext : INotifyPropertyChanged
  {
    /// <summary>
    /// Port shared by polling and the capture and info dialogs; null when no session exists, and
    /// set back to null after a successful close.
    /// </summary>
    private SerialPort sp = null;
    private bool bIni = false;
    /// <summary>
    /// Set for as long as a modal dialog is open, so timer ticks skip their serial exchange while
    /// the dialog owns the port.
    /// </summary>
    private bool bLeer = false;
    private bool bScan = false;
    /// <summary>
    /// Checked by the scan loop between addresses; once it is set, the loop ends after the exchange
    /// in progress.
    /// </summary>
    private bool bScanStop = false;
    /// <summary>
    /// Counts successful reads; the reading's foreground alternates between dark blue and dark
    /// green every second read.
    /// </summary>
    private int lecturaColorContador = 0;
    private BackgroundWorker bw = null;
    private DispatcherTimer timer = null;
    private MainWindow window;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Copies the event into a local before the null check, so a handler removed in between cannot
    /// lead to a null call.
    /// </summary>
    protected void RaisePropertyChangedEvent(String propertyName)
    {
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));      
    }

    private String portSetupStr = "";
    public String PortSetupStr
    {
      get { return portSetupStr; }
      set
      {
        portSetupStr = value;
        this.RaisePropertyChangedEvent("PortSetupStr");
      }
    }

    private String msg = "";
    public String Msg
    {
      get { return msg; }
      set
      {
        msg = value;
        this.RaisePropertyChangedEvent("Msg");
      }
    }

    /// <summary>
    /// Zero-based device address; the commands reject -1 with a message, and the protocol sends
    /// address + 1.
    /// </summary>
    private int direccion = 0;
    public int Direccion
    {
      get { return direccion; }
      set
      {
        direccion = value;
        this.RaisePropertyChangedEvent("Direccion");
      }
    }

    private String lectura = null;
    public String Lectura
    {
      get { return lectura; }
      set
      {
        lectura = value;
        this.RaisePropertyChangedEvent("Lectura");
      }      
    }

    private Brush lecturaColor = Brushes.DarkBlue;

    public Brush LecturaColor
    {
      get { return lecturaColor; }
      set
      {
        lecturaColor = value;
        this.RaisePropertyChangedEvent("LecturaColor");
      }
    }

    private String scanText = Idioma.Idioma.MainWindow_btnScan;

    public String ScanText
    {
      get { return scanText; }
      set
      {
        scanText = value;
        this.RaisePropertyChangedEvent("ScanText");
      }
    }

    /// <summary>
    /// Needs the window because the start command and the timer tick write to its controls
    /// directly.
    /// </summary>
    public MainContext(MainWindow mWin)
    {
      window = mWin;
      PortSetupStr = GlobalContext.PortName + ":" + GlobalContext.Baud;

      CreateIniciarCommand();
      CreateScanCommand();
      CreateCapturaCommand();
      CreatePortSetupCommand();
      CreateInfoCommand();
    }

    /// <summary>
    /// Runs on the UI thread, so the write and ReadLine can block it for up to their one-second
    /// timeouts.
    /// </summary>
    private void timer_Tick(object sender, System.EventArgs e)
    {
      try
      {        
        if (bIni && !bLeer)
        {
          // The address goes out as the character with code 48 + address + 1, so direccion 0 gives
          // "#1RP\r".
          String cmd = String.Format("#{0}RP\r", (char)(direccion + 1 + 48));

          sp.Write(cmd);
          String strRead = sp.ReadLine();
          strRead = strRead.Trim();
          // Strips an echoed "*" plus address prefix: for direccion 0, a reply "*1 23.5" gives
          // posAst 0 and leaves "23.5". Replies without the prefix are shown trimmed as they are.
          int posAst = strRead.IndexOf("*" + ((char)(direccion + 1 + 48)).ToString());
          if (posAst >= 0)
          {
            strRead = strRead.Substring(posAst+2).Trim();
          }
          Lectura = strRead;

          lecturaColorContador++;
          if (lecturaColorContador >= 2)
          {
            lecturaColorContador = 0;

            // Toggles txtLectura directly instead of going through LecturaColor.
            if (window.txtLectura.Foreground.Equals(Brushes.DarkBlue))
            {
              window.txtLectura.Foreground = Brushes.DarkGreen;
            }
            else
              window.txtLectura.Foreground = Brushes.DarkBlue;
          }
        }

      }
      catch (Exception exc)
      {
        // Any failure, including a read timeout, only updates Msg; the timer keeps running and the
        // next tick tries again.
        Msg = exc.Message;
      }
    }

    public ICommand IniciarCommand { get; internal set; }

    private void CreateIniciarCommand()
    {
      IniciarCommand = new DelegateCommand(ExecuteIniciarCommand, CanExecuteIniciarCommand);
    }

    private Boolean CanExecuteIniciarCommand(object parameter)
    {
      return true;
    }

    private void ExecuteIniciarCommand(object parameter)
    {
      // Stopping halts the timer before closing, so no tick writes to a closing port. It then
      // waits one second on the UI thread and closes, ignoring close errors.
      if (bIni)
      {
        if (timer != null && timer.IsEnabled)
          timer.Stop();

        bIni = false;
        window.btnLectura.Content = Idioma.Idioma.MainWindow_btnLectura;

        if (sp != null && sp.IsOpen)
        {
          try
          {
            System.Threading.Thread.Sleep(1000);
            sp.Close();
            sp = null;
          }
          catch
          {
          }
        }
      }
      else
      {
        if (Direccion == -1)
        {
          Msg = "Debe seleccionar la dirección";
          return;
        }

        Msg = "";

        try
        {
          // Port settings are read from GlobalContext at start time, so changes from the setup
          // dialog take effect in the next session.
          sp = new SerialPort(GlobalContext.PortName, GlobalContext.Baud);
          sp.NewLine = "\r";
          sp.ReadTimeout = 1000;
          sp.WriteTimeout = 1000;
          System.Threading.Thread.Sleep(100);
          sp.Open();
          System.Threading.Thread.Sleep(100);
          
          bIni = true;
          window.btnLectura.Content = Idioma.Idioma.MainWindow_btnScan2;

          // A new timer is created on every start; the previous one was stopped in the stop
          // branch.
          timer = new DispatcherTimer();
          timer.Tick += new EventHandler(timer_Tick);
          timer.Interval = new TimeSpan(0, 0, 1);
          timer.Start();
        }
        catch (Exception exc)
        {
          // If Open throws, bIni is still false, so the next press tries to start again.
          if (sp != null && sp.IsOpen)
          {
            try
            {
              sp.Close();
              sp = null;
            }
            catch
            {

            }
          }
          Msg = exc.Message;
        }
      }
    }


    public ICommand CapturaCommand { get; internal set; }

    private void CreateCapturaCommand()
    {
      CapturaCommand = new DelegateCommand(ExecuteCapturaCommand, CanExecuteCapturaCommand);
    }

    private Boolean CanExecuteCapturaCommand(object parameter)
    {
      // Disabled while a dialog already holds the port.
      return !bLeer;
    }

    private void ExecuteCapturaCommand(object parameter)
    {
      if (Direccion == -1)
      {
        Msg = "Debe seleccionar la dirección";
        return;
      }

      // Without a session, a port is created here but not opened. It stays in sp afterwards, and a
      // later start replaces it with a new one.
      if (sp == null)
      {
        sp = new SerialPort(GlobalContext.PortName, GlobalContext.Baud);
        sp.NewLine = "\r";
        sp.ReadTimeout = 1000;
        sp.WriteTimeout = 1000;
      }

      DataWindow dw = new DataWindow(sp, direccion);
      // bLeer brackets the modal ShowDialog, so polling ticks skip the port until the dialog
      // closes.
      bLeer = true;
      dw.ShowDialog();
      bLeer = false;
    }

    public ICommand PortSetupCommand { get; internal set; }

    private void CreatePortSetupCommand()
    {
      PortSetupCommand = new DelegateCommand(ExecutePortSetupCommand, CanExecutePortSetupCommand);
    }

    private Boolean CanExecutePortSetupCommand(object parameter)
    {
      return true;
    }

    private void ExecutePortSetupCommand(object parameter)
    {
      DlgPortSetup dlg = new DlgPortSetup();
      System.Windows.Forms.DialogResult res = dlg.ShowDialog();

      // GlobalContext is read back only when the dialog returns OK.
      if (res == DialogResult.OK)
      {
        PortSetupStr = GlobalContext.PortName + ":" + GlobalContext.Baud; 
      }
    }

    public ICommand ScanCommand { get; internal set; }

    private void CreateScanCommand()
    {
      ScanCommand = new DelegateCommand(ExecuteScanCommand, CanExecuteScanCommand);
    }

    private Boolean CanExecuteScanCommand(object parameter)
    {
      // Scanning is refused while a polling session is open, so the two never use a port at the
      // same time.
      return !bIni;
    }

    private void ExecuteScanCommand(object parameter)
    {
      // A second press stops the scan: bScanStop ends the loop after the address in progress, and
      // the button text reverts at once.
      if (bScan)
      {
        bScan = false;

        if(bw != null)
          bw.CancelAsync();

        bScanStop = true;
        ScanText = Idioma.Idioma.MainWindow_btnScan;
      }
      else
      { 
        ScanText = Idioma.Idioma.MainWindow_btnScan2;

        bScan = true;
        bScanStop = false;

        bw = new BackgroundWorker();
        // i and bFound are captured by the three handlers: the worker advances i, ProgressChanged
        // shows it, and RunWorkerCompleted reads both on the UI thread.
        int i = 0;
        bool bFound = false;

        bw.WorkerReportsProgress = true;
        bw.WorkerSupportsCancellation = true;

        bw.DoWork += new DoWorkEventHandler(
        delegate (object o, DoWorkEventArgs args)
        {
          BackgroundWorker b = o as BackgroundWorker;
          
          // The scan uses its own port, disposed by using. If Open throws, the exception leaves
          // DoWork and arrives as args.Error.
          using (SerialPort sp1 = new SerialPort(GlobalContext.PortName, GlobalContext.Baud))
          {
            sp1.NewLine = "\r";
            sp1.ReadTimeout = 1000;
            sp1.WriteTimeout = 1000;
            System.Threading.Thread.Sleep(100);
            sp1.Open();
            System.Threading.Thread.Sleep(100);

            // Tries addresses 1 to 32 in order; i is incremented before each send, so the first
            // command is "#1RM\r".
            do
            {
              // A timeout or other error on one address is swallowed, and the loop moves on to the
              // next address.
              try
              {
                i++;
                b.ReportProgress(0);
                string cmd = String.Format("#{0}RM\r", (char)(i + 48));
                sp1.Write(cmd);
                String resp = sp1.ReadLine();
                // A reply containing "JALMEVEX" marks the device; the loop stops with i at its
                // 1-based address.
                if (resp != null && resp.Contains("JALMEVEX"))
                {
                  bFound = true;
                  break;
                }
              }
              catch
              {
                
              }
            }
            while (i < 32 && !bScanStop);

            sp1.Close();
          }
        }
        );

        bw.ProgressChanged += new ProgressChangedEventHandler(
        delegate (object o, ProgressChangedEventArgs args)
        {
          Msg = "Buscando " + i;
        }
        );

        bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
        delegate (object o, RunWorkerCompletedEventArgs args)
        {
          // A port that could not be opened ends the worker with an error, shown here.
          Msg = (args.Error != null) ? args.Error.Message : "";
          if(bFound)
          {
            // Turns the 1-based i back into the zero-based Direccion: a device found at i = 3
            // gives Direccion 2. If nothing is found, Direccion keeps its previous value.
            Direccion = i-1;
          }
          ScanText = Idioma.Idioma.MainWindow_btnScan;
          // The flags are reset here as well, so a scan that ends on its own leaves the command
          // ready to start again.
          bScan = false;
          bScanStop = true;
        }
        );

        bw.RunWorkerAsync();
      }
    }

    public ICommand InfoCommand { get; internal set; }

    private void CreateInfoCommand()
    {
      InfoCommand = new DelegateCommand(ExecuteInfoCommand, CanExecuteInfoCommand);
    }

    private Boolean CanExecuteInfoCommand(object parameter)
    {
      return true;
    }

    private void ExecuteInfoCommand(object parameter)
    {
      if (sp == null)
      {
        sp = new SerialPort(GlobalContext.PortName, GlobalContext.Baud);
        sp.NewLine = "\r";
        sp.ReadTimeout = 1000;
        sp.WriteTimeout = 1000;
      }


      // Same port handling and bLeer bracketing as the capture command.
      bLeer = true;
      DlgInfo dlg = new DlgInfo(sp, direccion);
      dlg.ShowDialog();
      bLeer = false;
    }
  }
}
