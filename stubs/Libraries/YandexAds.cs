// Stand-in for the Yandex Mobile Ads and AppMetrica Unity plugins: only the data types the project names but does not declare; no ads are shown and nothing is reported. Not the real packages.
using System;

namespace YandexMobileAds.Base
{
    public class AdFailureEventArgs : EventArgs { }
    public class AdRequest { }
    public class ImpressionData { }
    public class Reward { }
}

public struct YandexAppMetricaConfig
{
    public struct Coordinates { }
}

public struct YandexAppMetricaReceipt { }

// One profile change, kept as given.
public class YandexAppMetricaUserProfileUpdate
{
    public YandexAppMetricaUserProfileUpdate(string attributeName, string methodName, string key, params object[] args)
    {
        AttributeName = attributeName;
        MethodName = methodName;
        Key = key;
        Args = args;
    }

    public string AttributeName { get; }
    public string MethodName { get; }
    public string Key { get; }
    public object[] Args { get; }
}
