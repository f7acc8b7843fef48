using System;

namespace UniversalLib
{
    /// <summary>
    /// Gold the server granted for invited friends who joined, with those friends' pictures.
    /// </summary>
    [Serializable]
    public class FriendAwards
    {
        public int GoldReceived;
        public string[] LastFriendIconsUrls = new string[0];
    }
}
