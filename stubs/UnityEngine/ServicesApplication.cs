// Stand-in for Unity's Application (the player-facing part: platform, paths, frame rate, language, network
// reachability, quitting control). The scene-loading part (LoadLevel, loadedLevel, Quit) is in the core's file.
// Paths: the folder of the run is ./run under the current directory (or the folder named by the environment
// variable UNITY_STANDIN_RUN_DIR); dataPath is <run>/Data and persistentDataPath is <run>/persistent, both created
// on first use, so a save at dataPath + "/../SaveGame.dat" lands in <run>/SaveGame.dat.
using System;
using System.IO;

namespace UnityEngine
{
    public static partial class Application
    {
        private static string s_runFolder;
        private static int s_targetFrameRate = -1;
        private static bool s_quitCancelled;

        /// <summary>The folder of the run; setting it (tests, the host) moves dataPath and persistentDataPath.</summary>
        internal static string RunFolder
        {
            get
            {
                if (s_runFolder == null)
                {
                    string env = Environment.GetEnvironmentVariable("UNITY_STANDIN_RUN_DIR");
                    s_runFolder = Path.GetFullPath(string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "run") : env);
                }
                return s_runFolder;
            }
            set { s_runFolder = value == null ? null : Path.GetFullPath(value); }
        }

        private static string EnsureFolder(string path)
        {
            Directory.CreateDirectory(path);
            return path.Replace('\\', '/');
        }

        public static string dataPath { get { return EnsureFolder(Path.Combine(RunFolder, "Data")); } }
        public static string persistentDataPath { get { return EnsureFolder(Path.Combine(RunFolder, "persistent")); } }

        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get { return s_targetFrameRate; } set { s_targetFrameRate = value; } }

        /// <summary>Set by CancelQuit (Unity ignores it in the player; the host may look at it).</summary>
        internal static bool QuitCancelled { get { return s_quitCancelled; } set { s_quitCancelled = value; } }

        public static void CancelQuit() { s_quitCancelled = true; }
    }
}
