/*
 * Connects to Google Play Games sign-in and exposes what it gets through public fields. Start
 * begins authentication. Other code sets the TryAuth, GetName or GetAvatar flag, and Update acts
 * on each flag once and clears it. Those actions retry sign-in, copy the display name into Name,
 * or start downloading the avatar into Ava.
 */
using System.Collections;

using GooglePlayGames;

using UnityEngine;

using UnityEngine.SocialPlatforms;



public class LeaderBoard : MonoBehaviour
{
    public bool AuthResult = false;

    public string Name;

    public Texture Ava;

    public Texture2D Ava2;
    public bool TryAuth = false;

    public bool GetName = false;

    public bool GetAvatar = false;

    GooglePlayGames.PlayGamesPlatform platform;

    void Start()
    {
        
        platform = PlayGamesPlatform.Instance;
        // AuthEnd only stores the outcome in AuthResult, and nothing in Start waits for it.
        platform.localUser.Authenticate(AuthEnd);
        Ava2 = platform.localUser.image;

    }

    void Update()
    {
        if (TryAuth)
        {
            // A retry calls the platform's own Authenticate but reports through the same AuthEnd
            // callback as Start.
            platform.Authenticate(AuthEnd);
            TryAuth = false;
        }

        if(GetName)
        {
            GetName = false;
            Name = platform.GetUserDisplayName();
        }
        if(GetAvatar)
        {
            // The avatar texture is read once the download has finished.
            StartCoroutine(LoadAvatar(platform.GetUserImageUrl()));

            GetAvatar = false;
            
        }

    }

    void AuthEnd(bool result)
    {
        AuthResult = result;
    }

    private IEnumerator LoadAvatar(string url)
    {
        WWW req = new WWW(url);
        yield return req;
        Ava = req.texture;
    }
}
