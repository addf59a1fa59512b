// Stand-in for the game's native device bridge (NativeUtils plugin). There is no device here:
// URLs are recorded in OpenedUrls and logged instead of being opened.
using System.Collections.Generic;
using UnityEngine;

public static class NativeUtils
{
    // Host-facing: every URL asked to open, in order.
    public static List<string> OpenedUrls = new List<string>();

    // Opens url; fallbackUrl is what a device would open if it had no handler for url, so it is
    // used here only when url is missing.
    public static void OpenUrl(string url, string fallbackUrl)
    {
        string target = string.IsNullOrEmpty(url) ? fallbackUrl : url;
        if (string.IsNullOrEmpty(target))
        {
            return;
        }
        OpenedUrls.Add(target);
        Debug.Log("NativeUtils.OpenUrl: " + target);
    }
}
