/*
 * Shows a still preview image with a borderless, transparent button over its centre. Both
 * dependency properties below are read by the XAML through RelativeSource bindings, so callers set
 * PreviewSource to show a frame and PlayCommand to choose what the button runs. With no command
 * set, clicking the button runs nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace FormatFactory.Control
{
    /// <summary>
    /// PreviewVideoControl.xaml 的交互逻辑
    /// </summary>
    public partial class PreviewVideoControl : UserControl
    {
        public PreviewVideoControl()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty PreviewSourceProperty =
            DependencyProperty.Register("PreviewSource", typeof(BitmapSource), typeof(PreviewVideoControl));

        public BitmapSource PreviewSource
        {
            get => (BitmapSource)GetValue(PreviewSourceProperty);
            set => SetValue(PreviewSourceProperty, value);
        }


        public static readonly DependencyProperty PlayCommandProperty =
            DependencyProperty.Register("PlayCommand", typeof(ICommand), typeof(PreviewVideoControl));

        public ICommand PlayCommand
        {
            get => (ICommand)GetValue(PlayCommandProperty);
            set => SetValue(PlayCommandProperty, value);
        }

    }
}
