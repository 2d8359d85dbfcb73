// Stand-in for Unity Gaming Services core (Unity.Services.Core): there are no such services here, so initialization completes at once. Not the real package.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public class InitializationOptions
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public InitializationOptions SetOption(string key, string value)
        {
            Values[key] = value;
            return this;
        }
    }

    public static class UnityServices
    {
        public static Task InitializeAsync(InitializationOptions options) { return Task.CompletedTask; }
    }
}

namespace Unity.Services.Core.Environments
{
    public static class EnvironmentsOptionsExtensions
    {
        public static InitializationOptions SetEnvironmentName(this InitializationOptions self, string environmentName)
        {
            return self.SetOption("com.unity.services.core.environment-name", environmentName);
        }
    }
}
