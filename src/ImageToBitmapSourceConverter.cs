/*
 * Turns an Emgu CV image into a WPF BitmapSource for one-way bindings. Convert passes any IImage
 * to ToBitmapSource, which goes through a GDI bitmap handle that is freed with DeleteObject once
 * the BitmapSource exists.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Drawing;
using Bitmap = System.Drawing.Bitmap;
using Emgu.CV;
using Emgu.CV.Structure;

namespace paravili.Ui
{
    [System.Windows.Data.ValueConversion(typeof(Emgu.CV.IImage), typeof(System.Windows.Media.Imaging.BitmapSource))]
    public class ImageToBitmapSourceConverter : System.Windows.Data.IValueConverter
    {
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not an IImage becomes null here, and then no image is shown.
            var image = value as Emgu.CV.IImage;

            return image == null ? null : ToBitmapSource(image);
        }

        /// <summary>
        /// Conversion back to an image is not supported, so bindings must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static BitmapSource ToBitmapSource(IImage image)
        {
            // The using block disposes the Bitmap returned here once conversion ends.
            using (var source = image.Bitmap)
            {
                // GetHbitmap creates a new GDI object on each call that the garbage collector does
                // not free, hence the DeleteObject below.
                IntPtr ptr = source.GetHbitmap(); //obtain the Hbitmap

                // A zero palette handle and Int32Rect.Empty take the whole bitmap in its own pixel
                // format.
                BitmapSource bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    ptr,
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());

                DeleteObject(ptr); //release the HBitmap
                return bs;
            }
        }
    }
}
