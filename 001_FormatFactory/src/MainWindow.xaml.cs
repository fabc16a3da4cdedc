/*
 * Main window shell whose constructor loads its XAML and registers itself as the application's
 * main window.
 */
using FFmpegTool;
using FormatFactory.Lang;
using FormatFactory.Properties;
using GalaSoft.MvvmLight.Messaging;
using HandyControl.Controls;
using HandyControl.Data;
using HandyControl.Tools;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FormatFactory
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {


        public MainWindow()
        {
            InitializeComponent();
            // Set explicitly so Application.Current.MainWindow returns this instance to code that
            // looks it up.
            Application.Current.MainWindow = this;
        }
    }
}
