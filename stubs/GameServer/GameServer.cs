// Stand-in for the game's own server (not rebuilt): a small loopback HTTP server answering the paths the
// client's ServerService calls, in the protocol HttpTask and HttpResponse expect. Requests come as
// Base64(AES(JSON {"GB_ZIP_DATA": Base64(zlib(post data))})) with BELRENEX_CHECKSUM and BELRENEX_PLAYER
// in the query; answers are zlib JSON {status_data, call_data = Base64(AES(payload))} with a GB_CHECKSUM
// header, or HTTP 400 with {code, message}. It keeps its keys, players and built packages in its own
// folder. Only chapter 1 is free; a paid chapter opens only through an accepted receipt, and receipts
// are refused unless a test's own call sets AcceptReceipts.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public class GameServer : IDisposable
    {
        // The client's StatusCode numbers.
        const int UNKNOWN = -1, UNAUTHORIZED = 401, WRONG_REFRESH_TOKEN = 1001, INVALID_RECEIPT = 1002;

        class Player { public string refresh_token, encrypt_key, iv_key, session_token; [JsonIgnore] public List<int> unlocked = new List<int> { 1 }; }
        class State { public string salt, key, iv; public Dictionary<string, Player> players = new Dictionary<string, Player>(); }
        class Package { public string package_id, name, extractPath = "", version; public int chapter; public string zipChecksum, fileChecksum; }

        /// <summary>Product ids and the chapters a paid receipt for them opens.</summary>
        static readonly Dictionary<string, int[]> s_products = new Dictionary<string, int[]>
        {
            { "chap2", new[] { 2 } }, { "chap3", new[] { 3 } }, { "chap4", new[] { 4 } }, { "chap5", new[] { 5 } },
            { "chap6", new[] { 6 } }, { "chap7", new[] { 7 } }, { "chap3onwards", new[] { 3, 4, 5, 6, 7 } },
            { "chap4onwards", new[] { 4, 5, 6, 7 } }, { "chapall", new[] { 2, 3, 4, 5, 6, 7 } }, { "chapallsale", new[] { 2, 3, 4, 5, 6, 7 } },
        };

        readonly string m_folder;
        readonly HttpListener m_listener = new HttpListener();
        readonly State m_state;
        readonly List<Package> m_packages = new List<Package>();
        readonly object m_lock = new object();

        /// <summary>Only a test sets this; then a receipt for a known product is accepted.</summary>
        public bool AcceptReceipts { get; set; }
        public string Url { get; }
        public string Salt { get { return m_state.salt; } }
        public string Key { get { return m_state.key; } }
        public string IV { get { return m_state.iv; } }
        /// <summary>Paths asked for, in order, e.g. "/register".</summary>
        public List<string> Requests { get; } = new List<string>();

        /// <summary>Starts on a free loopback port, keeping its state in folder; content holds one folder per package.</summary>
        public GameServer(string folder, string content = null)
        {
            m_folder = folder;
            Directory.CreateDirectory(folder);
            string statePath = Path.Combine(folder, "state.json");
            m_state = File.Exists(statePath) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(statePath)) : NewState();
            Save();
            BuildPackages(content ?? Path.Combine(AppContext.BaseDirectory, "GameServer", "Content"));

            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            m_listener.Prefixes.Add(Url + "/");
            m_listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        static State NewState()
        {
            return new State { salt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16)), key = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)), iv = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16)) };
        }

        void Save() { File.WriteAllText(Path.Combine(m_folder, "state.json"), JsonConvert.SerializeObject(m_state, Formatting.Indented)); }

        public void Dispose() { try { m_listener.Stop(); m_listener.Close(); } catch (ObjectDisposedException) { } }

        // ---- packages: content/<name>/ holds a bundle's files and package.txt its "id chapter version" ----

        void BuildPackages(string content)
        {
            if (!Directory.Exists(content)) return;
            string built = Path.Combine(m_folder, "packages");
            Directory.CreateDirectory(built);
            foreach (string dir in Directory.GetDirectories(content).OrderBy(d => d))
            {
                string[] info = File.ReadAllText(Path.Combine(dir, "package.txt")).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                Package p = new Package { name = Path.GetFileName(dir), package_id = info[0], chapter = int.Parse(info[1]), version = info[2] };
                // The bundle file is a zip of the folder's files; the package archive holds that one file.
                byte[] bundle = Zip(Directory.GetFiles(dir).Where(f => Path.GetFileName(f) != "package.txt")
                    .Select(f => (Path.GetFileName(f), File.ReadAllBytes(f))));
                byte[] archive = Zip(new[] { (p.name, bundle) });
                File.WriteAllBytes(Path.Combine(built, p.name + ".zip"), archive);
                p.fileChecksum = Sha1(bundle);
                p.zipChecksum = Sha1(archive);
                m_packages.Add(p);
            }
        }

        static byte[] Zip(IEnumerable<(string name, byte[] data)> entries)
        {
            MemoryStream ms = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                foreach ((string name, byte[] data) in entries)
                {
                    ZipArchiveEntry entry = zip.CreateEntry(name);
                    entry.LastWriteTime = new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero);
                    using (Stream s = entry.Open()) s.Write(data, 0, data.Length);
                }
            return ms.ToArray();
        }

        static string Sha1(byte[] data) { return Convert.ToHexString(SHA1.HashData(data)); }

        // ---- HTTP ----

        void Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = m_listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception e) { Console.Error.WriteLine("[GameServer] " + e); Reply(context, 500, Encoding.UTF8.GetBytes(e.Message), null); }
            }
        }

        void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            lock (m_lock) Requests.Add(path);
            if (path.StartsWith("/download/"))
            {
                string file = Path.Combine(m_folder, "packages", Path.GetFileName(path) + ".zip");
                if (File.Exists(file)) Reply(context, 200, File.ReadAllBytes(file), null);
                else Reply(context, 404, new byte[0], null);
                return;
            }

            var query = System.Web.HttpUtility.ParseQueryString(context.Request.Url.Query);
            bool auth = path == "/time" || path == "/register";
            Player player = null;
            string playerKey = null;
            if (!auth)
            {
                playerKey = Decrypt(Convert.FromBase64String(query["BELRENEX_PLAYER"] ?? ""), m_state.key, m_state.iv);
                lock (m_lock) m_state.players.TryGetValue(playerKey ?? "", out player);
                if (player == null) { Error(context, UNAUTHORIZED, "Unknown player"); return; }
            }

            JObject body = null;
            if (context.Request.HttpMethod == "POST")
            {
                string sent = new StreamReader(context.Request.InputStream).ReadToEnd();
                string wrapper = Decrypt(Convert.FromBase64String(sent), auth ? m_state.key : player.encrypt_key, auth ? m_state.iv : player.iv_key);
                if (query["BELRENEX_CHECKSUM"] != Checksum(Encoding.UTF8.GetBytes(wrapper), m_state.salt)) { Error(context, UNKNOWN, "Bad checksum"); return; }
                byte[] zipped = Convert.FromBase64String((string)JObject.Parse(wrapper)["GB_ZIP_DATA"]);
                body = JObject.Parse(Inflate(zipped));
            }

            lock (m_lock)
            {
                switch (path)
                {
                    case "/time": Answer(context, new JObject { ["time"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, null, null, null); break;
                    case "/register": Register(context, body); break;
                    case "/session": Session(context, playerKey, player, body); break;
                    case "/check_for_updates": Manifest(context, player); break;
                    case "/get_download_link": DownloadLink(context, player, body); break;
                    case "/buy_in_app_purchase": Buy(context, player, body); break;
                    default: Reply(context, 404, new byte[0], null); break;
                }
            }
        }

        void Register(HttpListenerContext context, JObject body)
        {
            string key = "P" + Convert.ToHexString(RandomNumberGenerator.GetBytes(6));
            Player p = new Player
            {
                refresh_token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)),
                encrypt_key = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)),
                iv_key = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16)),
            };
            m_state.players[key] = p;
            Save();
            Answer(context, null, new { player_key = key, p.refresh_token, p.encrypt_key, p.iv_key }, m_state.key, m_state.iv);
        }

        void Session(HttpListenerContext context, string key, Player p, JObject body)
        {
            if ((string)body["refresh_token"] != p.refresh_token) { Error(context, WRONG_REFRESH_TOKEN, "Wrong refresh token"); return; }
            p.session_token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            Save();
            Answer(context, null, new { player_key = key, p.session_token, dlc_token = "", p.refresh_token, unlock_data = Unlocks(p) }, p.encrypt_key, p.iv_key);
        }

        void Manifest(HttpListenerContext context, Player p)
        {
            var packages = m_packages.Select(k => new { k.package_id, k.name, k.extractPath, k.zipChecksum, k.fileChecksum, k.version, k.chapter });
            Answer(context, null, new { version = "1", packages }, p.encrypt_key, p.iv_key);
        }

        void DownloadLink(HttpListenerContext context, Player p, JObject body)
        {
            Package package = m_packages.FirstOrDefault(k => k.package_id == (string)body["package_id"]);
            if (package == null || !p.unlocked.Contains(package.chapter)) { Error(context, UNAUTHORIZED, "Chapter not unlocked"); return; }
            Answer(context, null, new { link = Url + "/download/" + package.name }, p.encrypt_key, p.iv_key);
        }

        void Buy(HttpListenerContext context, Player p, JObject body)
        {
            string product = (string)body["in_app_purchase_id"];
            if (!AcceptReceipts || string.IsNullOrEmpty((string)body["transaction_details"]) || !s_products.TryGetValue(product ?? "", out int[] chapters))
            {
                Error(context, INVALID_RECEIPT, "Receipt refused");
                return;
            }
            foreach (int c in chapters) if (!p.unlocked.Contains(c)) p.unlocked.Add(c);
            Save();
            Answer(context, null, new { id = product, unlock_data = Unlocks(p) }, p.encrypt_key, p.iv_key);
        }

        static object Unlocks(Player p) { return p.unlocked.OrderBy(c => c).Select(c => new { unlocked_chapter = c }).ToArray(); }

        // ---- wire format ----

        void Answer(HttpListenerContext context, JObject top, object payload, string key, string iv)
        {
            JObject response = top ?? new JObject();
            response["status_data"] = new JObject { ["status_no"] = 0, ["status_message"] = "OK", ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
            if (payload != null) response["call_data"] = Encrypt(JsonConvert.SerializeObject(payload), key, iv);
            byte[] data = Deflate(response.ToString(Formatting.None));
            Reply(context, 200, data, Checksum(data, m_state.salt));
        }

        static void Error(HttpListenerContext context, int code, string message)
        {
            Reply(context, 400, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { code, message })), null);
        }

        static void Reply(HttpListenerContext context, int status, byte[] data, string checksum)
        {
            context.Response.StatusCode = status;
            if (checksum != null) context.Response.Headers["GB_CHECKSUM"] = checksum;
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        /// <summary>The client's checksum: lower-case hex SHA-256 of the data followed by the salt.</summary>
        static string Checksum(byte[] data, string salt)
        {
            return Convert.ToHexString(SHA256.HashData(data.Concat(Encoding.UTF8.GetBytes(salt)).ToArray())).ToLowerInvariant();
        }

        static string Encrypt(string text, string key, string iv)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Convert.FromBase64String(key); aes.IV = Convert.FromBase64String(iv);
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        static string Decrypt(byte[] data, string key, string iv)
        {
            try
            {
                using (Aes aes = Aes.Create())
                {
                    aes.Key = Convert.FromBase64String(key); aes.IV = Convert.FromBase64String(iv);
                    return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
                }
            }
            catch (CryptographicException) { return null; }
        }

        static byte[] Deflate(string text)
        {
            MemoryStream ms = new MemoryStream();
            using (ZLibStream z = new ZLibStream(ms, CompressionLevel.Optimal, true)) { byte[] b = Encoding.UTF8.GetBytes(text); z.Write(b, 0, b.Length); }
            return ms.ToArray();
        }

        static string Inflate(byte[] data)
        {
            using (ZLibStream z = new ZLibStream(new MemoryStream(data), CompressionMode.Decompress))
                return new StreamReader(z, Encoding.UTF8).ReadToEnd();
        }
    }
}
