/*
 * Puts a HandyControl RangeSlider and a plain Slider over the same Minimum to Maximum span,
 * exposing long dependency properties that the XAML binds to. The range slider writes StartValue
 * and EndValue, and the plain slider writes CurrentValue. CurrentValue is kept between the start
 * and end values by coercion whenever it is set, and by the ValueChanged handler whenever the
 * range moves.
 */
using System.Windows;
using System.Windows.Controls;
using HandyControl.Data;


namespace FormatFactory.Control
{
    /// <summary>
    /// SelectionRangeSlider.xaml 的交互逻辑
    /// </summary>
    public partial class SelectionRangeSlider : UserControl
    {
        public SelectionRangeSlider()
        {
            InitializeComponent();
        }



        public long EndValue
        {
            get => (long)GetValue(EndValueProperty);
            set => SetValue(EndValueProperty, value);
        }
        public long SmallChanged
        {
            get => (long)GetValue(SmallChangedProperty);
            set => SetValue(SmallChangedProperty, value);
        }

        public long Maximum
        {
            get => (long)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public long Minimum
        {
            get => (long)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public long StartValue
        {
            get => (long)GetValue(StartValueProperty);
            set => SetValue(StartValueProperty, value);
        }

        public long CurrentValue
        {
            get => (long)GetValue(CurrentValueProperty);
            set => SetValue(CurrentValueProperty, value);
        }


        /// <summary>
        /// The defaults give a span of 0 to 100 with the whole span selected and CurrentValue at 0.
        /// </summary>
        public static readonly DependencyProperty EndValueProperty =
            DependencyProperty.Register("EndValue", typeof(long), typeof(SelectionRangeSlider),
                new PropertyMetadata((long)100));
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(long), typeof(SelectionRangeSlider), new PropertyMetadata((long)100));
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(long), typeof(SelectionRangeSlider), new PropertyMetadata((long)0));
        public static readonly DependencyProperty StartValueProperty =
            DependencyProperty.Register("StartValue", typeof(long), typeof(SelectionRangeSlider), new PropertyMetadata((long)0));
        /// <summary>
        /// Coercion runs only when CurrentValue itself is set, so moving the range thumbs alone
        /// does not re-clamp it.
        /// </summary>
        public static readonly DependencyProperty CurrentValueProperty = DependencyProperty
            .Register("CurrentValue", typeof(long), typeof(SelectionRangeSlider),
                new PropertyMetadata((long)0, null, CurrentValueCoerceValueCallback));
        public static readonly DependencyProperty SelectionValueProperty;
        public static readonly DependencyProperty SmallChangedProperty =
            DependencyProperty.Register("SmallChanged", typeof(long), typeof(SelectionRangeSlider), new PropertyMetadata((long)100));


        /// <summary>
        /// With StartValue 10 and EndValue 50, setting 70 yields 50 and setting 5 yields 10.
        /// EndValue is tested first, so if StartValue is above EndValue, a value above EndValue is
        /// returned as EndValue.
        /// </summary>
        public static object CurrentValueCoerceValueCallback(DependencyObject d, object baseValue)
        {
            long val = (long)baseValue;
            var selectionSlider = d as SelectionRangeSlider;
            if (val > selectionSlider.EndValue)
                return selectionSlider.EndValue;
            else if (val < selectionSlider.StartValue)
                return selectionSlider.StartValue;
            return val;

        }

        /// <summary>
        /// Re-clamps CurrentValue after the range thumbs move. For example, dragging the end thumb
        /// from 100 to 40 while CurrentValue is 60 sets CurrentValue to 40.
        /// </summary>
        private void RangeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<DoubleRange> e)
        {
            if (CurrentValue > EndValue)
            {
                CurrentValue = EndValue;
            }

            if (CurrentValue < StartValue)
            {
                CurrentValue = StartValue;
            }
        }
    }
}
