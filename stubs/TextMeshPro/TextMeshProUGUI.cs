// A stand-in for TMPro.TextMeshProUGUI, written from this project's callers.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
