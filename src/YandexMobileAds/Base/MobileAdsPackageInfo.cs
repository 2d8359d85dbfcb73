/*
 * Holds the package version as a compile-time string constant.
 */
namespace YandexMobileAds.Base
{
    public static class MobileAdsPackageInfo
    {
        public const string PackageVersion = "2.2.1";
    }
}
