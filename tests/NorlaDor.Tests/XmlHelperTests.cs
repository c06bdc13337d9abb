using System;
using System.IO;
using NorlaDor;
using Xunit;

namespace NorlaDor.Tests
{
    /// <summary>
    /// A public type with a parameterless constructor and public setters, as XmlSerializer
    /// requires.
    /// </summary>
    public class Sample
    {
        public string Name { get; set; }
        public int Count { get; set; }
    }

    public class XmlHelperTests : IDisposable
    {
        /// <summary>
        /// One GUID-named folder per test instance, removed in Dispose.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "xmlhelper-" + Guid.NewGuid().ToString("N"));

        public XmlHelperTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void PlainFileRoundTrips()
        {
            var path = Path.Combine(dir, "plain.xml");
            Assert.True(new Sample { Name = "印刷", Count = 3 }.SerializeXmlEx(path));

            var read = new Sample().DeserializeXmlEx(path);
            Assert.Equal("印刷", read.Name);
            Assert.Equal(3, read.Count);
            // The plain format writes readable XML, so the Japanese text must appear unescaped in
            // the file.
            Assert.Contains("<Name>印刷</Name>", File.ReadAllText(path));
        }

        [Fact]
        public void PasswordFileRoundTripsAndWrongPasswordGivesDefault()
        {
            var path = Path.Combine(dir, "secret.dat");
            Assert.True(new Sample { Name = "admin", Count = 7 }.SerializeXml(path, "pw"));

            // The absent name shows the password format is not stored as plain XML.
            Assert.DoesNotContain("admin", File.ReadAllText(path));
            Assert.Equal(7, new Sample().DeserializeXml(path, "pw").Count);
            // A wrong password yields null rather than an exception.
            Assert.Null(new Sample().DeserializeXml(path, "other"));
        }

        [Fact]
        public void XorFileRoundTrips()
        {
            var path = Path.Combine(dir, "xor.dat");
            Assert.True(new Sample { Name = "usb", Count = 2 }.SerializeXmlByXorEncryption(path, "k3y"));

            // The XOR output must not contain the name in clear text.
            Assert.DoesNotContain("usb", File.ReadAllText(path));
            var read = new Sample().DeserializeXmlByXorEncryption(path, "k3y");
            Assert.Equal("usb", read.Name);
            Assert.Equal(2, read.Count);
        }
    }
}
