/*
 * Stand-in for the parts of HandyControl (not served by any registry) that the program calls:
 * WindowHelper.GetHandle, the DoubleRange value and the xmlns mapping used by the XAML.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Tools
{
    public static class WindowHelper
    {
        public static IntPtr GetHandle(Window window)
        {
            return window == null ? IntPtr.Zero : new WindowInteropHelper(window).Handle;
        }
    }
}

namespace HandyControl.Data
{
    public struct DoubleRange
    {
        public double Start { get; set; }

        public double End { get; set; }
    }
}
