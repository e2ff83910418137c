// Stands in for the game's PHP server: an HttpListener on 127.0.0.1 that the host and the tests start in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using GameServerStub;

/// <summary>What get_m_system.php / get_today.php / registration answer; tests may change it while the server runs.</summary>
public class GameServerSettings
{
    public int MaintenanceFlg = 0;   // 1: LoadObjScript shows MainteBox
    public int AndroidVersion = 1;   // > CommonManagerScript.androidCurrentVersiton: VersionBox
    public int IosVersion = 1;
    public int TestVersion = 1;      // > 2: TestStopBox
    public bool RegisterStop = false; // get_t_user2 refuses new accounts ("ERR_REGISTER_STOP")
    public string Today = null;      // "YYYY-MM-DD"; null: the machine's date
    public void Reset() { MaintenanceFlg = 0; AndroidVersion = 1; IosVersion = 1; TestVersion = 1; RegisterStop = false; Today = null; }
}

public static class GameServerHost
{
    public static GameServerSettings System { get; } = new GameServerSettings();
    public static string BaseUrl { get; private set; }

    static HttpListener listener;
    static Thread loop;
    static string stateFile;
    internal static ServerState State = new ServerState();
    internal static readonly object Gate = new object();

    /// <summary>Starts the server (port 0: a free port) and answers its base URL, e.g. http://127.0.0.1:5080.</summary>
    public static string Start(int port = 0, string stateFile = null)
    {
        Stop();
        Store.LoadData();
        lock (Gate)
        {
            GameServerHost.stateFile = stateFile;
            State = Store.Load(stateFile);
        }
        for (int attempt = 0; ; attempt++)
        {
            int p = port != 0 ? port : FreePort();
            var l = new HttpListener();
            l.Prefixes.Add("http://127.0.0.1:" + p + "/");
            try { l.Start(); }
            catch (HttpListenerException) when (port == 0 && attempt < 10) { l.Close(); continue; }
            listener = l;
            BaseUrl = "http://127.0.0.1:" + p;
            break;
        }
        var running = listener;
        loop = new Thread(() => Serve(running)) { IsBackground = true, Name = "GameServer" };
        loop.Start();
        return BaseUrl;
    }

    public static void Stop()
    {
        var l = listener;
        listener = null;
        if (l != null)
        {
            try { l.Stop(); l.Close(); } catch (Exception) { }
            loop?.Join(2000);
        }
        loop = null;
        BaseUrl = null;
    }

    /// <summary>Runs <paramref name="change"/> on the stored rows (under the server's lock) and saves them.</summary>
    public static void Edit(Action<ServerState> change)
    {
        lock (Gate) { change(State); Store.Save(State, stateFile); }
    }

    /// <summary>The account with this ACCOUNT_CD (or null). Read it inside Edit when the server is busy.</summary>
    public static Account FindAccount(string accountCd)
    {
        lock (Gate) return State.Accounts.Find(a => a.User.ACCOUNT_CD == accountCd);
    }

    /// <summary>Puts a mail in a player's box (check_mail.php lists it); answers its SEQ.</summary>
    public static int AddMail(int userSeq, string title, string message, int gold = 0, int soul = 0, int itemType = 0, int itemSeq = 0, int itemNum = 0)
    {
        int seq = 0;
        Edit(s =>
        {
            Account a = s.Accounts.Find(x => x.User.SEQ == userSeq) ?? throw new ArgumentException("no user " + userSeq);
            seq = Endpoints.AddMail(s, a, title, message, gold, soul, itemType, itemSeq, itemNum).SEQ;
        });
        return seq;
    }

    /// <summary>The master data JSON served (encrypted) as /app/inhale/MasterData.dat.</summary>
    public static string MasterJson { get { Store.LoadData(); return Store.MasterJson; } }

    static int FreePort()
    {
        var t = new TcpListener(IPAddress.Loopback, 0);
        t.Start();
        int p = ((IPEndPoint)t.LocalEndpoint).Port;
        t.Stop();
        return p;
    }

    static void Serve(HttpListener l)
    {
        while (l.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = l.GetContext(); }
            catch (Exception) { break; }
            ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
        }
    }

    static void Handle(HttpListenerContext ctx)
    {
        int status = 200;
        byte[] body;
        string type = "text/plain; charset=utf-8";
        try
        {
            string path = ctx.Request.Url.AbsolutePath;
            Dictionary<string, string> form = ReadForm(ctx.Request);
            if (path.StartsWith("/app/inhale/"))
            {
                string file = path.Substring("/app/inhale/".Length);
                if (file == "MasterData.dat") { body = Encoding.ASCII.GetBytes(Store.Encrypt(Store.MasterJson)); type = "application/octet-stream"; }
                else if (file == "test.txt") body = Store.TestText;
                else { status = 404; body = Encoding.UTF8.GetBytes("Not Found"); }
            }
            else if (path.StartsWith("/php/inhale/") && path.EndsWith(".php"))
            {
                string name = path.Substring(path.LastIndexOf('/') + 1);
                string reply;
                lock (Gate)
                {
                    reply = Endpoints.Call(State, name.Substring(0, name.Length - 4), new Form(form), out bool changed);
                    if (reply == null) status = 404;
                    else if (changed) Store.Save(State, stateFile);
                }
                body = Encoding.UTF8.GetBytes(reply ?? "Not Found");
            }
            else { status = 404; body = Encoding.UTF8.GetBytes("Not Found"); }
        }
        catch (Exception e)
        {
            status = 500;
            body = Encoding.UTF8.GetBytes("ERR_SERVER " + e.Message);
            Console.Error.WriteLine("[GameServer] " + ctx.Request.Url + ": " + e);
        }
        try
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }
        catch (Exception) { }
    }

    // Fields from the query string and from a urlencoded or multipart body (what WWWForm.data sends).
    static Dictionary<string, string> ReadForm(HttpListenerRequest req)
    {
        var form = new Dictionary<string, string>();
        ParseUrlEncoded(req.Url.Query.TrimStart('?'), form);
        if (!req.HasEntityBody) return form;
        byte[] data;
        using (var ms = new MemoryStream()) { req.InputStream.CopyTo(ms); data = ms.ToArray(); }
        string ct = req.ContentType ?? "";
        int b = ct.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
        if (ct.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && b >= 0)
            ParseMultipart(Encoding.UTF8.GetString(data), "--" + ct.Substring(b + 9).Trim('"', ' '), form);
        else
            ParseUrlEncoded(Encoding.UTF8.GetString(data), form);
        return form;
    }

    static void ParseUrlEncoded(string s, Dictionary<string, string> form)
    {
        foreach (string pair in s.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
            form[k] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
    }

    static void ParseMultipart(string s, string boundary, Dictionary<string, string> form)
    {
        foreach (string part in s.Split(boundary))
        {
            int head = part.IndexOf("\r\n\r\n");
            if (head < 0) continue;
            var m = Regex.Match(part.Substring(0, head), "[; ]name=\"?([^\";\r\n]*)\"?");
            if (!m.Success) continue;
            string name = m.Groups[1].Value;
            string value = part.Substring(head + 4);
            if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
            form[name] = value;
        }
    }
}
