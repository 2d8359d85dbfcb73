/*
 * Declares the contract for an AppMetrica analytics wrapper. It covers an activation config with a
 * change event, session pause and resume, and event, error, revenue and profile reporting. Two
 * requests, for the device ID and for iOS tracking authorization, return their results through
 * callbacks typed by the two enums declared before the interface.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Passed as the nullable second argument of the RequestAppMetricaDeviceID callback, next to the
/// device ID string.
/// </summary>
public enum YandexAppMetricaRequestDeviceIDError
{
	UNKNOWN = 0,
	NETWORK = 1,
	INVALID_RESPONSE = 2
};

/// <summary>
/// Delivered to the RequestTrackingAuthorization callback; Unavailable is -1, which keeps it
/// distinct from NotDetermined at 0.
/// </summary>
public enum YandexAppMetricaRequestTrackingStatus
{
	Unavailable = -1,
	NotDetermined = 0,
	Restricted = 1,
	Denied = 2,
	Authorized = 3
};

public interface IYandexAppMetrica
{
	// GetActivationConfig

	event ConfigUpdateHandler OnActivation;

	/// <summary>
	/// Nullable, so callers must check HasValue before reading Value, which throws
	/// InvalidOperationException when there is no config.
	/// </summary>
	Nullable<YandexAppMetricaConfig> ActivationConfig { get; }

	// Activate

	void ActivateWithConfiguration(YandexAppMetricaConfig config);

	// Sessions

	void ResumeSession();

	void PauseSession();

	// Events

	void ReportEvent(string message);

	void ReportEvent(string message, IDictionary<string, object> parameters);

	void ReportEvent(string message, string json);

	void ReportError(string condition, string stackTrace);

	void ReportError(string groupIdentifier, string condition, string stackTrace);

	void ReportError(string groupIdentifier, string condition, Exception exception);

	void SetLocationTracking(bool enabled);

	void SetLocation(Nullable<YandexAppMetricaConfig.Coordinates> coordinates);

	string LibraryVersion { get; }

	int LibraryApiLevel { get; }


	void SetUserProfileID(string userProfileID);

	void ReportUserProfile(YandexAppMetricaUserProfile userProfile);

	void ReportRevenue(YandexAppMetricaRevenue revenue);

	void SetStatisticsSending(bool enabled);

	void SendEventsBuffer();

	// Device

	void RequestAppMetricaDeviceID(Action<string, YandexAppMetricaRequestDeviceIDError?> action);

	// Referral

	void ReportReferralUrl(string referralUrl);

	// Deeplink

	void ReportAppOpen(string deeplink);

	// Crash Reports

	void PutErrorEnvironmentValue(string key, string value);

	// App tracking transparency for iOS
	void RequestTrackingAuthorization(Action<YandexAppMetricaRequestTrackingStatus> action);
}
