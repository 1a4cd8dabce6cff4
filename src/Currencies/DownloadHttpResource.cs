/*
 * Fetches a URL as text through one WebClient, whose completion handler is attached once in the
 * constructor. GetWebResource starts the asynchronous read. The handler reads the whole response
 * into a string and reports it through DownLoadDone with an error flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace FinancialCalculators.Currencies
{
    public class DownloadHttpResource
    {
        public delegate void DownLoadDoneEvent(bool error, string str);
        private WebClient client;
        public event DownLoadDoneEvent DownLoadDone;

        public DownloadHttpResource()
        {
            client = new WebClient();
            // Buffering makes the full response readable as a stream, so the handler can check its
            // Length and reset its Position.
            client.AllowReadStreamBuffering = true;
            client.OpenReadCompleted += new OpenReadCompletedEventHandler(client_OpenReadCompleted);
        }
        
        void client_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            bool error = false;
            string str = "";
            try
            {
                // Reading e.Result on a failed or cancelled request throws. The catch below logs it
                // and raises the callback with error true and no text.
                using (Stream stream = e.Result)
                {
                    // A null or empty stream still raises the callback, with error false and an
                    // empty string.
                    if ((stream != null) && (stream.Length > 0))
                    {
                        stream.Position = 0;

                        using (StreamReader sr = new StreamReader(stream))
                        {
                            str = sr.ReadToEnd();
                        }
                    }
                    stream.Close();

                    DownLoadDone(error, str);
                }
            }
            catch (Exception ee)
            {
                System.Diagnostics.Debug.WriteLine("Failed! ... \r\n" + ee.ToString());
                if (e.Error != null || e.Cancelled) DownLoadDone(true, str);
            }
        }

        public void GetWebResource(string location)
        {
            client.OpenReadAsync(new Uri(location));
        }
    }

}
