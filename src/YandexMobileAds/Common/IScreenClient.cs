/*
 * Screen client contract with a single call that returns the screen scale as a float.
 */
namespace YandexMobileAds.Common
{
    public interface IScreenClient
    {
        float GetScreenScale();
    }

}
