// Stand-in for Unity's UI (uGUI, namespace UnityEngine.UI), Canvas and RectTransformUtility: the components keep
// their state (texts, colours, sprites, interactable, layout settings) and draw nothing. Button.Click() does what a
// tap on the button does: it calls OnClick() on the scripts of the button's object, the way the inspector wires them,
// and the public method of a script on another object that its On Click entry names.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine
{
    public partial class Canvas : Behaviour { }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class RawImage : MaskableGraphic
    {
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color(1f, 1f, 1f, 1f),
                    highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
                    pressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 1f),
                    disabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5019608f),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f
                };
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
    }

    public class Button : Selectable
    {
        // The inspector's On Click entry for a public method of a script on another object (prefab data: "Button":
        // {"clickTarget": "Purchaser", "clickScript": "Purchaser", "clickMethod": "BuySS1"}): the object is found by
        // name when pressed, as Unity's scene reference points at that object of the scene.
        public string clickTarget, clickScript, clickMethod;

        // A tap on the button: when it is interactable and its object active, calls OnClick() (public or not, no
        // arguments) on every script of the button's GameObject, then the On Click entry. Returns whether it clicked.
        public bool Click()
        {
            if (destroyed || !interactable || !enabled || gameObject == null || !gameObject.activeInHierarchy) return false;
            foreach (var mb in GetComponents<MonoBehaviour>())
                Call(mb, OnClickOf(mb.GetType()));
            if (clickMethod != null)
            {
                var target = GameObject.Find(clickTarget)?.GetComponent(clickScript) as MonoBehaviour;
                Call(target, target?.GetType().GetMethod(clickMethod, Type.EmptyTypes));
            }
            return true;
        }

        static void Call(MonoBehaviour mb, MethodInfo m)
        {
            if (m == null || mb.destroyed) return;
            try
            {
                var r = m.Invoke(mb, null);
                if (r is System.Collections.IEnumerator e) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
        }

        static readonly Dictionary<Type, MethodInfo> onClick = new Dictionary<Type, MethodInfo>();
        static MethodInfo OnClickOf(Type t)
        {
            lock (onClick)
            {
                if (onClick.TryGetValue(t, out var m)) return m;
                for (var x = t; x != null && m == null && x != typeof(MonoBehaviour); x = x.BaseType)
                    m = x.GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                return onClick[t] = m;
            }
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] float m_Value;
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] int m_ConstraintCount = 2;
        [SerializeField] Vector2 m_CellSize = new Vector2(100, 100);
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = value; } }
        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
    }
}
