/*
 * Wrapper whose only member is a GmailOAuthChild property named installed.
 */
namespace AutoDailyDevKit
{
    public class GmailOAuthInfo
    {
        public GmailOAuthChild installed { get; set; }
    }
}
