/*
 * Describes one print template file together with its image path, template type and printer driver
 * type. All values are set once by the constructor and are read-only afterwards.
 */
using Torrimex.Print.PrinterApi.Implementation;

namespace Torrimex.Print.PrinterApi.Model;

public class TemplateWithImage
{
    public string TemplateName { get; private set; }

    public string TemplatePath { get; private set; }

    public PrintTemplateType TemplateType { get; private set; }

    public string ImagePath { get; private set; }

    public PrinterDriverType PrinterDriverType { get; private set; }

    public TemplateWithImage(string templatePath, PrintTemplateType templateType, string imagePath,
        PrinterDriverType printerDriverType)
    {
        // Only the file-name part of the path is kept, so a path ending in "labels/box.lbl" gives
        // "box.lbl".
        TemplateName = System.IO.Path.GetFileName(templatePath);
        TemplatePath = templatePath;
        TemplateType = templateType;
        ImagePath = imagePath;
        PrinterDriverType = printerDriverType;
    }
}
