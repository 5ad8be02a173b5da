// Stand-in for Unity's UI (UnityEngine.UI), event system (UnityEngine.EventSystems) and events
// (UnityEngine.Events). A Graphic's SetVerticesDirty rebuilds its mesh at once: its quads (a Text
// has one quad a character in Unity's six-vertex order, lines split on '\n'; an Image one quad),
// then ModifyMesh of every enabled BaseMeshEffect on the object. The result stays readable.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Graphics build their mesh as a triangle stream in a VertexHelper, which BaseMeshEffect
    /// components rewrite before Graphic copies it into meshVertices. Text changes call
    /// SetLayoutDirty before SetVerticesDirty, so a ContentSizeFitter on the same object resizes
    /// the rect before the quads are laid out from it. UnityEvent invokes a snapshot of its
    /// listeners, so a listener added during Invoke runs only from the next call.
    /// </summary>
    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
    }

    public class AxisEventData : BaseEventData
    {
        public Vector2 moveVector;
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        List<UIVertex> stream = new List<UIVertex>();


        /// <summary>Adds a quad as two triangles: 0, 1, 2 and 2, 3, 0.</summary>
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            stream.Add(verts[0]); stream.Add(verts[1]); stream.Add(verts[2]);
            stream.Add(verts[2]); stream.Add(verts[3]); stream.Add(verts[0]);
        }

        public void GetUIVertexStream(List<UIVertex> output)
        {
            output.Clear();
            output.AddRange(stream);
        }

        /// <summary>Appends the triangles, as Unity does; a mesh effect clears the helper first.</summary>
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            stream.AddRange(verts);
        }

        public void Clear() { stream.Clear(); }
    }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        /// <summary>The mesh built by the last SetVerticesDirty, after the mesh effects.</summary>
        [NonSerialized] public List<UIVertex> meshVertices = new List<UIVertex>();

        public virtual Color color
        {
            get { return m_Color; }
            set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual void SetVerticesDirty()
        {
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (var effect in GetComponents<BaseMeshEffect>())
                if (effect.enabled) effect.ModifyMesh(vh);
            vh.GetUIVertexStream(meshVertices);
        }

        /// <summary>Lays out the object's ContentSizeFitter, as Unity's layout rebuild does.</summary>
        public virtual void SetLayoutDirty()
        {
            var fitter = GetComponent<ContentSizeFitter>();
            if (fitter != null) fitter.Fit(this);
        }

        protected override void OnEnable() { SetVerticesDirty(); }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = rectTransform != null ? rectTransform.rect : new Rect(-50, -50, 100, 100);
            AddQuad(vh, r.xMin, r.yMin, r.xMax, r.yMax, false);
        }

        /// <summary>A glyph quad runs top-left, top-right, bottom-right, bottom-left; an image quad bottom-left, top-left, top-right, bottom-right.</summary>
        protected void AddQuad(VertexHelper vh, float x0, float y0, float x1, float y1, bool glyph)
        {
            var v = new UIVertex[4];
            var pts = glyph
                ? new[] { new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0), new Vector3(x0, y0) }
                : new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
            for (int i = 0; i < 4; i++) v[i] = new UIVertex { position = pts[i], color = color };
            vh.AddUIVertexQuad(v);
        }

        /// <summary>Quads for each character of text, fontSize/2 wide, a line of fontSize high per '\n'.</summary>
        protected void AddTextQuads(VertexHelper vh, string text, int fontSize)
        {
            var lines = (text ?? "").Split('\n');
            var r = rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, 0);
            for (int l = 0; l < lines.Length; l++)
                for (int i = 0; i < lines[l].Length; i++)
                {
                    float x0 = r.xMin + i * fontSize * 0.5f, y1 = r.yMax - l * fontSize;
                    AddQuad(vh, x0, y1 - fontSize, x0 + fontSize * 0.5f, y1, true);
                }
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value) return;
                m_Text = value ?? "";
                SetLayoutDirty();
                SetVerticesDirty();
            }
        }
        public int fontSize
        {
            get { return m_FontSize; }
            set { if (m_FontSize == value) return; m_FontSize = value; SetLayoutDirty(); SetVerticesDirty(); }
        }
        public TextAnchor alignment
        {
            get { return m_Alignment; }
            // Alignment only triggers a rebuild here: AddTextQuads always lays glyphs from the
            // rect's top-left, whereas Unity's Text moves them by the anchor.
            set { if (m_Alignment == value) return; m_Alignment = value; SetVerticesDirty(); }
        }
        /// <summary>
        /// A fixed formula with no wrapping or font metrics, lines times fontSize, so "a\nb" at
        /// size 14 gives 28; Unity measures the text with its font.
        /// </summary>
        public float preferredHeight { get { return m_Text.Split('\n').Length * m_FontSize; } }

        protected override void OnPopulateMesh(VertexHelper vh) { AddTextQuads(vh, m_Text, m_FontSize); }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite
        {
            get { return m_Sprite; }
            set { if (m_Sprite == value) return; m_Sprite = value; SetVerticesDirty(); }
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        [NonSerialized] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        /// <summary>
        /// Any click invokes onClick here; Unity's Button also requires the left mouse button and
        /// checks parent CanvasGroups through IsInteractable.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable) m_OnClick.Invoke();
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic { get { return GetComponent<Graphic>(); } }
        public abstract void ModifyMesh(VertexHelper vh);
        protected override void OnEnable() { if (graphic != null) graphic.SetVerticesDirty(); }
        protected override void OnDisable() { if (graphic != null) graphic.SetVerticesDirty(); }
    }

    /// <summary>Host side: sizes its text's rect to the text's preferred height, as a scene's fitter would.</summary>
    public class ContentSizeFitter : UIBehaviour
    {
        internal void Fit(Graphic g)
        {
            var t = g as Text;
            if (t == null || g.rectTransform == null) return;
            g.rectTransform.sizeDelta = new Vector2(g.rectTransform.sizeDelta.x, t.preferredHeight);
        }
    }
}
