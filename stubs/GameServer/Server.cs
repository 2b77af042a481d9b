// Stand-in for the game's server, on 127.0.0.1: a GET returns the file of the content folder at
// that path; the POST for the URL info returns all_url_and_version_info.xml from that folder, with
// "{base}" replaced by this server's own address.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
    public sealed class Server : IDisposable
    {
        public const string UrlInfoPath = "/dabolo_formal/all_url_info_php/all_url_and_version_info.php";
        readonly HttpListener m_Listener = new HttpListener();
        readonly string m_Folder;
        readonly string m_Base;

        public Server(int port, string folder)
        {
            m_Folder = folder;
            m_Base = "http://127.0.0.1:" + port + "/";
            m_Listener.Prefixes.Add(m_Base);
            m_Listener.Start();
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await m_Listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context.Request, context.Response);
            }
        }

        void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = Path.Combine(m_Folder, request.Url.AbsolutePath.TrimStart('/'));
            byte[] body = null;
            if (request.HttpMethod == "POST" && request.Url.AbsolutePath == UrlInfoPath)
            {
                string info = File.ReadAllText(Path.Combine(m_Folder, "all_url_and_version_info.xml"));
                body = Encoding.UTF8.GetBytes(info.Replace("{base}", m_Base));
            }
            else if (request.HttpMethod == "GET" && File.Exists(path))
            {
                body = File.ReadAllBytes(path);
            }
            response.StatusCode = body == null ? 404 : 200;
            if (body != null)
            {
                response.OutputStream.Write(body, 0, body.Length);
            }
            response.Close();
            Console.WriteLine("GameServer: " + request.HttpMethod + " " + request.Url.AbsolutePath + " " + response.StatusCode);
        }

        public void Dispose()
        {
            m_Listener.Close();
        }
    }
}
