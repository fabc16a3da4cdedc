/*
 * Button subclass that adds a CornerRadius property for its style's template to read; the default
 * of zero gives square corners.
 */
using System.Windows;
using System.Windows.Controls;

namespace FormatFactory.Control
{
    public class RadiumCornerButton : Button
    {
        /// <summary>
        /// AffectsRender makes any change of radius cause a re-render.
        /// </summary>
        public static readonly DependencyProperty RadiumCornerProperty = DependencyProperty.Register("RadiumCorner",
            typeof(CornerRadius), typeof(RadiumCornerButton),
            new FrameworkPropertyMetadata(new CornerRadius(0), FrameworkPropertyMetadataOptions.AffectsRender));
        public CornerRadius RadiumCorner
        {
            get => (CornerRadius)GetValue(RadiumCornerProperty);
            set => SetValue(RadiumCornerProperty, value);
        }

        /// <summary>
        /// Points DefaultStyleKey at this type, so WPF looks up a style keyed by RadiumCornerButton
        /// instead of Button's.
        /// </summary>
        static RadiumCornerButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadiumCornerButton),new FrameworkPropertyMetadata(typeof(RadiumCornerButton)));
        }
    }
}
