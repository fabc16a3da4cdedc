/*
 * Extends the rounded-corner button with two image properties, UnhoverImage and HoverImage. The
 * class only stores them; choosing which one to show is left to the style this type is given.
 */
using System.Windows;
using System.Windows.Media;


namespace FormatFactory.Control
{
    /// <summary>
    /// 圆角带图片按钮
    /// </summary>
    public class RadiumCornerHoverImageButton : RadiumCornerButton
    {
        /// <summary>
        /// Neither image has a default value, so both stay null until they are set.
        /// </summary>
        public static readonly DependencyProperty UnhoverImageProperty =
            DependencyProperty.Register("UnhoverImage", typeof(ImageSource), typeof(RadiumCornerHoverImageButton));

        public ImageSource UnhoverImage
        {
            get => (ImageSource)GetValue(UnhoverImageProperty);
            set => SetValue(UnhoverImageProperty, value);
        }


        public static readonly DependencyProperty HoverImageProperty =
            DependencyProperty.Register("HoverImage", typeof(ImageSource), typeof(RadiumCornerHoverImageButton));

        public ImageSource HoverImage
        {
            get => (ImageSource)GetValue(HoverImageProperty);
            set => SetValue(HoverImageProperty, value);
        }
        /// <summary>
        /// Needed again in the subclass: without it, this type would inherit RadiumCornerButton's
        /// style key and be drawn with that template.
        /// </summary>
        static RadiumCornerHoverImageButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadiumCornerHoverImageButton), new FrameworkPropertyMetadata(typeof(RadiumCornerHoverImageButton)));
        }
    }
}
