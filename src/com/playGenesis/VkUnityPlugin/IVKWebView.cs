/*
 * Web view contract that is opened with one url to open and another url that closes it.
 */
namespace com.playGenesis.VkUnityPlugin
{
    public interface IVKWebView
    {
        void OpenWebView(string openurl, string closeurl);
    }
}
