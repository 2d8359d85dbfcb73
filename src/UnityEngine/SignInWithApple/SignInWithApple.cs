/*
 * Sign in with Apple result types: credential state, user detection status, and user info holding
 * id, email, name, token, error and that status.
 */
namespace UnityEngine.SignInWithApple
{
    public enum UserCredentialState
    {
        Revoked,
        Authorized,
        NotFound
    }

	public enum UserDetectionStatus {
		LikelyReal = 0,
		Unknown = 1,
		Unsupported = 2
	}

	public struct UserInfo {
		public string userId;
		public string email;
		public string displayName;
		public string idToken;
		public string error;
		public UserDetectionStatus userDetectionStatus;
	}
}
