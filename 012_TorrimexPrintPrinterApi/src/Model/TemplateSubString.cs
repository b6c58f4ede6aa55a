/*
 * Holds a template substring name and derives its bare name.
 */
namespace Torrimex.Print.PrinterApi.Model;

public class TemplateSubString
{
    public string Name { get; set; }
    public string GetSanitisedName()
    {
        // For example, "~Price.Format~" gives "Price". Only the outer tildes are trimmed, and a
        // null Name throws.
        var nameParts = this.Name.Trim('~').Split('.');
        return nameParts[0];
    }   
}
