// Stand-ins for the phone's IsolatedStorageSettings (kept in a file, so choices survive a restart),
// Silverlight's WebClient (the whole reply read into a seekable stream, completion raised on the UI
// thread) and the ad SDK's AdControl (ads are not rebuilt: it shows nothing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using System.Windows.Threading;

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// The app's settings: a dictionary written through to settings.json in the folder that the
    /// PHONE_SETTINGS_DIR setting names (default: the current folder's .phone-settings).
    /// </summary>
    public sealed class IsolatedStorageSettings
    {
        static IsolatedStorageSettings current;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly string file;

        IsolatedStorageSettings(string folder)
        {
            file = Path.Combine(folder, "settings.json");
            if (!File.Exists(file)) return;
            var stored = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file));
            foreach (var entry in stored)
                values[entry.Key] = entry.Value[0] == null ? null : JsonSerializer.Deserialize(entry.Value[1], Type.GetType(entry.Value[0]));
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return current ?? (current = new IsolatedStorageSettings(Folder)); }
        }

        static string Folder
        {
            get { return Environment.GetEnvironmentVariable("PHONE_SETTINGS_DIR") ?? Path.Combine(Directory.GetCurrentDirectory(), ".phone-settings"); }
        }

        /// <summary>Drops the loaded settings, so the next start reads them from the file again.</summary>
        internal static void Reload() { current = null; }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; Save(); }
        }

        public bool Contains(string key) { return values.ContainsKey(key); }

        public bool Remove(string key)
        {
            bool removed = values.Remove(key);
            Save();
            return removed;
        }

        public void Save()
        {
            var stored = new Dictionary<string, string[]>();
            foreach (var entry in values)
                stored[entry.Key] = entry.Value == null ? new string[] { null, null } : new[] { entry.Value.GetType().FullName, JsonSerializer.Serialize(entry.Value, entry.Value.GetType()) };
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonSerializer.Serialize(stored));
        }
    }
}

namespace System.Net
{
    public class OpenReadCompletedEventArgs : EventArgs
    {
        readonly Stream result;

        internal OpenReadCompletedEventArgs(Stream result, Exception error) { this.result = result; Error = error; }

        public Exception Error { get; private set; }
        public bool Cancelled { get { return false; } }

        /// <summary>The reply; reading it after a failed request throws, as Silverlight's does.</summary>
        public Stream Result
        {
            get
            {
                if (Error != null) throw new System.Reflection.TargetInvocationException(Error);
                return result;
            }
        }
    }

    public delegate void OpenReadCompletedEventHandler(object sender, OpenReadCompletedEventArgs e);

    /// <summary>
    /// Silverlight's WebClient: OpenReadAsync reads the whole reply (through .NET's HTTP client, which
    /// honours http_proxy) and raises OpenReadCompleted on the UI thread after the call has returned.
    /// </summary>
    public class WebClient
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

        public bool AllowReadStreamBuffering { get; set; }
        public event OpenReadCompletedEventHandler OpenReadCompleted;

        public void OpenReadAsync(Uri address)
        {
            Dispatcher dispatcher = Dispatcher.Current;
            dispatcher.BeginWork();
            http.GetAsync(address).ContinueWith(t =>
            {
                Stream result = null;
                Exception error = null;
                try
                {
                    HttpResponseMessage reply = t.Result;
                    reply.EnsureSuccessStatusCode();
                    result = new MemoryStream(reply.Content.ReadAsByteArrayAsync().Result);
                }
                catch (Exception ex) { error = new WebException(ex.GetBaseException().Message, ex); }
                dispatcher.EndWork(() =>
                {
                    if (OpenReadCompleted != null) OpenReadCompleted(this, new OpenReadCompletedEventArgs(result, error));
                });
            });
        }
    }
}

namespace Microsoft.Advertising.Mobile.UI
{
    /// <summary>Ads are not rebuilt: the control keeps its settings and shows nothing.</summary>
    public class AdControl : FrameworkElement
    {
        public AdControl() { Visibility = Visibility.Collapsed; }
        public string ApplicationId { get; set; }
        public string AdUnitId { get; set; }
    }
}
