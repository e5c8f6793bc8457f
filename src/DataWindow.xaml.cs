using System.Windows;
using System.Windows.Controls;
using System.IO.Ports;

namespace PritaRo
{
    /// <summary>
    /// Lógica de interacción para DataWindow.xaml
    /// </summary>
    public partial class DataWindow : Window
    {
        //los guardamos en un atributo y los añadimos al dataContext en el constructor de la ventana
        SerialPort sp;
        int direccion;

        /// <summary>
        /// The window creates its own DataContext, which starts its one-second timer at once.
        /// </summary>
        public DataWindow(SerialPort sp, int direccion)
        {
            this.sp = sp;
            this.direccion = direccion;
            InitializeComponent();
            // Must follow InitializeComponent, because the DataContext constructor and its timer
            // use window.ProgressBar.
            this.DataContext = new DataContext(this,sp, direccion);
            ProgressBar.Value = 0.0;
            ProgressBar.Maximum = 100;
            //no queremos tener el efecto glow pero si la rampa de barra de progreso
            SetGlowVisibility(ProgressBar, System.Windows.Visibility.Hidden);
        }

        // Find the visual element by using the specified name and set its visibility; the
        // template is applied first, as the constructor calls this before the window is shown.
        void SetGlowVisibility(ProgressBar progressBar, Visibility visibility)
        {
            progressBar.ApplyTemplate();
            FrameworkElement element = progressBar.Template.FindName(
                "PART_GlowRect", progressBar) as FrameworkElement;
            if(element != null)
            {
                element.Visibility = visibility;
            }
        }
    }
}
