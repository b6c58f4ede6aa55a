/*
 * Describes a loaded label template: its field list, full path, a name taken from the path, and a
 * last-modified time. All of these are set once in the constructor.
 */
using System.Collections.Generic;
using System.IO;

namespace Torrimex.Print.PrinterApi.Model
{
    public class LabelDocumentModel
    {
        public System.DateTime DateLastModified { get; private set; }
        public List<TemplateSubString> LabelSubstrings { get; private set; }
        public string TemplateFullPath { get; private set; }
        public string TemplateName { get; private set; }

        public LabelDocumentModel(List<TemplateSubString> labelSubstrings, string templateFullPath, System.DateTime lastModified)
        {
            // A null list becomes an empty one, so callers can enumerate LabelSubstrings without a
            // null check.
            this.LabelSubstrings = labelSubstrings ?? new List<TemplateSubString>();
            // Drops the folder and the extension; for example, "labels/shelf.btw" gives "shelf".
            this.TemplateName = Path.GetFileNameWithoutExtension(templateFullPath);
            this.TemplateFullPath = templateFullPath;
            this.DateLastModified = lastModified;
        }
    }
}
