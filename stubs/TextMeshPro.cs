// Stand-in for TextMeshPro: a text component that holds its text and draws nothing.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text;
    }
}
