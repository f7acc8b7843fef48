using UnityEngine;

/// <summary>
/// Background of a social network's login button: its sprite tells whether the player is logged
/// out, logging in or logged in, and an indicator spins while logging in.
/// </summary>
public class SocialNetworkBackground : MonoBehaviour
{
    public string LoggedOutSprite;
    public string LoggingInSprite;
    public string LoggedInSprite;
    public GameObject LoggingInIndicator;

    private SocialNetworkManager.NetworkState _state;

    public SocialNetworkManager.NetworkState State
    {
        set
        {
            _state = value;
            var background = GetComponent<UISprite>();
            if (background != null)
            {
                background.spriteName = SpriteName;
            }
            NGUITools.SetActive(LoggingInIndicator, value == SocialNetworkManager.NetworkState.LoggingIn);
        }
    }

    private string SpriteName
    {
        get
        {
            switch (_state)
            {
                case SocialNetworkManager.NetworkState.LoggingIn:
                    return LoggingInSprite;
                case SocialNetworkManager.NetworkState.LoggedIn:
                    return LoggedInSprite;
                default:
                    return LoggedOutSprite;
            }
        }
    }
}
