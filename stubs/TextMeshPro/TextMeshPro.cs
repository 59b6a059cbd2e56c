// Stand-in for TextMeshPro (namespace TMPro): a text holds its text, colour, font size and font material; a change marks
// it for a mesh rebuild that ForceMeshUpdate does at once. The text container holds the text box's width and height
// (its RectTransform's size). Nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextContainer : MonoBehaviour
    {
        public RectTransform rectTransform
        {
            get
            {
                if (!(transform is RectTransform))
                    gameObject.AddComponent<RectTransform>();
                return (RectTransform)transform;
            }
        }

        public float width
        {
            get { return rectTransform.sizeDelta.x; }
            set { rectTransform.sizeDelta = new Vector2(value, rectTransform.sizeDelta.y); }
        }

        public float height
        {
            get { return rectTransform.sizeDelta.y; }
            set { rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, value); }
        }
    }

    public class TMP_Text : MaskableGraphic
    {
        string m_text = "";
        Color m_color = Color.white;
        float m_fontSize = 36f;
        Material m_sharedMaterial;

        // set when the text, colour or size changed since the mesh was last built
        public bool havePropertiesChanged;

        public string text
        {
            get { return m_text; }
            set { m_text = value; havePropertiesChanged = true; }
        }

        public override Color color
        {
            get { return m_color; }
            set { m_color = value; havePropertiesChanged = true; }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; havePropertiesChanged = true; }
        }

        public Material fontSharedMaterial
        {
            get
            {
                if (m_sharedMaterial == null)
                    m_sharedMaterial = new Material((Shader)null);
                return m_sharedMaterial;
            }
            set { m_sharedMaterial = value; havePropertiesChanged = true; }
        }

        public void ForceMeshUpdate()
        {
            havePropertiesChanged = false;
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(TextContainer))]
    public class TextMeshPro : TMP_Text
    {
        public TextContainer textContainer
        {
            get { return GetComponent<TextContainer>(); }
        }
    }
}
