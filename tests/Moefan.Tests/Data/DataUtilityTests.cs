/*
 * Tests two utilities: the MD5 hex digest used as a quest finish signature, and ZipUtil reading a
 * password-protected entry and unpacking archives. Zip builds an in-memory archive holding one
 * UTF-8 text entry, with or without a password.
 */
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Xunit;

namespace Moefan.Tests
{
    public class DataUtilityTests
    {
        private static byte[] Zip(string entryName, string text, string password)
        {
            var memory = new MemoryStream();
            using (var zip = new ZipOutputStream(memory))
            {
                zip.Password = password;
                zip.PutNextEntry(new ZipEntry(entryName));
                var bytes = Encoding.UTF8.GetBytes(text);
                zip.Write(bytes, 0, bytes.Length);
            }
            // The bytes are taken after the zip stream is disposed, so the archive's closing data
            // has been written, and ToArray still works on the closed MemoryStream.
            return memory.ToArray();
        }

        [Fact]
        public void QuestFinishSignatureIsLowercaseHexMd5OfLifePointAndTransactionId()
        {
            // Both paths must give the same digest: 1200 and 42 formatted with "{0}{1}", hashed as
            // bytes, and the text "120042" hashed directly.
            Assert.Equal("bd497aaa6386126c4e1e2d7914c5f879", MD5Util.digest(Encoding.UTF8.GetBytes("{0}{1}".Formats(1200, 42))));
            Assert.Equal("bd497aaa6386126c4e1e2d7914c5f879", "120042".ToMD5HexDigest());
        }

        [Fact]
        public void PasswordZipEntryIsReadAndUnpackedInsideTheTargetOnly()
        {
            var data = Zip("home.json", "{\"talk\":1}", "secret");
            Assert.Equal("{\"talk\":1}", Encoding.UTF8.GetString(ZipUtil.ReadEntry(data, "home.json", "secret").Get()));
            // Asking for an entry name the archive does not have gives an empty result, not an
            // exception.
            Assert.False(ZipUtil.ReadEntry(data, "other.json", "secret").IsDefined());

            var dir = Path.Combine(TestEnvironment.DataPath, "unzip");
            ZipUtil.Decompress(Zip("a/b.txt", "x", null), dir);
            Assert.Equal("x", File.ReadAllText(Path.Combine(dir, "a/b.txt")));
            // An entry whose name climbs out of the target with ../ must throw IOException instead
            // of being written outside dir.
            Assert.Throws<IOException>(() => ZipUtil.Decompress(Zip("../evil.txt", "x", null), dir));
        }
    }
}
