using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Small helpers the scene builders share: plain objects, UI text and buttons, animation clips.
    /// </summary>
    public static class SceneKit
    {
        /// <summary>
        /// A new GameObject under parent (null: a root) at a local position; under a canvas it has
        /// a RectTransform, as every UI object in the engine.
        /// </summary>
        public static GameObject Object(string name, Transform parent = null, float x = 0f, float y = 0f)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
                if (parent.GetComponentInParent<Canvas>() != null)
                {
                    go.AddComponent<RectTransform>();
                }
            }
            go.transform.localPosition = new Vector3(x, y, 0f);
            return go;
        }

        /// <summary>A new GameObject with one component of type T.</summary>
        public static T Object<T>(string name, Transform parent = null, float x = 0f, float y = 0f) where T : Component
        {
            return Object(name, parent, x, y).AddComponent<T>();
        }

        /// <summary>A UI Text on its own object.</summary>
        public static Text Label(string name, Transform parent, string text, float x = 0f, float y = 0f)
        {
            Text label = Object<Text>(name, parent, x, y);
            label.text = text;
            return label;
        }

        /// <summary>A Button with an Image and a "Text" child that shows the label.</summary>
        public static Button Button(string name, Transform parent, string label, float x = 0f, float y = 0f)
        {
            GameObject go = Object(name, parent, x, y);
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            Label("Text", go.transform, label);
            return button;
        }

        /// <summary>A TextMesh on its own object.</summary>
        public static TextMesh TextMesh(string name, Transform parent, string text, float x = 0f, float y = 0f)
        {
            TextMesh mesh = Object<TextMesh>(name, parent, x, y);
            mesh.text = text;
            return mesh;
        }

        /// <summary>A clip of the given length with events, as an animation asset holds them.</summary>
        public static AnimationClip Clip(string name, float length, params AnimationEvent[] events)
        {
            AnimationClip clip = new AnimationClip();
            clip.name = name;
            clip.length = length;
            clip.events = events;
            return clip;
        }

        /// <summary>An animation event calling function at time, with an optional string argument.</summary>
        public static AnimationEvent Event(float time, string function, string stringParameter = null)
        {
            AnimationEvent animationEvent = new AnimationEvent();
            animationEvent.time = time;
            animationEvent.functionName = function;
            if (stringParameter != null)
            {
                animationEvent.stringParameter = stringParameter;
            }
            return animationEvent;
        }

        /// <summary>The main camera: an orthographic Camera tagged MainCamera.</summary>
        public static Camera MainCamera(float x = 0f, float y = 0f, float size = 5f)
        {
            GameObject go = Object("Main Camera", null, x, y);
            go.transform.position = new Vector3(x, y, -10f);
            go.tag = "MainCamera";
            Camera camera = go.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = size;
            return camera;
        }
    }
}
