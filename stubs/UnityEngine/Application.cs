// Stand-in for UnityEngine's Application (the engine is not available here): level loading through Engine's scenes, quit, URLs.
namespace UnityEngine
{
    public static class Application
    {
        internal static string s_loadedLevelName = "";

        public static string loadedLevelName { get { return s_loadedLevelName; } }

        public static void LoadLevel(string name) { Engine.RequestLevel(name); }

        public static void OpenURL(string url) { System.Console.WriteLine("OpenURL " + url); }

        public static void Quit()
        {
            foreach (Component c in Engine.s_components.ToArray())
                if (c.m_live && !c.m_destroyed) Engine.Send(c, "OnApplicationQuit");
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
        }
    }
}
