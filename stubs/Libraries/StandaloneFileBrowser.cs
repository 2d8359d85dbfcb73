// Stand-in for UnityStandaloneFileBrowser (SFB): there is no file dialog here, so a panel answers with the paths set in
// StandaloneFileBrowser.Picked (what a user would choose; setting: the environment variable UNITY_STANDIN_PICK, paths
// separated by ';'), else with an empty selection, as a cancelled dialog does. Not the real package.
using System;

namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;
        public ExtensionFilter(string filterName, params string[] filterExtensions) { Name = filterName; Extensions = filterExtensions; }
    }

    public static class StandaloneFileBrowser
    {
        public static string[] Picked = (Environment.GetEnvironmentVariable("UNITY_STANDIN_PICK") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries);

        public static void OpenFilePanelAsync(string title, string directory, ExtensionFilter[] extensions, bool multiselect, Action<string[]> cb)
        {
            cb(multiselect || Picked.Length < 2 ? Picked : new[] { Picked[0] });
        }
    }
}
