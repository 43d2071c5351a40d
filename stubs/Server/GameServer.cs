// Stand-in for the game's server: a small HTTP server on 127.0.0.1 at the address of the setting
// Resources/Settings/Server.json, answering the requests HttpConnection sends. Its state (codes
// sent, sessions, the parks shared and their likes) lives in memory while it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

public class GameServer
{
    private class Work
    {
        public string Data;
        public int Score;
        public HashSet<string> Likers = new HashSet<string>();
    }

    private readonly HttpListener _listener = new HttpListener();
    private readonly Random _random = new Random();
    private readonly Dictionary<string, string> _codes = new Dictionary<string, string>();
    private readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();
    private readonly Dictionary<string, Work> _works = new Dictionary<string, Work>();

    /// <summary>
    /// Starts listening at the address of the setting beside the running program.
    /// </summary>
    public static GameServer Start()
    {
        string setting = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Settings", "Server.json"));
        GameServer server = new GameServer();
        server._listener.Prefixes.Add(JsonDocument.Parse(setting).RootElement.GetProperty("address").GetString());
        server._listener.Start();
        new Thread(server.Serve) { IsBackground = true }.Start();
        return server;
    }

    public void Stop()
    {
        _listener.Close();
    }

    private void Serve()
    {
        while (_listener.IsListening)
        {
            // A stop closes the listener, also while a request is being answered.
            try
            {
                HttpListenerContext context = _listener.GetContext();
                Dictionary<string, object> answer;
                lock (_codes)
                {
                    answer = Answer(context.Request, context.Response);
                }
                byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (HttpListenerException)
            {
                return;
            }
            catch (ObjectDisposedException)
            {
                return;
            }
        }
    }

    private Dictionary<string, object> Answer(HttpListenerRequest request, HttpListenerResponse response)
    {
        Dictionary<string, string> form = ReadForm(request);
        string param0 = form.TryGetValue("param0", out string p0) ? p0 : string.Empty;
        Cookie cookie = request.Cookies["session"];
        string phone = cookie != null && _sessions.TryGetValue(cookie.Value, out string p) ? p : null;

        switch (request.Url.AbsolutePath)
        {
            case "/time":
                return Ok("time", DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            case "/phone/getcode":
                if (param0.Length == 0)
                {
                    return Fail("请输入正确的手机号");
                }
                _codes[param0] = _random.Next(100000, 1000000).ToString();
                Console.WriteLine("[server] verification code for " + param0 + ": " + _codes[param0]);
                return Ok();
            case "/phone/verifycode":
                if (!_codes.TryGetValue(param0, out string code) || !form.TryGetValue("param1", out string given) || code != given)
                {
                    return Fail("验证码错误");
                }
                _codes.Remove(param0);
                string token = Guid.NewGuid().ToString("N");
                _sessions[token] = param0;
                response.AppendHeader("Set-Cookie", "session=" + token + "; Path=/");
                return Ok();
            case "/explore/works":
                List<Dictionary<string, object>> works = new List<Dictionary<string, object>>();
                foreach (KeyValuePair<string, Work> pair in _works)
                {
                    if (pair.Value.Data == null)
                    {
                        continue;
                    }
                    works.Add(new Dictionary<string, object>
                    {
                        { "phone", pair.Key },
                        { "data", pair.Value.Data },
                        { "score", pair.Value.Score },
                        { "likes", pair.Value.Likers.Count },
                        { "liked", phone != null && pair.Value.Likers.Contains(phone) },
                        { "mine", pair.Key == phone }
                    });
                }
                return Ok("works", works);
        }

        // The rest act for the logged-in player.
        if (phone == null)
        {
            return Fail("请先登录");
        }
        if (!_works.ContainsKey(phone))
        {
            _works[phone] = new Work();
        }
        switch (request.Url.AbsolutePath)
        {
            case "/explore/updatedata":
                _works[phone].Data = param0;
                return Ok();
            case "/explore/updatescore":
                _works[phone].Score = int.Parse(param0);
                return Ok();
            case "/explore/like":
                if (!_works.TryGetValue(param0, out Work work) || work.Data == null)
                {
                    return Fail("作品不存在");
                }
                work.Likers.Add(phone);
                return Ok("likes", work.Likers.Count);
        }
        response.StatusCode = 404;
        return Fail("not found");
    }

    private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
        foreach (string field in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] pair = field.Split('=', 2);
            form[WebUtility.UrlDecode(pair[0])] = pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : string.Empty;
        }
        return form;
    }

    private static Dictionary<string, object> Ok(string key = null, object value = null)
    {
        Dictionary<string, object> answer = new Dictionary<string, object> { { "success", true } };
        if (key != null)
        {
            answer[key] = value;
        }
        return answer;
    }

    private static Dictionary<string, object> Fail(string extra)
    {
        return new Dictionary<string, object> { { "success", false }, { "extra", extra } };
    }
}
