/*
 * Converts a System.Drawing bitmap into a WPF BitmapImage by encoding it as PNG into a memory
 * stream and decoding from that stream; unlike ImageHelper.getBitmap it does not call
 * MakeTransparent first.
 */
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows;
namespace AutoCADPelneren
{
    using System.IO;
    using System.Windows.Media.Imaging;
    using System.Windows.Media;
    using System.Windows.Controls;


    public class Images
    {
        public static BitmapImage getBitmap(System.Drawing.Bitmap image)
        {
           
            System.IO.MemoryStream ms = new MemoryStream();
            image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            // Decoding starts from the stream's position, so it goes back to the start.
            ms.Position = 0;
            System.Windows.Media.Imaging.BitmapImage bi = new System.Windows.Media.Imaging.BitmapImage();
            bi.BeginInit();
            bi.StreamSource = ms;
            
            // The stream stays open because, with the default cache option, the image may still
            // read from it after EndInit.
            bi.EndInit();
            
            return bi;
        }
    }
}
