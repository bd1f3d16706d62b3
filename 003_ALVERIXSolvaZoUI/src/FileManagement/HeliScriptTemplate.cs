namespace ALVERIX.SolvaZo.FileManagement
{
    /// <summary>
    /// A saved HeliScript template: its file, tags and summary. Body is the file's whole text,
    /// whose first line is the template header (see HeliScriptTemplateProvider), so a script made
    /// from it leaves that line out.
    /// </summary>
    public class HeliScriptTemplate
    {
        public string Path { get; }
        public string[] Tags { get; }
        public string Summary { get; }
        public string Body { get; }

        public HeliScriptTemplate(string path, string[] tags, string summary, string body)
        {
            Path = path;
            Tags = tags;
            Summary = summary;
            Body = body;
        }
    }
}
