/*
 * Domain event requesting a system template, which records what the template is for and its CLR
 * type. Both values are fixed at construction through private setters.
 */
using System;
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Navigator.SharedKernel.Events
{
    public class GenerateSysTemplateEvent : DomainEventBase
    {
        public GenerateSysTemplateEvent(Guid id, Guid organisationId, Guid? sourceId, SourceType sourceType, SysTemplateFor sysTemplateFor, Type templateType)
            : base(id, organisationId, sourceId, sourceType)
        {
            TemplateFor = sysTemplateFor;
            TemplateType = templateType;
        }

        [JsonConverter(typeof(StringEnumConverter))]
        public SysTemplateFor TemplateFor { get; private set; }

        public Type TemplateType { get; private set; }
    }
}
