/*
 * Cycles through five animated GIFs, sliding the old one out to the left while the new one slides
 * in from the right, with a row of dots to jump to any of them. Index is the hub: the five-second
 * timer, a dot click and the two-way SelectedIndex binding all set it. Its setter records the old
 * value in preindex and wraps past the end to 0. It then loads the old GIF into one_img and the
 * new one into two_img before starting the slide. InitializeComponent must run before
 * GitImagesList, because that method reads the named elements.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WpfAnimatedGif;

namespace FormatFactory.Control
{
    /// <summary>
    /// RotationListControl.xaml 的交互逻辑
    /// </summary>
    public partial class RotationListControl : UserControl, INotifyPropertyChanged
    {
        public List<FrameworkElement> Items { get; set; } = new List<FrameworkElement>();
        /// <summary>
        /// Index of the GIF shown before the latest change; it is loaded into one_img so it can
        /// slide out.
        /// </summary>
        private int preindex = 0;
        /// <summary>
        /// Both animations are reused on every change: Curr_marginAnimation moves one_imgbox and
        /// Next_marginAnimation moves two_imgbox.
        /// </summary>
        private ThicknessAnimation Curr_marginAnimation = new ThicknessAnimation();
        private ThicknessAnimation Next_marginAnimation = new ThicknessAnimation();
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// The length of gifPaths sets the number of dots and the point where Index wraps back to 0.
        /// </summary>
        private string[] gifPaths = { "/img/合成_1.gif", "/img/合成_2.gif", "/img/合成_3.gif", "/img/合成_4.gif", "/img/合成_5.gif" };
        private Binding imgbing = new Binding("MaxIma");

        public RotationListControl()
        {
            InitializeComponent();
            GitImagesList();
            RollBox();

        }
        public void RollBox()
        {

            // Each call attaches another Tick handler, so the constructor's single call gives one
            // step every five seconds.
            dispatcherTimer.Interval = TimeSpan.FromSeconds(5);
            dispatcherTimer.Tick += (object sender, EventArgs e) =>
            {
                Index++;

            };
            dispatcherTimer.Start();
        }
        public void GitImagesList()
        {

            // At construction preindex and Index are both 0, so both images show the first GIF and
            // no slide runs.
            BitmapImage previousGif = new BitmapImage();
            previousGif.BeginInit();
            previousGif.UriSource = new Uri(this.gifPaths[preindex], UriKind.Relative);
            previousGif.EndInit();
            ImageBehavior.SetAnimatedSource(one_img, previousGif);


            BitmapImage currentGif = new BitmapImage();
            currentGif.BeginInit();
            currentGif.UriSource = new Uri(gifPaths[Index], UriKind.Relative);
            currentGif.EndInit();
            ImageBehavior.SetAnimatedSource(two_img, currentGif);


            // One empty item per path; RotationDotItemStyle draws each as a dot that turns white
            // when selected.
            for (int i = 0; i < gifPaths.Length; i++)
            {

                this.PART_ListBox.Items.Add(new ListBoxItem
                {

                });
            }
            // A two-way binding, so the highlighted dot follows Index and selecting a dot writes
            // Index.
            Binding indexBinding = new Binding();
            indexBinding.Path = new PropertyPath("Index");
            indexBinding.Source = this;
            indexBinding.Mode = BindingMode.TwoWay;
            this.PART_ListBox.SetBinding(ListBox.SelectedIndexProperty, indexBinding);

        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Backing value for Index; writing it directly skips the wrap, the image reload and the
        /// change notification.
        /// </summary>
        public int _Index
        {
            get; set;
        }
        public string MaxIma
        {
            get; set;
        }
        public int Index
        {
            get { return _Index; }
            set
            {
                // Captured before the update, so one_img receives the GIF being left.
                preindex = _Index;
                // With five paths, Index 4 stepping to 5 stores 0, with preindex 4, so the last
                // GIF slides out and the first slides in.
                if (value < gifPaths.Count())
                {
                    _Index = value;
                }

                else
                    _Index = 0;
                // The images and animation are updated before PropertyChanged lets the ListBox
                // move its selected dot.
                this.IndexChange();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Index"));
            }
        }

        private void IndexChange()
        {
            try
            {
                // Guards the gifPaths lookups below against an empty path list.
                if (gifPaths.Count() == 0)
                    return;
                Binding indexBinding = new Binding();
                indexBinding.Path = new PropertyPath("Index");
                indexBinding.Source = this;
                indexBinding.Mode = BindingMode.TwoWay;
                this.PART_ListBox.SetBinding(ListBox.SelectedIndexProperty, indexBinding);
                BitmapImage previousGif = new BitmapImage();
                previousGif.BeginInit();
                previousGif.UriSource = new Uri(this.gifPaths[preindex], UriKind.Relative);
                previousGif.EndInit();
                ImageBehavior.SetAnimatedSource(one_img, previousGif);


                BitmapImage currentGif = new BitmapImage();
                currentGif.BeginInit();
                currentGif.UriSource = new Uri(gifPaths[Index], UriKind.Relative);
                currentGif.EndInit();
                ImageBehavior.SetAnimatedSource(two_img, currentGif);
                // Starts the slide only after both images hold their new sources.
                dhStart();
            }
            catch (Exception ex)
            {
            }


        }
        private void dhStart()
        {
            //偏移量
            this.Curr_marginAnimation.From = new Thickness(0, 0, 0, 0);
            // For an ActualWidth of 400, one_imgbox goes from a margin of 0 to (-400,0,400,0), off
            // to the left, while two_imgbox comes in from (400,0,-400,0), over one second.
            this.Curr_marginAnimation.To = new Thickness(-this.ActualWidth, 0, this.ActualWidth, 0);
            this.Curr_marginAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(1000));


            this.Next_marginAnimation.From = new Thickness(this.ActualWidth, 0, -this.ActualWidth, 0);
            this.Next_marginAnimation.To = new Thickness(0, 0, 0, 0);
            this.Next_marginAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(1000));
            this.one_imgbox.BeginAnimation(Grid.MarginProperty, this.Curr_marginAnimation);
            this.two_imgbox.BeginAnimation(Grid.MarginProperty, this.Next_marginAnimation);
        }

        /// <summary>
        /// Slides the other way, reusing the From, the final To and the Duration values that
        /// dhStart left in the two animations, so dhStart must have run at least once first.
        /// </summary>
        private void upStart()
        {
            this.Curr_marginAnimation.To = new Thickness(this.ActualWidth, 0, -this.ActualWidth, 0);



            this.Next_marginAnimation.From = new Thickness(-this.ActualWidth, 0, this.ActualWidth, 0);
            this.one_imgbox.BeginAnimation(Grid.MarginProperty, this.Curr_marginAnimation);
            this.two_imgbox.BeginAnimation(Grid.MarginProperty, this.Next_marginAnimation);
        }

        /// <summary>
        /// The click lands on the Border inside the item template, so the handler walks up to its
        /// ListBoxItem to find the index. Restarting the timer gives a full five seconds before the
        /// next automatic step.
        /// </summary>
        private void Bd_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //模板源
            DependencyObject dp = e.OriginalSource as DependencyObject;
            //赋值
            var lbItem = FindVisualParent<ListBoxItem>(dp);
            if (lbItem != null)
            {
                int index = this.PART_ListBox.ItemContainerGenerator.IndexFromContainer(lbItem);
                this.Index = index;
                this.dispatcherTimer.Stop();
                this.dispatcherTimer.Start();
            }
        }


        /// <summary>
        /// 向上查找指定类型父类
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="child"></param>
        /// <returns></returns>
        private static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            //得到父类
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            // Reaching the top of the visual tree without a match yields null, which Bd_MouseDown
            // checks for.
            if (parentObject == null) return null;

            // Only ancestors are tested; the starting element itself is never returned.
            T parent = parentObject as T;
            if (parent != null)
                return parent;
            else
                return FindVisualParent<T>(parentObject);
        }



        private void PART_ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes reach Index through the SelectedIndex binding; this handler only
            // writes the sender to the console.
            Console.WriteLine(sender.ToString());
        }
    }
}
