/*
 * Plain email model. The constructor starts Cc, Bcc and Attachments as empty lists so callers can
 * add to them directly, while To, Subject, Message and From start null.
 */
using Navigator.SharedKernel.SharedDtos;
using System.Collections.Generic;

namespace Navigator.SharedKernel
{
    public class Email
    {
        public Email()
        {
            Attachments = new List<EmailAttachmentDto>();
            Cc = new List<string>();
            Bcc = new List<string>();
        }

        public string To { get; set; }

        public List<string> Cc { get; set; }

        public List<string> Bcc { get; set; }

        public string Subject { get; set; }

        public string Message { get; set; }

        public string From { get; set; }

        public List<EmailAttachmentDto> Attachments { get; set; }
    }
}
