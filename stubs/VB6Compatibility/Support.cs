// Stand-in for Microsoft.VisualBasic.Compatibility.VB6.Support (twips/pixels conversion): 1440 twips per inch at the screen's dots per inch.
using System;
using System.Drawing;

namespace Microsoft.VisualBasic.Compatibility.VB6
{
    public static class Support
    {
        private const double TwipsPerInch = 1440;

        private static SizeF ScreenDpi
        {
            get
            {
                using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    return new SizeF(graphics.DpiX, graphics.DpiY);
                }
            }
        }

        public static double TwipsToPixelsX(double x)
        {
            return x * ScreenDpi.Width / TwipsPerInch;
        }

        public static double TwipsToPixelsY(double y)
        {
            return y * ScreenDpi.Height / TwipsPerInch;
        }

        public static double PixelsToTwipsX(double x)
        {
            return x * TwipsPerInch / ScreenDpi.Width;
        }

        public static double PixelsToTwipsY(double y)
        {
            return y * TwipsPerInch / ScreenDpi.Height;
        }
    }
}
