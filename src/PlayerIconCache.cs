/*
 * Downloads textures by URL on a coroutine hosted by InGameData.Instance. It caches them through
 * weak references, so a texture still alive elsewhere is handed back without a new download.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class PlayerIconCache
{
	private static Dictionary<string, System.WeakReference> _avatarCache = new Dictionary<string, System.WeakReference>();
    public static void Get(string url, System.Action<Texture> callback)
    {
        // A null url returns without calling the callback; a failed download also skips the
        // callback and only writes a log line.
        if (url == null) return;

		InGameData.Instance.StartCoroutine(LoadImage(url, callback));
    }

	private static IEnumerator LoadImage (string url, System.Action<Texture> callback) {
		System.WeakReference textureRef;
		Texture texture;
		if (_avatarCache.TryGetValue(url, out textureRef)) {
			texture = textureRef.Target as Texture;
			if (texture != null) {
				callback.Invoke(texture);
				yield break;
			}
		}

		var www = new WWW(url);
		yield return www;
		if (www.error != null) {
			Debug.Log("error downloading player icon " + www.error + "; url = " + url);
		} else {
			texture = www.texture;
			// The weak reference lets the entry lapse once the texture is collected, after which
			// the next request downloads it again.
			_avatarCache[url] = new System.WeakReference(texture);
			callback.Invoke(texture);
		}
	}
}
