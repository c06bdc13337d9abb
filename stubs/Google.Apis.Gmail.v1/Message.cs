// Stand-in for the Gmail API client library's message resource (Google.Apis.Gmail.v1.Data,
// not served here): the members the mail sender uses.
namespace Google.Apis.Gmail.v1.Data
{
    public class Message
    {
        /// <summary>The immutable ID of the message.</summary>
        public string Id { get; set; }

        /// <summary>The entire email message in RFC 2822 format, base64url encoded.</summary>
        public string Raw { get; set; }
    }
}
