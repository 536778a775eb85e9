// Helpers for building scenes and prefabs in code, as the scene files would hold them.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    public static class Builder
    {
        public static GameObject Go(string name, Transform parent = null, int layer = 0)
        {
            GameObject g = new GameObject(name);
            if (parent != null) g.transform.SetParent(parent, false);
            g.layer = layer;
            return g;
        }
        public static GameObject Go(string name, Transform parent, Vector3 localPosition)
        {
            GameObject g = Go(name, parent);
            g.transform.localPosition = localPosition;
            return g;
        }
        public static T Add<T>(string name, Transform parent) where T : Component { return Go(name, parent, parent == null ? 0 : parent.gameObject.layer).AddComponent<T>(); }
        public static GameObject Off(GameObject g) { g.SetActive(false); return g; }

        public static SpriteRenderer Sprite(string name, Transform parent, float width = 1, float height = 1, int order = 0)
        {
            SpriteRenderer r = Add<SpriteRenderer>(name, parent);
            r.sprite = UnityEngine.Sprite.Blank(name, width, height);
            r.sortingOrder = order;
            return r;
        }

        // ---- UI ----
        public static RectTransform Ui(string name, Transform parent)
        {
            GameObject g = new GameObject(name);
            RectTransform r = g.AddComponent<RectTransform>();
            g.layer = parent == null ? 5 : parent.gameObject.layer;
            if (parent != null) r.SetParent(parent, false);
            return r;
        }
        public static Canvas Canvas(string name)
        {
            RectTransform r = Ui(name, null);
            return r.gameObject.AddComponent<Canvas>();
        }
        public static Text Text(string name, Transform parent, string text = "")
        {
            Text t = Ui(name, parent).gameObject.AddComponent<Text>();
            t.text = text;
            return t;
        }
        public static Image Image(string name, Transform parent, Sprite sprite = null)
        {
            Image i = Ui(name, parent).gameObject.AddComponent<Image>();
            i.sprite = sprite;
            return i;
        }
        /// <summary>A button with an image and, when given, a label child.</summary>
        public static Button Button(string name, Transform parent, string label = null)
        {
            Image img = Image(name, parent);
            Button b = img.gameObject.AddComponent<Button>();
            b.targetGraphic = img;
            if (label != null) Text("Label", b.transform, label);
            return b;
        }
        /// <summary>Wires a button as a scene does: a persistent call by method name.</summary>
        public static Button OnClick(this Button b, Object target, string method, object argument = null)
        {
            b.onClick.AddPersistentListener(target, method, argument);
            return b;
        }

        /// <summary>A text that UILangText fills from the language table, as the scene sets its key.</summary>
        public static Text Localized(Text t, string key)
        {
            GameCore.Localization.UILangText lang = t.gameObject.AddComponent<GameCore.Localization.UILangText>();
            typeof(GameCore.Localization.UILangText).GetField("key", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(lang, key);
            return t;
        }

        // ---- animation ----
        public static AnimationCurve Curve(params float[] timeValue)
        {
            List<Keyframe> keys = new List<Keyframe>();
            for (int i = 0; i + 1 < timeValue.Length; i += 2) keys.Add(new Keyframe(timeValue[i], timeValue[i + 1]));
            return new AnimationCurve(keys.ToArray());
        }
        public static AnimationClip Clip(string name, float length, bool loop = false, params (float, string)[] events)
        {
            return AnimationClip.Make(name, length, loop, events);
        }
        /// <summary>An animator with a controller of clips; each trigger or bool of a clip's name starts it.</summary>
        public static Animator Animator(GameObject g, string controllerName, params AnimationClip[] clips)
        {
            Animator a = g.GetComponent<Animator>() ?? g.AddComponent<Animator>();
            a.runtimeAnimatorController = RuntimeAnimatorController.Make(controllerName, clips);
            return a;
        }
        public static ValdavexAudioClip Sound(string name, float volume = 1)
        {
            return new ValdavexAudioClip { clip = AudioClip.Blank(name, 0.5f), volume = volume };
        }
    }

    /// <summary>The relay of an object's second clip event, as AnimationEvents relays its first: a clip event reaches
    /// every relay on the object by the method's name, so this one is called as Finish.</summary>
    public class FinishEvents : MonoBehaviour
    {
        public UnityEvent executedEvents;

        public void Finish()
        {
            executedEvents.Invoke();
        }
    }
}
