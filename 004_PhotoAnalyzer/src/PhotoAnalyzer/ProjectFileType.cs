namespace PhotoAnalyzer
{
    /// <summary>
    /// Simple is a plain ".mfcprj" project beside its files; Zip is the ".mfc" archive of them.
    /// </summary>
    public enum ProjectFileType
    {
        Unknown,
        Simple,
        Zip,
    }
}
