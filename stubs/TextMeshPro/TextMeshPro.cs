// A stand-in for TMPro.TextMeshPro, written from this project's callers.
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
