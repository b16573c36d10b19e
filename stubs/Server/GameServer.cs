// Stands in for the game's servers on 127.0.0.1: the Realtime Database REST API, the time and rank functions and the profile picture host (blank pictures of the asked width and height).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;

namespace Stubs.Server
{
    public class GameServer
    {
        readonly object gate = new object();
        long lastKeyMs;
        int keysInMs;
        DataTree tree;
        HttpListener listener;

        /// <summary>Where the tree is kept between runs; null keeps it in memory only.</summary>
        public string SaveFile { get; }

        public GameServer(string saveFile = null)
        {
            SaveFile = saveFile;
            tree = new DataTree(saveFile != null && File.Exists(saveFile) ? JObject.Parse(File.ReadAllText(saveFile)) : null);
        }

        /// <summary>Listens on 127.0.0.1 at a free port and returns the base address.</summary>
        public string Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string baseAddress = $"http://127.0.0.1:{port}";
            listener = new HttpListener();
            listener.Prefixes.Add(baseAddress + "/");
            listener.Start();
            Task.Run(Listen);
            return baseAddress;
        }

        public void Stop() => listener?.Close();

        /// <summary>The value at a database path as the REST API answers it (null when missing).</summary>
        public JToken Read(string path)
        {
            lock (gate) return DataTree.Answer(tree.Get(path));
        }

        /// <summary>Writes a value (anything Json.NET serializes; null deletes) at a database path, as a PUT does.</summary>
        public void Write(string path, object value)
        {
            lock (gate) Written(new[] { Put(path, value == null ? null : JToken.FromObject(value)) });
        }

        async Task Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                // One request at a time, in arrival order, so a client's successive writes land in the order sent.
                Serve(context);
            }
        }

        void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            int status = 200;
            string type = "application/json", text;
            byte[] body = null;
            try
            {
                string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
                string input = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                if (path.EndsWith(".json"))
                {
                    string method = request.HttpMethod == "POST" ? request.Headers["X-HTTP-Method-Override"] ?? "POST" : request.HttpMethod;
                    lock (gate) text = Database(method, path[..^5], request.QueryString, input)?.ToString(Newtonsoft.Json.Formatting.None) ?? "null";
                }
                else if (path == "/timestamp")
                    text = new JObject { ["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() }.ToString();
                else if (path == "/getMyCurrentTopRank" && request.HttpMethod == "POST")
                {
                    var form = HttpUtility.ParseQueryString(input);
                    type = "text/plain";
                    lock (gate) text = Rank(form["className"], form["uid"]).ToString();
                }
                else if (path.StartsWith("/picture/"))
                {
                    type = "image/png";
                    text = null;
                    body = BlankPng(int.Parse(request.QueryString["width"]), int.Parse(request.QueryString["height"]));
                }
                else
                {
                    status = 404;
                    text = new JObject { ["error"] = "Not found: " + path }.ToString();
                }
            }
            catch (Exception e)
            {
                status = 400;
                text = new JObject { ["error"] = e.Message }.ToString();
            }
            body ??= Encoding.UTF8.GetBytes(text);
            var response = context.Response;
            response.StatusCode = status;
            response.ContentType = type;
            response.KeepAlive = false;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        /// <summary>One REST call on /path.json; returns the answer's JSON.</summary>
        JToken Database(string method, string path, System.Collections.Specialized.NameValueCollection query, string input)
        {
            JToken Body() => JToken.Parse(input);
            switch (method)
            {
                case "GET":
                    if (query["orderBy"] == null) return DataTree.Answer(tree.Get(path));
                    return tree.Query(path, (string)JToken.Parse(query["orderBy"]),
                        query["equalTo"] == null ? null : JToken.Parse(query["equalTo"]),
                        query["limitToLast"] == null ? null : int.Parse(query["limitToLast"]));
                case "PUT":
                    Written(new[] { Put(path, Body()) });
                    return DataTree.Answer(tree.Get(path));
                case "PATCH":
                    var updates = (JObject)Body();
                    var paths = updates.Properties().Select(p => Put(path + "/" + p.Name, p.Value)).ToList();
                    Written(paths);
                    return new JObject(updates.Properties().Select(p => new JProperty(p.Name, DataTree.Answer(tree.Get(path + "/" + p.Name)))));
                case "POST":
                    string id = PushId();
                    Written(new[] { Put(path + "/" + id, Body()) });
                    return new JObject { ["name"] = id };
                case "DELETE":
                    Written(new[] { Put(path, null) });
                    return null;
            }
            throw new FormatException("Unsupported method " + method);
        }

        string Put(string path, JToken value)
        {
            tree.Set(path, value, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            return path;
        }

        /// <summary>After writes: keeps Facebook/&lt;facebook id&gt; → cloud user id for Facebook UserInfo records, and saves.</summary>
        void Written(IEnumerable<string> paths)
        {
            foreach (var keys in paths.Select(DataTree.Split))
            {
                if (keys.Length > 0 && keys[0] != "UserInfo") continue;
                var users = keys.Length > 1 ? new[] { keys[1] }
                    : (tree.Get("UserInfo") as JObject)?.Properties().Select(p => p.Name).ToArray() ?? new string[0];
                foreach (var user in users)
                {
                    var record = tree.Get("UserInfo/" + user);
                    if ((string)record?["network"] == "Facebook" && record["uid"] != null)
                        Put("Facebook/" + (string)record["uid"], user);
                }
            }
            if (SaveFile != null) File.WriteAllText(SaveFile, tree.Root.ToString());
        }

        /// <summary>The uid's rank by value in the node at path: 1 for the highest, equal values share a rank; 0 without a value.</summary>
        int Rank(string path, string uid)
        {
            var node = tree.Get(path) as JObject;
            var mine = node?[uid];
            if (mine == null) return 0;
            return 1 + node.Properties().Select(p => p.Value).Where(v => DataTree.Compare(v, mine) > 0)
                .Distinct(JToken.EqualityComparer).Count();
        }

        /// <summary>A new key for a POST: the time in ms (never going back) and a count within that ms, both zero-padded, so keys are unique and sort by time.</summary>
        string PushId()
        {
            long now = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), lastKeyMs);
            keysInMs = now == lastKeyMs ? keysInMs + 1 : 0;
            lastKeyMs = now;
            return $"{now:D13}-{keysInMs:D4}";
        }

        /// <summary>A white RGB image of the given size.</summary>
        static byte[] BlankPng(int width, int height)
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new MemoryStream();
            header.Write(BigEndian(width)); header.Write(BigEndian(height)); header.Write(new byte[] { 8, 2, 0, 0, 0 });
            Chunk(png, "IHDR", header.ToArray());
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal))
                for (int y = 0; y < height; y++)
                {
                    zlib.WriteByte(0);
                    zlib.Write(Enumerable.Repeat((byte)255, width * 3).ToArray());
                }
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream png, string name, byte[] data)
        {
            var named = Encoding.ASCII.GetBytes(name).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in named)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            png.Write(BigEndian(data.Length));
            png.Write(named);
            png.Write(BigEndian((int)~crc));
        }

        static byte[] BigEndian(int value) => BitConverter.GetBytes(value).Reverse().ToArray();
    }
}
