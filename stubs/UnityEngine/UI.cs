// Stand-in for Unity's UI and TextMesh Pro (UnityEngine.UI, UnityEngine.Events, TMPro): texts keep
// their strings, and a button's click calls its listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    /// <summary>A call saved in a scene: a target and a method name, with at most one argument.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public object argument;
        public bool hasArgument;
    }

    [Serializable]
    public class UnityEvent
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Action> listeners = new List<Action>();
        public void AddListener(Action a) => (listeners ??= new List<Action>()).Add(a);
        public void RemoveListener(Action a) => listeners?.Remove(a);
        public void RemoveAllListeners() => listeners?.Clear();
        /// <summary>Stand-in entry for what a scene file holds: a call to target.method(argument).</summary>
        public void AddPersistent(Object target, string method) => persistentCalls.Add(new PersistentCall { target = target, method = method });
        public void AddPersistent(Object target, string method, object argument) => persistentCalls.Add(new PersistentCall { target = target, method = method, argument = argument, hasArgument = true });
        public void Invoke()
        {
            foreach (PersistentCall c in persistentCalls.ToArray())
            {
                if (!c.target) continue;
                var types = c.hasArgument ? new[] { c.argument.GetType() } : Type.EmptyTypes;
                MethodInfo m = c.target.GetType().GetMethod(c.method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public, null, types, null);
                if (m == null) throw new MissingMethodException(c.target.GetType().Name, c.method);
                try { m.Invoke(m.IsStatic ? null : c.target, c.hasArgument ? new[] { c.argument } : null); }
                catch (TargetInvocationException e) { if (Engine.Rethrow) throw e.InnerException; Debug.LogException(e.InnerException); }
            }
            if (listeners != null) foreach (Action a in listeners.ToArray()) a();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>A click on the button, as the event system sends it.</summary>
        public void Press()
        {
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }
}

namespace TMPro
{
    /// <summary>
    /// Only four TextMesh Pro font styles are defined in this stub; the library also has case,
    /// strikethrough, script and highlight styles.
    /// </summary>
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4 }

    public abstract class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        public FontStyles fontStyle;
        public float fontSize = 36;
        public bool enableWordWrapping = true;
        public void SetText(string s) => text = s;
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }
}
