/*
 * Kinds of knowledge base article, each with a display label in its Description attribute.
 */
using System.ComponentModel;

namespace Torrimex.Client.Model.Dto.KnowledgeBase;

public enum KnowledgeBaseArticleType
{      
    [Description("Manual")]
    Manual,
    [Description("Quickstart Guide")]
    QuickstartGuide,
    [Description("'How To' Video")]
    HowToVideo,
    [Description("Technical Article")]
    Technical
}
