/*
 * Holds one cached label template record, deriving from SqLiteDbEntity, with its id, name,
 * original and local filenames, hash, notes and a deleted flag; only the creation time gets a
 * default.
 */
using Melvetor.Squid.Contract.Model;
using System;

namespace Torrimex.Print.PrinterApi.Model
{
    public class CloudLabelTemplateCache : SqLiteDbEntity
    {
        public Guid TemplateId { get; set; }
        public string TemplateName { get; set; }
        public string OriginalFilename { get; set; }
        public string LocalFilename { get; set; }
        public string CatalogueHash { get; set; }
        public string Notes { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }

        public CloudLabelTemplateCache()
        {
            // The creation time defaults to the current UTC time when the object is built, while
            // ModifiedDate stays at DateTime.MinValue until something sets it.
            CreatedDate = DateTime.UtcNow;
        }
        
    }
}
