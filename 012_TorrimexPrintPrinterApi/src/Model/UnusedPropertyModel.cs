/*
 * Holds only a property name; Clone returns a new instance with that name.
 */
namespace Torrimex.Print.PrinterApi.Model;

public class UnusedPropertyModel
{
    public string Name { get; set; }

    public UnusedPropertyModel Clone()
    {
        return new UnusedPropertyModel
        {
            Name = Name
        };
    }
}
