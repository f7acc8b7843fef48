/*
 * Example menu GUI that requests the app link on any platform and, on mobile only, fetches
 * deferred app link data; both report through the inherited HandleResult.
 */
namespace Facebook.Unity.Example
{
    internal class AppLinks : MenuBase 
    {
        protected override void GetGui() 
        {
            if (this.Button("Get App Link"))
            {
                FB.GetAppLink(this.HandleResult);
            }
            if (Constants.IsMobile && this.Button("Fetch Deferred App Link"))
            {
                FB.Mobile.FetchDeferredAppLinkData(this.HandleResult);
            }
        }
    }
}
