// Stand-in for the Unity engine's UI (UnityEngine.UI) and EventSystems: components as plain data, nothing is drawn.

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public PointerEventData() { }
        public PointerEventData(Vector2 position) { this.position = position; }
    }

    public interface IEventSystemHandler { }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = new Color(1, 1, 1, 1);
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    /// <summary>
    /// Has no onClick event, unlike Unity's Button, which raises onClick when it is clicked.
    /// </summary>
    public class Button : Selectable { }

    /// <summary>A value set is clamped to 0..1.</summary>
    public class Slider : Selectable
    {
        [SerializeField] float m_Value;
        /// <summary>
        /// Nothing is raised when the value changes, unlike Unity's Slider, which clamps to its own
        /// minValue and maxValue and raises onValueChanged.
        /// </summary>
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    /// <summary>
    /// The normalized positions move the content within the scroll rect's own size: vertical 1 is the
    /// top (content y = 0), horizontal 0 the left edge (content x = 0). While the content fits, the last
    /// value set is kept and the content stays put.
    /// </summary>
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public Vector2 velocity;
        [SerializeField] Vector2 m_Normalized = new Vector2(0, 1);

        Vector2 Range()
        {
            Vector2 view = (transform as RectTransform)?.sizeDelta ?? Vector2.zero;
            return content == null ? Vector2.zero : new Vector2(content.sizeDelta.x - view.x, content.sizeDelta.y - view.y);
        }

        public float horizontalNormalizedPosition
        {
            get { float r = Range().x; return r > 0 ? -content.anchoredPosition.x / r : m_Normalized.x; }
            set
            {
                m_Normalized.x = value;
                float r = Range().x;
                if (r > 0) content.anchoredPosition = new Vector2(-value * r, content.anchoredPosition.y);
            }
        }

        public float verticalNormalizedPosition
        {
            get { float r = Range().y; return r > 0 ? 1 - content.anchoredPosition.y / r : m_Normalized.y; }
            set
            {
                m_Normalized.y = value;
                float r = Range().y;
                if (r > 0) content.anchoredPosition = new Vector2(content.anchoredPosition.x, (1 - value) * r);
            }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : MonoBehaviour
    {
        public float spacing;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
