/*
 * Code-behind for the complaint and feedback window: it forwards text events to the shared
 * complaint view model from ViewModelLocator.Instance and checks the phone field locally. That
 * view model outlives the window, so closing resets it and the next opening starts on the
 * complaint form with no photos.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FormatFactory.View
{
    /// <summary>
    /// ComplaintWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ComplaintWindow : Window
    {
        public ComplaintWindow()
        {
            this.InitializeComponent();
            // 在此点下面插入创建对象所需的代码。
            this.Closed += ComplaintWindow_Closed;
            // Registers this window with the view model, which then reads and writes its controls.
            Loaded += (s, e) => ViewModel.ViewModelLocator.Instance.Complaints.ComplaintLoadedCommand.Execute(this);
        }

        /// <summary>
        /// 关闭窗口事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComplaintWindow_Closed(object sender, EventArgs e)
        {
            // The visibility flags and the photo list live on the shared view model, so without
            // this reset they would carry over into the next window.
            ViewModel.ViewModelLocator.Instance.Complaints.ComplaintsVisibility = Visibility.Visible;
            ViewModel.ViewModelLocator.Instance.Complaints.FeedbackVisibility = Visibility.Collapsed;
            ViewModel.ViewModelLocator.Instance.Complaints.Photos.Clear();
        }

        /// <summary>
        /// 关闭窗口事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bt_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 显示当前图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lb_Thumbnail_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when nothing is selected, so scrolling happens only for a real
            // item.
            if(lb_Thumbnail.SelectedItem!=null)
                lb_Thumbnail.ScrollIntoView(lb_Thumbnail.SelectedItem);
        }

        private void bt_closeimg_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("??");
        }

        /// <summary>
        /// 文本框内容改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The view model supplies TextChangedAction; while it is null the event is ignored.
            ViewModel.ViewModelLocator.Instance.Complaints.TextChangedAction?.Invoke(sender, e);
        }

        /// <summary>
        /// 手机号码输入框控制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MobilePhoneText_KeyDown(object sender, KeyEventArgs e)
        {
            // Only e.Key is checked: number-pad and top-row digit keys and the editing keys stay
            // unhandled, every other key is marked handled, and modifier keys are not considered.
            // number pad 0~9
            if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) e.Handled = false;
            // digit row 0~9
            else if (e.Key >= Key.D0 && e.Key <= Key.D9) e.Handled = false;
            // Backspace, Delete, Tab and the arrow keys correct the number or leave the box.
            else if (e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Tab || (e.Key >= Key.Left && e.Key <= Key.Down)) e.Handled = false;
            else e.Handled = true;
        }

        /// <summary>
        /// 投诉描述框失去焦点事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComplaintDetails_LostFocus(object sender, RoutedEventArgs e)
        {
            // The complaint text reaches the view model only when focus leaves the box, not on
            // each keystroke.
            ViewModel.ViewModelLocator.Instance.Complaints.ComplaintTextChangedAction?.Invoke();
        }

        /// <summary>
        /// 手机号码输入框失去焦点事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MobilePhoneText_LostFocus(object sender, RoutedEventArgs e)
        {
            string phone = MobilePhoneText.Text.Trim();
            // Length is counted after trimming: "12345" gives 5 and turns the border red, while
            // eleven characters give the border its usual colour back.
            if (phone.Length < 11)
            {
                PhoneBorder.BorderBrush = Brushes.Red;
            }
            else
            {
                PhoneBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#D9D9D9"));
            }
        }
    }
}
