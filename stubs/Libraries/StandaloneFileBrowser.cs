// Stand-in for UnityStandaloneFileBrowser (SFB): there is no file dialog here, so every panel answers with an empty selection. Not the real package.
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
        public static void OpenFilePanelAsync(string title, string directory, ExtensionFilter[] extensions, bool multiselect, Action<string[]> cb)
        {
            cb(new string[0]);
        }
    }
}
