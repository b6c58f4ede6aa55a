/*
 * Looks up which select option a stored value refers to. It deserializes the JSON array of options
 * and returns the UserDefinedId of the first option whose Value equals the given value.
 */
using System.Linq;
using Navigator.SharedKernel.SharedDtos;
using Newtonsoft.Json;

namespace Navigator.SharedKernel.GlobalHelpers
{
  public static class SelectOptionHelper
  {
    /// <summary>
    /// Deserializes the JSON type select options object and returns the id based of the selected value provided
    /// <param name="epOptions">The JSON serialized EpOptions property for type select</param>
    /// <param name="epOptionsValue">The JSON serialized EpOptions Value data to compare with</param>    
    /// </summary>      
    public static string GetSelectOptionId(string epOptions, string epOptionsValue)
    {
      var epOptionsList = JsonConvert.DeserializeObject<EpOptionsDto[]>(epOptions);
      // The match is an exact Equals comparison. If several options share the value, the first one
      // in array order wins; if none match, FirstOrDefault returns null.
      return epOptionsList.Where(a => a.Value.Equals(epOptionsValue))
                          .Select(b => b.UserDefinedId)
                          .FirstOrDefault();
    }
  }
}
