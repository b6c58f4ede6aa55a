using System;

namespace Torrimex.Client.Model.Dto.PrintTemplates
{
    /// <summary>
    /// A report print template kept on the server, with its layout content.
    /// </summary>
    public class PrintTemplateDetailDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string TemplateType { get; set; }
        public string Content { get; set; }
        public bool IsDefault { get; set; }
        public DateTimeOffset DateCreated { get; set; }
        public DateTimeOffset DateLastModified { get; set; }
    }
}
