// Stand-in for the Unity engine: WWW and WWWForm over HttpClient, or from disk for a local path or
// a file:// URL. Host.AddressMap points a URL's host and port elsewhere; only this machine is
// reached.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient();
        readonly Task m_Task;
        byte[] m_Bytes = new byte[0];
        string m_Error = string.Empty;

        public WWW(string url) : this(url, null)
        {
        }

        /// <summary>
        /// A POST of the form's fields, url-encoded, or a GET without a form.
        /// </summary>
        public WWW(string url, WWWForm form)
        {
            m_Task = Task.Run(() => Fetch(url, form));
        }

        public bool isDone { get { return m_Task.IsCompleted; } }
        public byte[] bytes { get { m_Task.Wait(); return m_Bytes; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public string error { get { m_Task.Wait(); return m_Error; } }

        /// <summary>
        /// Does nothing here. Unity's Dispose aborts a download still in progress and frees the
        /// object.
        /// </summary>
        public void Dispose()
        {
        }

        async Task Fetch(string url, WWWForm form)
        {
            try
            {
                if (!url.Contains("://") || url.StartsWith("file://"))
                {
                    m_Bytes = File.ReadAllBytes(url.Contains("://") ? new Uri(url).LocalPath : url);
                    return;
                }
                UriBuilder uri = new UriBuilder(url);
                string mapped;
                if (Host.AddressMap.TryGetValue(uri.Host + ":" + uri.Port, out mapped))
                {
                    uri.Host = mapped.Split(':')[0];
                    uri.Port = int.Parse(mapped.Split(':')[1]);
                }
                IPAddress address;
                // Any host other than this machine ends in an error here, where Unity would
                // connect to it.
                if (uri.Host != "localhost" && !(IPAddress.TryParse(uri.Host, out address) && IPAddress.IsLoopback(address)))
                {
                    m_Error = "the stand-in reaches this machine only, not " + uri.Host;
                    return;
                }
                using (HttpResponseMessage response = form == null ? await s_Client.GetAsync(uri.Uri)
                    : await s_Client.PostAsync(uri.Uri, new FormUrlEncodedContent(form.m_Fields)))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        return;
                    }
                    m_Bytes = await response.Content.ReadAsByteArrayAsync();
                }
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }
}
