using System.Security.Cryptography;
using NorlaDor;
using Xunit;

namespace NorlaDor.Tests
{
    public class StringUtilityTests
    {
        [Fact]
        public void ValidatorsAcceptAndRejectAsCallersExpect()
        {
            Assert.True(StringUtility.IsMailAddress("taro.yamada@example.co.jp"));
            // A domain with no dot after the @ is rejected.
            Assert.False(StringUtility.IsMailAddress("taro.yamada@example"));

            Assert.True(StringUtility.IsHostNameOrIpAddress("192.168.10.254"));
            Assert.True(StringUtility.IsHostNameOrIpAddress("mail-server.example.com"));
            Assert.False(StringUtility.IsHostNameOrIpAddress("bad_host!"));
            // 256 is past the largest octet value, so the whole address is rejected.
            Assert.False(StringUtility.IsIpAddress("192.168.10.256"));

            Assert.True(StringUtility.IsPort("65535"));
            // 0 and 65536 test both edges of the accepted range, 1 to 65535.
            Assert.False(StringUtility.IsPort("0"));
            Assert.False(StringUtility.IsPort("65536"));
            Assert.False(StringUtility.IsPort("abc"));

            // Not anchored: a URL anywhere in the text counts.
            Assert.True(StringUtility.IsUrl("詳細は https://example.com/info?id=1 を参照"));
            // An ftp URL is rejected.
            Assert.False(StringUtility.IsUrl("ftp://example.com"));
        }

        [Fact]
        public void EncryptedStringRoundTripsAndWrongPasswordFails()
        {
            // The text mixes JSON quotes and Japanese so the round trip covers non-ASCII input.
            var encrypted = StringUtility.EncryptString("{\"flag\":0,\"policy\":\"日本語\"}", "pass-1");

            Assert.NotEqual("{\"flag\":0,\"policy\":\"日本語\"}", encrypted);
            Assert.Equal("{\"flag\":0,\"policy\":\"日本語\"}", StringUtility.DecryptString(encrypted, "pass-1"));
            // A wrong password must throw, not return garbled text.
            Assert.ThrowsAny<CryptographicException>(() => StringUtility.DecryptString(encrypted, "pass-2"));
        }
    }
}
