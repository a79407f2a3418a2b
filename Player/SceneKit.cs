using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    /// <summary>Marks a static method that builds the scene of that name, as the scene file would.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class SceneBuilderAttribute : Attribute
    {
        public SceneBuilderAttribute(string scene) { Scene = scene; }
        public string Scene { get; }
    }

    /// <summary>What a scene file holds: objects, their components, filled fields and UI wiring.</summary>
    public static class SceneKit
    {
        public static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        /// <summary>A new object named <paramref name="name"/> with the component, its fields filled.</summary>
        public static T Make<T>(string name, Transform parent = null, bool active = true) where T : Component
        {
            var go = Obj(name, parent, active);
            var c = go.GetComponent<T>() ?? go.AddComponent<T>();
            Fill(c);
            return c;
        }

        public static T Add<T>(this GameObject go) where T : Component
        {
            var c = go.AddComponent<T>();
            Fill(c);
            return c;
        }

        /// <summary>Fills every empty object field of the component (public or [SerializeField]) with a
        /// child object named after the field, carrying the field's component.</summary>
        public static void Fill(Component c)
        {
            foreach (var f in Fields(c.GetType()))
            {
                if (f.GetValue(c) is Object o && o != null) continue;
                var made = Part(f.FieldType, f.Name, c.transform);
                if (made != null) f.SetValue(c, made);
            }
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && typeof(Object).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        /// <summary>A child for a field of that type: an object, or an object with that component.</summary>
        public static Object Part(Type type, string name, Transform parent)
        {
            if (type == typeof(GameObject)) return Obj(name, parent);
            if (type == typeof(RectTransform))
            {
                var rect = new GameObject(name, typeof(RectTransform)).transform;
                rect.SetParent(parent, false);
                return rect;
            }
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
            var go = Obj(name, parent);
            if (type == typeof(Transform)) return go.transform;
            var c = go.AddComponent(type);
            switch (c)
            {
                case Dropdown d: d.captionText = Make<Text>("Label", go.transform); break;
                case InputField i: i.textComponent = Make<Text>("Text", go.transform); break;
                case Button b: go.AddComponent<Image>(); break;
            }
            return c;
        }

        /// <summary>Wires a UI event to a method of a target, with fixed arguments, as a scene does.</summary>
        public static void On(UnityEngine.Events.UnityEventBase e, Object target, string method, params object[] args) => e.AddPersistentListener(target, method, args);
        public static void OnClick(this Button b, Object target, string method, params object[] args) => On(b.onClick, target, method, args);

        /// <summary>A button child named <paramref name="name"/> that calls the target's method.</summary>
        public static Button Button(string name, Transform parent, Object target, string method, params object[] args)
        {
            var b = Make<Button>(name, parent);
            b.gameObject.AddComponent<Image>();
            b.OnClick(target, method, args);
            return b;
        }

        /// <summary>A parked, inactive holder for a scene's prefab templates: Instantiate copies them live.</summary>
        public static Transform Prefabs(string scene) => Obj(scene + "Prefabs", null, false).transform;

        /// <summary>The object kept across scenes with that component, made once.</summary>
        public static T Kept<T>(string name, Action<T> setUp = null) where T : Component
        {
            var found = Object.FindObjectOfType<T>();
            if (found != null) return found;
            var go = Obj(name);
            Object.DontDestroyOnLoad(go);
            var c = go.AddComponent<T>();
            setUp?.Invoke(c);
            return c;
        }
    }
}
