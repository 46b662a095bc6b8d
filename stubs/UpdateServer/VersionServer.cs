// Stand-in for the vendor's update server, not the vendor's code. A small HTTP server on 127.0.0.1
// that answers the editor's version query (GET <url>?version=<current version>) from a versions file
// it holds (versions.json beside this assembly, or a file given by the caller).
// The answer is picked from that file and the query:
//   Upgrade: the newest Release of a newer major version;
//   Release: the newest Release of the same major version that is newer than the query;
//   Patch:   the newest Patch of the queried release (baseVersion) that is newer than the query.
// Each is { "Info": <the entry's VersionInfo fields>, "Message": <the entry's message> } or null.
// Trial and Beta entries are never offered. A missing or bad version gives 400, a bad versions file 500.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace UpdateServer
{
    public sealed class VersionServer : IDisposable
    {
        public enum BuildType { Release, Patch, Trial, Beta }

        public sealed class Entry
        {
            public BuildType buildType { get; set; }
            public string version { get; set; }
            public string baseVersion { get; set; }
            public string storeURL { get; set; }
            public string documentVersion { get; set; }
            public Message message { get; set; } = new Message();
            internal Version parsed;
        }

        // The release notes of an entry, in the editor's languages.
        public sealed class Message
        {
            public string English { get; set; }
            public string Japanese { get; set; }
        }

        static readonly JsonSerializerOptions s_ReadOptions = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };

        readonly HttpListener _listener = new HttpListener();
        readonly string _versionsPath;

        // The address to set as the editor's update check URL.
        public string url { get; }

        public VersionServer(string versionsPath = null, int port = 0)
        {
            _versionsPath = versionsPath ?? Path.Combine(AppContext.BaseDirectory, "versions.json");
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            url = $"http://127.0.0.1:{port}/version";
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                try
                {
                    var context = await _listener.GetContextAsync();
                    var status = Answer(context.Request.QueryString["version"], out var body);
                    var bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = status == 200 ? "application/json" : "text/plain";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException) { }
            }
        }

        int Answer(string query, out string body)
        {
            if (!Version.TryParse(query, out var current))
            {
                body = "missing or bad version";
                return 400;
            }
            Entry[] entries;
            try
            {
                entries = JsonSerializer.Deserialize<Entry[]>(File.ReadAllText(_versionsPath), s_ReadOptions);
                foreach (var e in entries)
                    e.parsed = Version.Parse(e.version);
            }
            catch (Exception e)
            {
                body = "bad versions file: " + e.Message;
                return 500;
            }

            var released = entries.Where(e => e.buildType == BuildType.Release).ToArray();
            var baseVersion = new Version(current.Major, current.Minor, Math.Max(current.Build, 0)).ToString();
            var answer = new
            {
                Upgrade = Package(Newest(released.Where(e => e.parsed.Major > current.Major))),
                Release = Package(Newest(released.Where(e => e.parsed.Major == current.Major && e.parsed > current))),
                Patch = Package(Newest(entries.Where(e => e.buildType == BuildType.Patch && e.baseVersion == baseVersion && e.parsed > current))),
            };
            body = JsonSerializer.Serialize(answer);
            return 200;
        }

        static Entry Newest(System.Collections.Generic.IEnumerable<Entry> entries)
        {
            return entries.OrderByDescending(e => e.parsed).FirstOrDefault();
        }

        static object Package(Entry e)
        {
            if (e == null)
                return null;
            return new
            {
                // The editor reads VersionInfo.buildType as the enum's number.
                Info = new { buildType = (int)e.buildType, e.version, e.baseVersion, e.storeURL, e.documentVersion },
                Message = e.message,
            };
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
