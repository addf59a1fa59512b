// Stands in for the game's daily-event web server (the URL DailyEvent posts its password form to),
// which is not in the repository. It runs in-process on the loopback address and works out the
// event slot from the clock, as the real server did for all players.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

/// <summary>
/// Answers each request with {"event": [seq, current, next, secondsUntilRollover, interval,
/// protocolVersion], "news": [seq, text, url, url2]}, where seq = now / interval and the event
/// names rotate through Events. Settings may be changed while it runs; each request reads them anew.
/// </summary>
public class EventServer : IDisposable
{
    public class NewsItem
    {
        public NewsItem(int seq, string text, string url, string url2)
        {
            Seq = seq;
            Text = text;
            Url = url;
            Url2 = url2;
        }

        public int Seq { get; private set; }

        public string Text { get; private set; }

        public string Url { get; private set; }

        public string Url2 { get; private set; }
    }

    private const string FIELD_PASSWORD = "password";

    private readonly int m_port;
    private readonly HttpListener m_listener = new HttpListener();
    private Thread m_thread;
    private bool m_disposed;

    public EventServer(int port)
    {
        m_port = port;
        m_listener.Prefixes.Add(Url);
        Events = new string[0];
        IntervalSeconds = 86400;
    }

    /// <summary>
    /// The address to configure as the game's event server URL.
    /// </summary>
    public string Url
    {
        get { return "http://127.0.0.1:" + m_port + "/"; }
    }

    /// <summary>
    /// The form password a request must carry; null is the same as empty. Others get 403.
    /// </summary>
    public string Password { get; set; }

    /// <summary>
    /// The rotation of event names. When empty, requests get an empty body.
    /// </summary>
    public string[] Events { get; set; }

    /// <summary>
    /// Length of one event slot in seconds; must be above 0 (otherwise requests get 500).
    /// </summary>
    public int IntervalSeconds { get; set; }

    public int ProtocolVersion { get; set; }

    /// <summary>
    /// The news sent with each event; null leaves "news" out.
    /// </summary>
    public NewsItem News { get; set; }

    /// <summary>
    /// Current Unix time in seconds; null uses the real clock.
    /// </summary>
    public Func<long> Clock { get; set; }

    /// <summary>
    /// A port on the loopback address that is free at the time of the call.
    /// </summary>
    public static int FindFreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        try
        {
            return ((IPEndPoint)probe.LocalEndpoint).Port;
        }
        finally
        {
            probe.Stop();
        }
    }

    /// <summary>
    /// Starts listening and serves requests on a background thread.
    /// </summary>
    public void Start()
    {
        if (m_disposed)
        {
            throw new ObjectDisposedException("EventServer");
        }
        if (m_thread != null)
        {
            return;
        }
        m_listener.Start();
        m_thread = new Thread(Serve);
        m_thread.IsBackground = true;
        m_thread.Name = "EventServer";
        m_thread.Start();
    }

    public void Dispose()
    {
        if (m_disposed)
        {
            return;
        }
        m_disposed = true;
        m_listener.Close();
        if (m_thread != null)
        {
            m_thread.Join();
        }
    }

    private void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = m_listener.GetContext();
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                // The listener was closed.
                return;
            }

            try
            {
                Answer(context);
            }
            catch (Exception e) when (e is HttpListenerException || e is IOException)
            {
                // The client went away; keep serving others.
            }
            finally
            {
                context.Response.Close();
            }
        }
    }

    private void Answer(HttpListenerContext context)
    {
        HttpListenerResponse response = context.Response;
        string password = ReadFormField(context.Request, FIELD_PASSWORD);
        if ((password ?? string.Empty) != (Password ?? string.Empty))
        {
            response.StatusCode = 403;
            return;
        }

        int interval = IntervalSeconds;
        if (interval <= 0)
        {
            response.StatusCode = 500;
            return;
        }

        byte[] body = Encoding.UTF8.GetBytes(BuildJson(interval));
        response.StatusCode = 200;
        response.ContentType = "application/json";
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
    }

    private string BuildJson(int interval)
    {
        string[] events = Events;
        if (events == null || events.Length == 0)
        {
            return string.Empty;
        }

        Func<long> clock = Clock;
        long now = clock != null ? clock() : DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // Floor division, so a clock before 1970 still gives a rollover within one interval.
        long intoSlot = ((now % interval) + interval) % interval;
        long seq = (now - intoSlot) / interval;
        int current = (int)(((seq % events.Length) + events.Length) % events.Length);
        int next = (current + 1) % events.Length;

        StringBuilder json = new StringBuilder();
        json.Append("{\"event\":[").Append(seq)
            .Append(',').Append(Quote(events[current]))
            .Append(',').Append(Quote(events[next]))
            .Append(',').Append(interval - intoSlot)
            .Append(',').Append(interval)
            .Append(',').Append(ProtocolVersion)
            .Append(']');

        NewsItem news = News;
        if (news != null)
        {
            json.Append(",\"news\":[").Append(news.Seq)
                .Append(',').Append(Quote(news.Text))
                .Append(',').Append(Quote(news.Url))
                .Append(',').Append(Quote(news.Url2))
                .Append(']');
        }
        json.Append('}');
        return json.ToString();
    }

    private static string Quote(string text)
    {
        if (text == null)
        {
            return "null";
        }

        StringBuilder quoted = new StringBuilder("\"");
        foreach (char c in text)
        {
            if (c == '"' || c == '\\')
            {
                quoted.Append('\\').Append(c);
            }
            else if (c < ' ')
            {
                quoted.Append("\\u").Append(((int)c).ToString("x4"));
            }
            else
            {
                quoted.Append(c);
            }
        }
        return quoted.Append('"').ToString();
    }

    /// <summary>
    /// One field of a url-encoded or multipart form body, or null when absent.
    /// </summary>
    private static string ReadFormField(HttpListenerRequest request, string field)
    {
        if (!request.HasEntityBody)
        {
            return null;
        }

        string body;
        using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
        {
            body = reader.ReadToEnd();
        }

        string contentType = request.ContentType ?? string.Empty;
        if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
        {
            return ReadMultipartField(body, contentType, field);
        }

        foreach (string pair in body.Split('&'))
        {
            int equals = pair.IndexOf('=');
            string name = WebUtility.UrlDecode(equals >= 0 ? pair.Substring(0, equals) : pair);
            if (name == field)
            {
                return equals >= 0 ? WebUtility.UrlDecode(pair.Substring(equals + 1)) : string.Empty;
            }
        }
        return null;
    }

    private static string ReadMultipartField(string body, string contentType, string field)
    {
        int at = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
        if (at < 0)
        {
            return null;
        }
        string boundary = contentType.Substring(at + "boundary=".Length).Split(';')[0].Trim().Trim('"');

        foreach (string part in body.Split(new string[] { "--" + boundary }, StringSplitOptions.None))
        {
            int headersEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            if (headersEnd < 0)
            {
                continue;
            }
            // name="password" or name=password, but not filename=.
            Match name = Regex.Match(part.Substring(0, headersEnd), "(?<![a-z])name\\s*=\\s*\"?([^\";\\r\\n]*)", RegexOptions.IgnoreCase);
            if (name.Success && name.Groups[1].Value == field)
            {
                string value = part.Substring(headersEnd + 4);
                return value.EndsWith("\r\n", StringComparison.Ordinal) ? value.Substring(0, value.Length - 2) : value;
            }
        }
        return null;
    }
}
