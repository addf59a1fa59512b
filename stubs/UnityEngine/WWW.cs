// Stand-in for Unity's WWW and WWWForm: a background fetch of file:// (read from disk) or
// http(s):// addresses (HttpClient; POST form-urlencoded when a form is given, else GET).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine;

public sealed class WWWForm
{
    internal readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

    public void AddField(string fieldName, string value)
    {
        m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
    }

    public void AddField(string fieldName, int i)
    {
        AddField(fieldName, i.ToString());
    }
}

public sealed class WWW
{
    private static readonly HttpClient s_http = new HttpClient();

    private readonly string m_url;
    private byte[] m_bytes = new byte[0];
    private string m_error;
    private volatile bool m_isDone;

    public WWW(string url) : this(url, (WWWForm)null)
    {
    }

    public WWW(string url, WWWForm form)
    {
        m_url = url;
        List<KeyValuePair<string, string>> fields = form == null ? null : new List<KeyValuePair<string, string>>(form.m_fields);
        Task.Run(() => Fetch(fields));
    }

    public string url => m_url;
    public bool isDone => m_isDone;
    public byte[] bytes => m_isDone ? m_bytes : new byte[0];

    // Null on success; the exception or HTTP status message on failure.
    public string error => m_isDone ? m_error : null;

    public string text
    {
        get
        {
            if (!m_isDone)
            {
                return "";
            }
            string s = Encoding.UTF8.GetString(m_bytes);
            return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
        }
    }

    private async Task Fetch(List<KeyValuePair<string, string>> fields)
    {
        try
        {
            Uri uri = new Uri(m_url);
            if (uri.IsFile)
            {
                m_bytes = File.ReadAllBytes(uri.LocalPath);
            }
            else if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            {
                using (HttpResponseMessage response = fields == null
                    ? await s_http.GetAsync(uri)
                    : await s_http.PostAsync(uri, new FormUrlEncodedContent(fields)))
                {
                    m_bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            else
            {
                m_error = "Unsupported URL: " + m_url;
            }
        }
        catch (Exception e)
        {
            m_error = e.Message;
        }
        finally
        {
            m_isDone = true;
        }
    }
}
