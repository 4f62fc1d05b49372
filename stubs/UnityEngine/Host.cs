// Stand-in for the Unity engine (UnityEngine): Host, the driver a program or test uses in place of the Unity player.
using System;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        public static bool LogEnabled;

        public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;

        // Destroys every object, kept ones too; clears input and time; keeps the scene registry.
        public static void Reset()
        {
            foreach (var g in Engine.all.ToArray()) if (!g.destroyed && g.transform.par == null) Object.Destroy(g);
            Engine.all.Clear();
            Input.down = Input.up = false;
            Input.mousePosition = default;
            Input.key = null;
            Application.HasQuit = false;
            Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
        }

        // One frame: Start of new behaviours, Update, due Invokes, coroutines, then end-of-frame coroutines.
        public static void Frame(float deltaTime = 1f / 30)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += Time.deltaTime;
            foreach (var m in Engine.Running()) if (!m.started && m.live && !m.destroyed) { m.started = true; m.Call("Start"); }
            foreach (var m in Engine.Running()) if (m.started && m.live && !m.destroyed) m.Call("Update");
            foreach (var g in Engine.all.ToArray()) foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour m && m.invokes.Count > 0) m.RunInvokes();
            foreach (var m in Engine.Running()) m.RunRoutines(false);
            Engine.EndOfFrame = true;
            try { foreach (var m in Engine.Running()) m.RunRoutines(true); }
            finally { Engine.EndOfFrame = false; }
        }

        public static void Run(float seconds, float deltaTime = 1f / 30)
        {
            for (int n = (int)Math.Ceiling(seconds / deltaTime - 1e-4); n > 0; n--) Frame(deltaTime);
        }

        // A tap: one frame with the button going down, one with it coming up, at the point.
        public static void Tap(Vector3 worldPoint)
        {
            Input.mousePosition = worldPoint;
            try
            {
                Input.down = true;
                Frame();
                Input.down = false;
                Input.up = true;
                Frame();
            }
            finally { Input.down = Input.up = false; }
        }

        // A key held down for one frame (Android's back key is KeyCode.Escape).
        public static void Press(KeyCode key)
        {
            Input.key = key;
            try { Frame(); }
            finally { Input.key = null; }
        }

        public static bool Click(Button button)
        {
            if (!button || !button.gameObject.activeInHierarchy || !button.enabled || !button.interactable) return false;
            button.onClick.Invoke();
            return true;
        }

        // A prefab: filled with the scene, never woken, copied by Instantiate.
        public static void MarkAsset(GameObject prefab) => prefab.asset = true;
    }
}
