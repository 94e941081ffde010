// Stand-in for Unity's UnityEngine.SceneManagement: not Unity. No scene files exist; a load asked
// for here happens at the end of the frame, through the builder that the host hands in.
using System;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Set by the host: makes the objects of the scene with that name.
        public static Action<string> builder;
        internal static string pending;

        public static void LoadScene(string sceneName)
        {
            pending = sceneName;
        }
    }
}
