// Stand-in for Unity's UI (UnityEngine.UI) graphics the scripts use: Text and Image, as state only (nothing is drawn).
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        private string m_text = string.Empty;

        public virtual string text { get { return m_text; } set { m_text = value ?? string.Empty; } }
    }

    public class Image : MonoBehaviour { }
}
