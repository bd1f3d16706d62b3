namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// Translation keys named in code, so a key is written through nameof rather than as a string.
    /// </summary>
    public enum TranslationString
    {
        HEONameplate_Title
    }
}
