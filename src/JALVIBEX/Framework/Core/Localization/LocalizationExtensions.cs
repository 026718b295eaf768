/*
 * Lets a TMP_Text localize itself; every argument goes unchanged to LocalizationManager.Localize.
 */
using TMPro;

public static class LocalizationExtensions
{
    public static void Localize(this TMP_Text i_Text, LocID i_Key, params string[] i_Formats)
    {
        LocalizationManager.Localize(i_Text, i_Key, i_Formats);
    }
}
