// Stand-in for UnityEngine.SceneManagement: scenes are built by the builders the console player registers
// with Engine.RegisterScene; a load happens at the end of the frame, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public class Scene
    {
        internal int handle;
        internal Scene(string name) { this.name = name; }
        public string name { get; }
        public override string ToString() => name;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.QueueLoad(sceneName, mode);
        public static int sceneCount => Engine.Scenes.Count;
        public static Scene GetSceneAt(int index) => Engine.Scenes[index];
    }
}
