/*
 * Groups knowledge base articles under a heading and an article type, the type handled through
 * TolerantStringEnumConverter; the article list has no default.
 */
using Torrimex.Client.Model.Conversion;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.KnowledgeBase
{
    public class KnowledgeBaseArticleTypeCollection
    {
        public string Heading { get; set; }

        [Newtonsoft.Json.JsonConverter(typeof(TolerantStringEnumConverter))]
        public KnowledgeBaseArticleType ArticleType { get; set; }

        public List<KnowledgeBaseArticle> KnowledgeBaseArticles { get; set; }
    }
}
