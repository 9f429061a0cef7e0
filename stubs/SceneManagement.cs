// Stand-in for the Unity engine: scenes and their loading (plain; the host registers the builders).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        private string m_Name;

        internal Scene(string name)
        {
            m_Name = name;
        }

        public string name
        {
            get { return m_Name ?? ""; }
        }
    }

    public static class SceneManager
    {
        // The build settings: scene names in order with the code that builds each one.
        private static readonly List<KeyValuePair<string, Action>> s_Scenes = new List<KeyValuePair<string, Action>>();
        private static string s_Active;

        public static void Register(string name, Action build)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("A scene needs a name.", "name");
            }
            int index = IndexOf(name);
            KeyValuePair<string, Action> scene = new KeyValuePair<string, Action>(name, build);
            if (index >= 0)
            {
                s_Scenes[index] = scene;
            }
            else
            {
                s_Scenes.Add(scene);
            }
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            int index = IndexOf(sceneName);
            if (index < 0)
            {
                throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            }
            // The scene's builder runs before LoadScene returns, unlike Unity, where LoadScene
            // only starts the load and the new scene's objects exist from the next frame.
            Action build = s_Scenes[index].Value;
            if (mode == LoadSceneMode.Single)
            {
                Engine.DestroyAllObjects();
                s_Active = s_Scenes[index].Key;
            }
            if (build != null)
            {
                build();
            }
        }

        public static Scene GetActiveScene()
        {
            if (s_Active != null)
            {
                return new Scene(s_Active);
            }
            return new Scene(s_Scenes.Count > 0 ? s_Scenes[0].Key : "");
        }

        internal static void ResetState()
        {
            s_Scenes.Clear();
            s_Active = null;
        }

        private static int IndexOf(string name)
        {
            for (int i = 0; i < s_Scenes.Count; i++)
            {
                if (s_Scenes[i].Key == name)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
