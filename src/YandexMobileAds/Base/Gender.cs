/*
 * Lowercase string constants "male" and "female" for gender values.
 */
namespace YandexMobileAds.Base
{
    public static class Gender
    {
        public const string MALE = "male";
        public const string FEMALE = "female";
    }
}
