/*
 * Downloads an image from a URL and reports it through ImageDownLoadDone as both a BitmapImage and
 * its raw bytes. GetWebPicture starts the asynchronous read. The completion handler copies the
 * response into imageArray, loads the bitmap from an in-memory copy and raises the event. A reply
 * that is empty or not a picture is reported like a failed download.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;

namespace FinancialCalculators.Currencies
{
    public class DownloadImage
    {
        WebClient client;
        public delegate void ImageDownLoadDoneEvent(bool error, BitmapImage image, byte[] imageArray);
        public event ImageDownLoadDoneEvent ImageDownLoadDone;
        byte[] imageArray = null;
        public DownloadImage()
        {
            client = new WebClient();
            // Buffering the whole response lets the handler read its Length and reset Position.
            client.AllowReadStreamBuffering = true;
            client.OpenReadCompleted += new OpenReadCompletedEventHandler(client_OpenReadCompleted);
        }

        void client_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            bool error = false;
            if (e.Error != null || e.Cancelled)
            {
                // On error or cancellation the event carries true and no image or bytes.
                ImageDownLoadDone(true, null, null);
                return;
            }
            BitmapImage bitmap = new BitmapImage();
            Stream stream = e.Result;
            imageArray = null;
            if (stream != null && stream.Length > 0)
            {
                stream.Position = 0;
                using (BinaryReader br = new BinaryReader(stream))
                {
                    imageArray = br.ReadBytes((int)stream.Length);
                }
            }
            stream.Close();
            // The bitmap reads from a separate memory stream, so the response stream can be closed
            // first.
            try
            {
                MemoryStream ms = new MemoryStream(imageArray);
                bitmap.SetSource(ms);
                ms.Close();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Failed! ... \r\n" + ex.ToString());
                ImageDownLoadDone(true, null, null);
                return;
            }
            ImageDownLoadDone(error, bitmap, imageArray);


        }
        public void GetWebPicture(string location)
        {
            client.OpenReadAsync(new Uri(location));
        }

    }
}
