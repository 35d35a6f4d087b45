// Small helpers the scene and prefab builders use to lay out objects as a scene file would.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Build
    {
        // A plain object under parent (null: a scene root), with the given components added.
        public static GameObject Go(string name, Transform parent = null, params Type[] components)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        // A UI object: it carries a RectTransform, as Unity's UI objects do.
        public static GameObject Ui(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        public static Text Label(string name, Transform parent, string text, string tag = null)
        {
            Text t = Ui(name, parent).AddComponent<Text>();
            t.text = text;
            if (tag != null) t.gameObject.tag = tag;
            return t;
        }

        // The game's StartGame, which hosts and joins matches, on the host's port when it has one.
        public static BeardedManStudios.Forge.Examples.StartGame StartGame()
        {
            var s = Go("StartGame").AddComponent<BeardedManStudios.Forge.Examples.StartGame>();
            if (Game.Port != 0) s.port = Game.Port;
            return s;
        }

        // A text tagged TranslatableText: its name is its localisation key (shown until translated).
        public static Text Key(string key, Transform parent) => Label(key, parent, key, "TranslatableText");

        // A screen: Canvas + CanvasGroup as UIScreen requires, saved active (it hides itself a frame later).
        public static T Screen<T>(string name, Transform parent, UIScreen.UIScreenType type) where T : UIScreen
        {
            T s = Ui(name, parent, typeof(Canvas), typeof(CanvasGroup)).AddComponent<T>();
            s.screenType = type;
            return s;
        }

        // A button whose click calls target.method(argument), wired as the inspector does.
        public static Button Button(string name, Transform parent, UnityEngine.Object target = null, string method = null, object argument = null)
        {
            GameObject go = Ui(name, parent, typeof(Image));
            Button b = go.AddComponent<UnityEngine.UI.Button>();
            if (target != null && argument == null) b.onClick.AddPersistentListener(target, method);
            else if (target != null) b.onClick.AddPersistentListener(target, method, argument);
            return b;
        }

        // A button labelled by the text of its key, whose click calls target.method(argument).
        public static Button Labelled(string name, Transform parent, string key, UnityEngine.Object target, string method, object argument = null)
        {
            Button b = Button(name, parent, target, method, argument);
            Key(key, b.transform);
            return b;
        }
    }
}
