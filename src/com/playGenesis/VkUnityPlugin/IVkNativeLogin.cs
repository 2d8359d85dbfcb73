/*
 * Native login contract with parameterless Login and Logout calls.
 */
namespace com.playGenesis.VkUnityPlugin
{	
	public interface IVkNativeLogin
    {
		void Login ();
		void Logout ();
	}
}
