/*
 * Result object passed to social network callbacks. Error and Message start empty rather than
 * null, and a subclass adds the list of invited ids.
 */
using System.Collections.Generic;

public class SocilaNetworkCallbackParams
{
    public string Error = string.Empty;
    public string Message = string.Empty;

    public SocilaNetworkCallbackParams()
    {
    }

    public void ShowDebugMessage()
    {
        UnityEngine.Debug.Log("==== Error: " + Error + " Message: " + Message + " ====");
    }
}

public class InviteFriendsCallback : SocilaNetworkCallbackParams
{
    public List<string> InvitedIds = new List<string>();
}
