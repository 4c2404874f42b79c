using System.IO;
using System.Windows.Media.Imaging;

namespace AutoCADPelneren
{
    internal class ImageHelper
    {

        public static BitmapImage  getBitmap(System.Drawing.Bitmap image)
        { 
            // Makes the bitmap's default transparent colour clear before the PNG encoding, so the
            // ribbon icons lose their background.
            image.MakeTransparent();
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            // Decoding starts from the stream's position, so it goes back to the start.
            ms.Position = 0;
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = ms;

            bi.EndInit();
            return bi;

        }
    }
}
