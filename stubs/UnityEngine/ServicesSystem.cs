// Stand-in for Unity's Screen, Cursor, GUIUtility (clipboard), QualitySettings, SystemInfo and Gizmos: state only,
// nothing is shown; Gizmos draws nothing.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Screen
    {
        private static int s_width = 1280;
        private static int s_height = 720;
        private static bool s_fullScreen;

        public static int width { get { return s_width; } }
        public static int height { get { return s_height; } }
        public static bool fullScreen { get { return s_fullScreen; } set { s_fullScreen = value; } }

        public static Resolution currentResolution
        {
            // Always reports a fixed 1920x1080 mode at 60 Hz, whatever the display is. Unity
            // reports the display's actual current mode.
            get { Resolution r = new Resolution(); r.width = 1920; r.height = 1080; r.refreshRate = 60; return r; }
        }

        public static Resolution[] resolutions
        {
            get
            {
                // Returns a fixed list of four 16:9 modes at 60 Hz. Unity returns the modes the
                // monitor supports.
                int[,] sizes = { { 1280, 720 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };
                Resolution[] list = new Resolution[sizes.GetLength(0)];
                for (int i = 0; i < list.Length; i++)
                {
                    list[i].width = sizes[i, 0];
                    list[i].height = sizes[i, 1];
                    list[i].refreshRate = 60;
                }
                return list;
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_width = width;
            s_height = height;
            s_fullScreen = fullscreen;
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            // The preferred refresh rate is dropped here. Unity asks the display for that rate
            // when it can use it.
            SetResolution(width, height, fullscreen);
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public class GUIUtility
    {
        private static string s_copyBuffer = string.Empty;

        public static string systemCopyBuffer
        {
            get { return s_copyBuffer; }
            set { s_copyBuffer = value ?? string.Empty; }
        }
    }

    public static class QualitySettings
    {
        private static int s_level = 0;

        public static int vSyncCount { get; set; } = 1;
        /// <summary>
        /// Returns one fixed name. Unity returns the names of the quality levels set up in the
        /// project.
        /// </summary>
        public static string[] names { get { return new string[] { "Default" }; } }
    }

    public static class SystemInfo
    {
        private static string s_id;

        /// <summary>A stable 40-digit hex id derived from this machine and user, as Unity's is from the hardware.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_id == null)
                {
                    using (SHA1 sha = SHA1.Create())
                    {
                        byte[] h = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                        StringBuilder sb = new StringBuilder();
                        foreach (byte b in h) sb.Append(b.ToString("x2"));
                        s_id = sb.ToString();
                    }
                }
                return s_id;
            }
        }

        public static string deviceName { get { return Environment.MachineName; } }
    }

    public class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
