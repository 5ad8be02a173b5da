// Stand-in for TextMesh Pro (TMPro): TMP_Text, a UI graphic with text and color, and its two
// components TextMeshPro (in the world) and TextMeshProUGUI (on a canvas). Setting the text rebuilds
// the graphic's mesh: one quad a character, lines split on '\n', at TextMesh Pro's default size 36.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";

        public virtual string text
        {
            get { return m_text; }
            set
            {
                if (m_text == value) return;
                m_text = value ?? "";
                SetVerticesDirty();
            }
        }

        protected override void OnPopulateMesh(VertexHelper vh) { AddTextQuads(vh, m_text, 36); }
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
