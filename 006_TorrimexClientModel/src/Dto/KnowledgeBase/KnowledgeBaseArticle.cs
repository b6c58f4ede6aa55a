/*
 * Holds one knowledge base article: id, title, link, description, optional organisation id, and
 * three enums for component, article type and topic.
 */
using System;
using Torrimex.Client.Model.Conversion;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.KnowledgeBase;

public class KnowledgeBaseArticle
{
    public int Id { get; set; }
    /// <summary>
    /// Each enum property here is serialized by TolerantStringEnumConverter, set per property.
    /// </summary>
    [JsonConverter(typeof(TolerantStringEnumConverter))]
    public TorrimexComponent Component { get; set; }
    [JsonConverter(typeof(TolerantStringEnumConverter))]
    public KnowledgeBaseArticleType ArticleType { get; set; }
    [JsonConverter(typeof(TolerantStringEnumConverter))]
    public KnowledgeBaseTopic Topic { get; set; }
    public string? Title { get; set; }
    public string? Link { get; set; }
    public string? Description { get; set; }
    public Guid? OrganisationId { get; set; }
}
