/*
 * User control that only loads its XAML-defined contact content and has no code-behind logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace FormatFactory.View
{
    /// <summary>
    /// ContactUsView.xaml 的交互逻辑
    /// </summary>
    public partial class ContactUsView : UserControl
    {
        public ContactUsView()
        {
            this.InitializeComponent();
        }
    }
}
