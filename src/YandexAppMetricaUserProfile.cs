/*
 * Collects profile updates in the order they are applied; Apply and ApplyFromArray append and
 * return the same profile so calls can be chained, and GetUserProfileUpdates returns a new list
 * with the same entries.
 */
using System.Collections.Generic;

public class YandexAppMetricaUserProfile
{
    private readonly List<YandexAppMetricaUserProfileUpdate> Updates = new List<YandexAppMetricaUserProfileUpdate>();

    public List<YandexAppMetricaUserProfileUpdate> GetUserProfileUpdates()
    {
        return new List<YandexAppMetricaUserProfileUpdate>(Updates);
    }

    public YandexAppMetricaUserProfile Apply(YandexAppMetricaUserProfileUpdate update)
    {
        Updates.Add(update);
        return this;
    }

    public YandexAppMetricaUserProfile ApplyFromArray(List<YandexAppMetricaUserProfileUpdate> updates)
    {
        Updates.AddRange(updates);
        return this;
    }
}
