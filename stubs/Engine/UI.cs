// Plain stand-in for the Unity engine's UI, events and event systems, not the engine: the widgets hold
// their values (colour, sprite, text, texture, fill); nothing is laid out or drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        // Listeners set in the scene or a prefab: serialized, so a clone calls its own copy of the target.
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        // As the editor's UnityEventTools.AddIntPersistentListener (or AddVoidPersistentListener for a method without argument).
        public void AddPersistentListener(Object target, string method, int argument) => m_PersistentCalls.Add(new PersistentCall { target = target, method = method, argument = argument });
        public void Invoke(T0 arg0)
        {
            // Persistent calls run before runtime listeners, as in Unity, but they never receive
            // arg0: each gets its stored int or no argument, unlike Unity's dynamic persistent
            // listeners.
            foreach (var call in m_PersistentCalls.ToArray()) call.Invoke();
            foreach (var call in listeners.ToArray()) call(arg0);
        }
    }

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public int argument;

        internal void Invoke()
        {
            if (target == null) return;
            var info = target.GetType().GetMethod(method);
            info.Invoke(target, info.GetParameters().Length == 0 ? null : new object[] { argument });
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public PointerEventData(int pointerId = 0, Vector2 position = default) { this.pointerId = pointerId; this.position = position; }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
    }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : Graphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value; }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// These handlers are empty, so dragging scrolls nothing, unlike Unity's ScrollRect.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    public class LayoutGroup : UIBehaviour { }
    public class CanvasScaler : UIBehaviour { }

    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
        [SerializeField] AspectMode m_AspectMode;
        [SerializeField] float m_AspectRatio = 1f;
        public AspectMode aspectMode { get => m_AspectMode; set => m_AspectMode = value; }
        public float aspectRatio { get => m_AspectRatio; set => m_AspectRatio = value; }
    }

    public class Selectable : UIBehaviour
    {
        /// <summary>
        /// This does nothing here, while Unity's Select makes the object the EventSystem's selected
        /// object.
        /// </summary>
        public virtual void Select() { }
    }

    [Serializable]
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    // Keeps the vertices as one triangle stream.
    public class VertexHelper
    {
        readonly List<UIVertex> vertices = new List<UIVertex>();
        public void Clear() => vertices.Clear();
        public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); stream.AddRange(vertices); }
        public void AddUIVertexTriangleStream(List<UIVertex> verts) => vertices.AddRange(verts);
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    /// <summary>
    /// This class is abstract and has no ModifyMesh, unlike Unity's Shadow component, which draws
    /// the shadow itself.
    /// </summary>
    public abstract class Shadow : BaseMeshEffect
    {
        [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);

        public Color effectColor { get => m_EffectColor; set => m_EffectColor = value; }
        public Vector2 effectDistance { get => m_EffectDistance; set => m_EffectDistance = value; }

        // Appends a copy of verts[start..end) at the original places, and moves the originals by (x, y)
        // in the shadow colour, so the shadow sits behind the copies that come after it.
        protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            for (int i = start; i < end; i++)
            {
                UIVertex vertex = verts[i];
                verts.Add(vertex);
                vertex.position = vertex.position + new Vector3(x, y, 0f);
                Color32 shade = color;
                // The shade's alpha is always scaled by the vertex's alpha, which Unity does only
                // while useGraphicAlpha is on.
                shade.a = (byte)(shade.a * verts[i].color.a / 255);
                vertex.color = shade;
                verts[i] = vertex;
            }
        }
    }
}
