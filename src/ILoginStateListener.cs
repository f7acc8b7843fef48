/// <summary>
/// Notified when a social network changes state, with the network type and its new state.
/// </summary>
public interface ILoginStateListener {
    void OnNetworkStateChanged(SocialNetworkManager.NetworkType networkType, SocialNetworkManager.NetworkState networkState);
}
