/*
 * Downloads an image from a URL and hands the resulting texture to a callback, using one
 * short-lived GameObject per request. Download creates the object; its Start then runs a coroutine
 * that waits for room in a shared static list, fetches with WWW, reports the texture and destroys
 * the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AvatarDownloader : MonoBehaviour
{
    private Action<Texture2D> _callback;
    private string _url;

    private static readonly LinkedList<AvatarDownloader> AvatarDownloaders = new LinkedList<AvatarDownloader>();

    public static readonly int MaxAvatarDownloaderCount = 5;

    public static void Download(string url, Action<Texture2D> callback)
    {
        if(callback == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(url))
        {
            callback(null);
            return;
        }
        GameObject go = new GameObject("AvatarDownloader");
        AvatarDownloader downloader = go.AddComponent<AvatarDownloader>();
        // The fields are set after AddComponent, but Start, which reads them, runs later, so they
        // are in place before the fetch begins.
        downloader._url = url;
        downloader._callback = callback;
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        StartCoroutine(DownloadAvatar());
    }

    private IEnumerator DownloadAvatar()
    {
        // Polls once per second while the shared list holds more than MaxAvatarDownloaderCount
        // entries.
        while(AvatarDownloaders.Count > MaxAvatarDownloaderCount)
        {
            yield return new WaitForSeconds(1f);
        }
        AvatarDownloaders.AddLast(this);
        WWW www = new WWW(_url);
        yield return www;
        AvatarDownloaders.Remove(this);
        _callback(www.texture);
        Destroy(gameObject);
    }
}
