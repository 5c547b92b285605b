// Stand-in for the game's two web servers, which cannot be had: the support server
// (https://api.example/bbls/contactus_*.php) and the level server
// (https://levels.example/bbls/lvlbldrbbls/lvl_*.php). It answers their form POSTs on 127.0.0.1 with
// the replies that ContactUsHandler and LevelBuilderHandler parse, and keeps messages, support's
// replies and levels in one JSON data file, read again on each request so that edits take effect.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

namespace Server
{
    public class LoopbackServer
    {
        public class Message { public string PID = "", VID = "", MSG = ""; }

        public class Device
        {
            public List<Message> Messages = new List<Message>();
            public string Reply = "";
            public string Reward = "";    // id*c<coins>*l<level>*n1, or "" for none
            public bool Delivered;        // set by contactus_con.php: the reward is not served again
        }

        public class Data
        {
            public Dictionary<string, Device> Devices = new Dictionary<string, Device>();
            public Dictionary<string, Dictionary<string, string>> Levels = new Dictionary<string, Dictionary<string, string>>(); // UID -> LVL -> JSON
        }

        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        HttpListener listener;
        string dataFile;

        public void Start(int port, string dataFile)
        {
            this.dataFile = dataFile;
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop() => listener.Close();

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                try
                {
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    var form = body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
                        .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");
                    string reply;
                    lock (this) reply = Answer(context.Request.Url.AbsolutePath, form);
                    if (reply == null) context.Response.StatusCode = 404;
                    var bytes = Encoding.UTF8.GetBytes(reply ?? "");
                    context.Response.ContentType = "text/plain; charset=utf-8";
                    context.Response.OutputStream.Write(bytes);
                    context.Response.Close();
                }
                catch (Exception e) when (e is ObjectDisposedException || e is HttpListenerException) { }    // stopped while answering
            }
        }

        string Answer(string path, Dictionary<string, string> form)
        {
            string Field(string name) => form.TryGetValue(name, out var v) ? v : "";
            var data = Load(dataFile);
            string reply = null;
            Device device;
            switch (path)
            {
                case "/bbls/contactus_send.php":
                    if (!data.Devices.TryGetValue(Field("AID"), out device)) data.Devices[Field("AID")] = device = new Device();
                    device.Messages.Add(new Message { PID = Field("PID"), VID = Field("VID"), MSG = Field("MSG") });
                    reply = "1";    // ContactUsHandler.SendData: only "1" counts as delivered
                    break;
                case "/bbls/contactus_get.php":
                    // "0": no reply yet; else "1<msg>^<reward>", the reward until contactus_con.php confirms it
                    reply = data.Devices.TryGetValue(Field("AID"), out device) && device.Reply != ""
                        ? "1" + device.Reply + "^" + (device.Delivered ? "" : device.Reward) : "0";
                    break;
                case "/bbls/contactus_con.php":
                    if (data.Devices.TryGetValue(Field("AID"), out device)) device.Delivered = true;
                    reply = "1";
                    break;
                case "/bbls/lvlbldrbbls/lvl_set.php":
                    if (!data.Levels.TryGetValue(Field("UID"), out var levels)) data.Levels[Field("UID")] = levels = new Dictionary<string, string>();
                    levels[Field("LVL")] = Field("JSON");
                    reply = "1";    // LevelBuilderHandler.SaveLevelWeb: anything but "0" is success
                    break;
                case "/bbls/lvlbldrbbls/lvl_get.php":
                    // LevelBuilderHandler.GetLevelWeb: "1" then the JSON; "0" is a missing level
                    reply = data.Levels.TryGetValue(Field("UID"), out levels) && levels.TryGetValue(Field("LVL"), out var json) ? "1" + json : "0";
                    break;
                default:
                    return null;
            }
            Save(dataFile, data);
            return reply;
        }

        /// Support's reply to a device, with an optional reward; it is served from the next contactus_get.php on.
        public static void WriteReply(string dataFile, string aid, string text, string reward)
        {
            var data = Load(dataFile);
            if (!data.Devices.TryGetValue(aid, out var device)) data.Devices[aid] = device = new Device();
            device.Reply = text;
            device.Reward = reward;
            device.Delivered = false;
            Save(dataFile, data);
        }

        static Data Load(string file) => File.Exists(file) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(file), options) : new Data();

        static void Save(string file, Data data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllText(file, JsonSerializer.Serialize(data, options));
        }
    }
}
