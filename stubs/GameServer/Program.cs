// Plain stand-in for the game server (the real one can't be had).
// It computes nothing of the game's: every reply, push and HTTP body comes from
// REPLIES.json, which is the tester's input. Run:
//   dotnet run --project stubs/GameServer -- PORT REPLIES.json
// Listens on 127.0.0.1:PORT (0 = any free port). A connection whose first byte is an
// upper-case ASCII letter is HTTP; any other is the game socket: frames of a 4-byte big-endian
// length, then UTF-8 JSON {"cid":N,"data":{...}}, both ways.
// REPLIES.json (re-read on every request):
//   {"replies": {"8102": [entry, ...]},   entry = {"cid":N,"data":...} (sent as is)
//                                          or anything else (the data, sent with the request's cid)
//    "pushes": [{"cid":N,"data":...}],     sent once to a client after the replies to its login
//    "login": 1001,                        the login cid (absent: the client's first request);
//                                          a login reply whose data has "code" other than 1 is a refusal
//    "http": {"/version": <json>, "/res/a.unity3d": "text"}}
// Prints to stdout, one line each: "listening on 127.0.0.1:PORT", "recv CID DATA",
// "sent CID DATA", "http METHOD TARGET", "error TEXT". Runs until killed or "quit" on stdin; "ping" on stdin
// prints "pong" after every line printed before it.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

static class Program
{
    static readonly JsonSerializerOptions Compact = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly object OutLock = new();
    static string repliesPath;

    static int Main(string[] args)
    {
        if (args.Length != 2 || !int.TryParse(args[0], out int port) || port < 0 || port > 65535)
        {
            Console.Error.WriteLine("usage: GameServer PORT REPLIES.json");
            return 2;
        }
        repliesPath = Path.GetFullPath(args[1]);
        Console.OutputEncoding = new UTF8Encoding(false);

        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Print($"listening on 127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}");

        new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (line.Trim() == "quit") Environment.Exit(0);
                if (line.Trim() == "ping") Print("pong");
            }
        }) { IsBackground = true }.Start();

        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Print(string line)
    {
        lock (OutLock) { Console.Out.WriteLine(line); Console.Out.Flush(); }
    }

    static string Json(JsonNode node) => node == null ? "null" : node.ToJsonString(Compact);

    static void Serve(TcpClient client)
    {
        try
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                var head = new byte[4];
                if (!ReadExactly(stream, head, out bool eof)) { if (!eof) Print("error connection closed inside the first 4 bytes"); return; }
                if (head[0] >= 'A' && head[0] <= 'Z') ServeHttp(stream, head);
                else ServeGame(stream, head);
            }
        }
        catch (Exception e) // a broken client or replies file never takes the server down
        {
            Print($"error {e.GetType().Name}: {e.Message}; closing client");
        }
    }

    // Reads buf full. False at end of stream; eof = the stream ended before any byte came.
    static bool ReadExactly(Stream s, byte[] buf, out bool eof)
    {
        int got = 0;
        while (got < buf.Length)
        {
            int n = s.Read(buf, got, buf.Length - got);
            if (n == 0) { eof = got == 0; return false; }
            got += n;
        }
        eof = false;
        return true;
    }

    // Returns the replies file as a JSON object, or null (after printing why). Retries a little
    // in case a test is rewriting the file at that moment.
    static JsonObject LoadReplies()
    {
        for (int attempt = 0; ; attempt++)
        {
            try
            {
                return JsonNode.Parse(File.ReadAllText(repliesPath)) as JsonObject
                       ?? throw new JsonException("top level is not an object");
            }
            catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException)
            {
                if (attempt >= 4) { Print($"error {repliesPath}: {e.Message}"); return null; }
                Thread.Sleep(50);
            }
        }
    }

    static void ServeGame(NetworkStream stream, byte[] head)
    {
        bool pushesDone = false;
        while (true)
        {
            if (head == null)
            {
                head = new byte[4];
                if (!ReadExactly(stream, head, out bool eof)) { if (!eof) Print("error connection closed inside a frame length"); return; }
            }
            var body = new byte[BinaryPrimitives.ReadInt32BigEndian(head)];
            head = null;
            if (!ReadExactly(stream, body, out _)) { Print("error connection closed inside a frame"); return; }

            int cid;
            JsonNode data;
            try
            {
                var msg = JsonNode.Parse(Encoding.UTF8.GetString(body)) as JsonObject;
                if (msg == null || msg["cid"] is not JsonValue cidValue || !cidValue.TryGetValue(out cid))
                    throw new JsonException("not an object with an integer \"cid\"");
                data = msg["data"];
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidOperationException)
            {
                Print($"error bad message ({e.Message}); closing client");
                return;
            }
            Print($"recv {cid} {Json(data)}");

            JsonObject file = LoadReplies();
            if (file == null) continue;
            bool refused = false; // a reply of the request's cid whose data has "code" other than 1
            if ((file["replies"] as JsonObject)?[cid.ToString()] is JsonArray replies)
                foreach (JsonNode entry in replies)
                {
                    int outCid = cid;
                    JsonNode outData = entry;
                    if (entry is JsonObject o && o.Count == 2 && o.ContainsKey("cid") && o.ContainsKey("data"))
                    {
                        if (o["cid"] is not JsonValue v || !v.TryGetValue(out outCid)) { Print($"error reply {Json(entry)} has no integer cid"); continue; }
                        outData = o["data"];
                    }
                    if (outCid == cid && outData is JsonObject d && d.ContainsKey("code") && d["code"]?.ToString() != "1") refused = true;
                    Send(stream, outCid, outData);
                }

            bool isLogin = file["login"] is JsonValue login ? login.TryGetValue(out int loginCid) && loginCid == cid : true;
            if (pushesDone || !isLogin || refused) continue;
            pushesDone = true;
            if (file["pushes"] is JsonArray pushes)
                foreach (JsonNode push in pushes)
                {
                    if (push is JsonObject p && p["cid"] is JsonValue v && v.TryGetValue(out int pushCid)) Send(stream, pushCid, p["data"]);
                    else Print($"error push {Json(push)} is not {{\"cid\":N,\"data\":...}}");
                }
        }
    }

    static void Send(NetworkStream stream, int cid, JsonNode data)
    {
        var msg = new JsonObject { ["cid"] = cid, ["data"] = data?.DeepClone() };
        byte[] body = Encoding.UTF8.GetBytes(msg.ToJsonString(Compact));
        var frame = new byte[4 + body.Length];
        BinaryPrimitives.WriteInt32BigEndian(frame, body.Length);
        body.CopyTo(frame, 4);
        stream.Write(frame, 0, frame.Length);
        Print($"sent {cid} {Json(data)}");
    }

    static void ServeHttp(NetworkStream stream, byte[] head)
    {
        // Read the request head (up to the blank line); a body is ignored.
        var request = new StringBuilder(Encoding.ASCII.GetString(head));
        var one = new byte[1];
        while (!request.ToString().Replace("\r", "").Contains("\n\n") && stream.Read(one, 0, 1) > 0) request.Append((char)one[0]);
        string[] parts = request.ToString().Split('\n')[0].TrimEnd('\r').Split(' ');
        string target = parts[1];
        Print($"http {parts[0]} {target}");

        string path = target.Split('?')[0];
        JsonObject http = LoadReplies()?["http"] as JsonObject;
        JsonNode value = null;
        bool found = http != null && (http.TryGetPropertyValue(path, out value) || http.TryGetPropertyValue(Uri.UnescapeDataString(path), out value));
        string type = "text/plain; charset=utf-8";
        byte[] body = Encoding.UTF8.GetBytes("not found\n");
        if (found)
        {
            if (value is JsonValue s && s.TryGetValue(out string text)) body = Encoding.UTF8.GetBytes(text);
            else { body = Encoding.UTF8.GetBytes(Json(value)); type = "application/json; charset=utf-8"; }
        }
        string status = found ? "200 OK" : "404 Not Found";
        string header = $"HTTP/1.1 {status}\r\nContent-Type: {type}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n";
        byte[] headerBytes = Encoding.ASCII.GetBytes(header);
        stream.Write(headerBytes, 0, headerBytes.Length);
        stream.Write(body, 0, body.Length);
        stream.Flush();
    }
}
