/*
 * Pairs a catalogue hash string with the full list of label template details.
 */
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.LabelTemplates;

public class LabelTemplateCatalogueDto
{
    public string CatalogueHash { get; set; }
    public List<LabelTemplateDetailDto> LabelTemplates { get; set; }
}
