/*
 * Main window that hands itself to MainContext, which becomes the binding source and also sets
 * txtLectura and btnLectura directly; the menu item ends the whole process with exit code 0.
 */
using System;
using System.Windows;

namespace PritaRo
{
  /// <summary>
  /// Lógica de interacción para MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    public MainWindow()
    {
      InitializeComponent();
      this.DataContext = new MainContext(this);
    }

    private void MenuItem_Click(object sender, RoutedEventArgs e)
    {
      Environment.Exit(0);
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {

    }

    private void Button_Click_1(object sender, RoutedEventArgs e)
    {

    }

    private void Button_Click_2(object sender, RoutedEventArgs e)
    {

    }
  }
}
