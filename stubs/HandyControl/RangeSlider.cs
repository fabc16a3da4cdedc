/*
 * Stand-in for HandyControl's RangeSlider (HandyControl is not served by any registry): two plain
 * sliders over the same span, one for ValueStart and one for ValueEnd, raising ValueChanged with
 * the old and new range whenever either end moves.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using HandyControl.Data;

namespace HandyControl.Controls
{
    /// <summary>
    /// Lays two ordinary Slider controls over each other in one grid cell, each with its own track
    /// and thumb and bound two-way to ValueStart or ValueEnd, where HandyControl draws one track
    /// with two thumbs. Nothing here keeps the start from moving past the end, and ValueChanged is
    /// raised from the property-changed callback whenever either end changes.
    /// </summary>
    public class RangeSlider : UserControl
    {
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(RangeSlider), new PropertyMetadata(0d));
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(RangeSlider), new PropertyMetadata(100d));
        public static readonly DependencyProperty ValueStartProperty =
            DependencyProperty.Register("ValueStart", typeof(double), typeof(RangeSlider),
                new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRangeChanged));
        public static readonly DependencyProperty ValueEndProperty =
            DependencyProperty.Register("ValueEnd", typeof(double), typeof(RangeSlider),
                new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRangeChanged));
        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<DoubleRange>), typeof(RangeSlider));

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public double ValueStart
        {
            get => (double)GetValue(ValueStartProperty);
            set => SetValue(ValueStartProperty, value);
        }

        public double ValueEnd
        {
            get => (double)GetValue(ValueEndProperty);
            set => SetValue(ValueEndProperty, value);
        }

        public event RoutedPropertyChangedEventHandler<DoubleRange> ValueChanged
        {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        public RangeSlider()
        {
            var panel = new Grid();
            panel.Children.Add(CreateSlider(ValueStartProperty));
            panel.Children.Add(CreateSlider(ValueEndProperty));
            Content = panel;
        }

        private Slider CreateSlider(DependencyProperty valueProperty)
        {
            var slider = new Slider();
            slider.SetBinding(RangeBase.MinimumProperty, new Binding("Minimum") { Source = this });
            slider.SetBinding(RangeBase.MaximumProperty, new Binding("Maximum") { Source = this });
            slider.SetBinding(RangeBase.ValueProperty, new Binding(valueProperty.Name) { Source = this, Mode = BindingMode.TwoWay });
            return slider;
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var slider = (RangeSlider)d;
            var oldRange = new DoubleRange { Start = slider.ValueStart, End = slider.ValueEnd };
            if (e.Property == ValueStartProperty)
            {
                oldRange.Start = (double)e.OldValue;
            }
            else
            {
                oldRange.End = (double)e.OldValue;
            }
            var newRange = new DoubleRange { Start = slider.ValueStart, End = slider.ValueEnd };
            slider.RaiseEvent(new RoutedPropertyChangedEventArgs<DoubleRange>(oldRange, newRange, ValueChangedEvent));
        }
    }
}
