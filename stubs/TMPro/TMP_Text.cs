// Stand-in for TextMesh Pro (TMPro): a text graphic that holds its text; nothing is drawn. Not the real package.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        public virtual string text { get { return m_text; } set { m_text = value ?? string.Empty; } }
    }
}
