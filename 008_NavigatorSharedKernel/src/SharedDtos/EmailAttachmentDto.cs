/*
 * Email attachment: in-memory file contents, serialized to JSON through MemoryStreamJsonConverter,
 * plus its file name.
 */
using Navigator.SharedKernel.GlobalHelpers;
using Newtonsoft.Json;
using System.IO;

namespace Navigator.SharedKernel.SharedDtos
{
    public class EmailAttachmentDto
    {
        [JsonConverter(typeof(MemoryStreamJsonConverter))]
        public MemoryStream File { get; set; }
        
        public string FileName { get; set; }
    }
}
