// Stand-in for the Gmail API client library (Google.Apis.Gmail.v1, not served here). No mail
// service is reached: Users.Messages.Send(...).Execute() writes the raw message as an .eml file
// into the folder named by the GMAIL_STUB_OUTBOX environment variable, or GmailOutbox under the
// temp path, and returns a Message carrying a new id.
using System;
using System.IO;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Services;

namespace Google.Apis.Gmail.v1
{
    // Not a BaseClientService: no request of its goes to a server, and the mail sender calls only Users and Scope.
    public class GmailService
    {
        public GmailService(BaseClientService.Initializer initializer)
        {
            Users = new UsersResource();
        }

        public UsersResource Users { get; private set; }

        public static class Scope
        {
            /// <summary>Send email on your behalf.</summary>
            public const string GmailSend = "https://www.googleapis.com/auth/gmail.send";
        }
    }

    public class UsersResource
    {
        public UsersResource()
        {
            Messages = new MessagesResource();
        }

        public MessagesResource Messages { get; private set; }

        public class MessagesResource
        {
            public SendRequest Send(Message body, string userId)
            {
                return new SendRequest(body);
            }

            public class SendRequest
            {
                private readonly Message body;

                public SendRequest(Message body)
                {
                    this.body = body;
                }

                /// <summary>
                /// Decodes Raw (base64url, padding optional) to the RFC 822 message and writes it
                /// to the outbox folder as "&lt;id&gt;.eml".
                /// </summary>
                public Message Execute()
                {
                    string base64 = body.Raw.Replace('-', '+').Replace('_', '/');
                    base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
                    byte[] raw = Convert.FromBase64String(base64);

                    string outbox = Environment.GetEnvironmentVariable("GMAIL_STUB_OUTBOX");
                    if (String.IsNullOrEmpty(outbox))
                    {
                        outbox = Path.Combine(Path.GetTempPath(), "GmailOutbox");
                    }
                    Directory.CreateDirectory(outbox);

                    string id = Guid.NewGuid().ToString("N");
                    File.WriteAllBytes(Path.Combine(outbox, id + ".eml"), raw);
                    return new Message { Id = id };
                }
            }
        }
    }
}
