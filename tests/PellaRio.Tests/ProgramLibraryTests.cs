/*
 * Checks the program library that the deployment override relies on. It checks that a gzip-packed
 * program file loads the same validation file list and ID as a plain one, that connection strings
 * encrypt and decrypt only with the program they were made for, and that a missing file makes Load
 * return false.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using DRAVEVEXOmniServerCore;
using DRAVEVEXProgramCore;
using Xunit;

namespace PellaRio.Tests
{
    /// <summary>The program file and connection string rules that the deployment override rests on.</summary>
    public class ProgramLibraryTests
    {
        const string ProgramXml = "<Program ID=\"p-7\"><ValidationFiles><ValidationFile FileName=\"/d/One.csv\" /><ValidationFile FileName=\"/d/Two.xml\" /></ValidationFiles></Program>";

        static ITProgramCore Load(string extension, byte[] content)
        {
            // Every call writes to the same temp name for its extension, so each load overwrites
            // the file left by the previous one.
            string path = Path.Combine(Path.GetTempPath(), "pellario-test" + extension);
            File.WriteAllBytes(path, content);
            ITProgramCore program = new ITProgramCore();
            Assert.True(program.Load(path, false));
            return program;
        }

        [Fact]
        public void CompressedProgramLoadsLikeThePlainOne()
        {
            MemoryStream compressed = new MemoryStream();
            // Closing the gzip stream at the end of the using block flushes the compressed bytes
            // before ToArray reads them. Passing the string's Length as the byte count works only
            // because the XML is all ASCII.
            using (GZipStream zip = new GZipStream(compressed, CompressionMode.Compress))
                zip.Write(Encoding.UTF8.GetBytes(ProgramXml), 0, ProgramXml.Length);

            // The same XML is loaded under both extensions; the test expects the .itbz copy,
            // stored gzip-compressed, to give the same result as the plain .itbx copy.
            ITProgramCore plain = Load(".itbx", Encoding.UTF8.GetBytes(ProgramXml)), packed = Load(".itbz", compressed.ToArray());

            Assert.Equal(new[] { "/d/One.csv", "/d/Two.xml" }, plain.listValFiles.ConvertAll(f => f.FileName.DesignValue));
            Assert.Equal(plain.listValFiles.ConvertAll(f => f.FileName.DesignValue), packed.listValFiles.ConvertAll(f => f.FileName.DesignValue));
            Assert.Equal(plain.ProgramID, packed.ProgramID);
        }

        [Fact]
        public void EncryptedValueDecryptsWithItsProgramOnly()
        {
            ITProgramCore program = Load(".itbx", Encoding.UTF8.GetBytes(ProgramXml));

            string encrypted = ValidationFiles.EncryptConnectionString(program, "Server=db;Password=x");

            Assert.DoesNotContain("Server=db", encrypted);
            Assert.Equal("Server=db;Password=x", ValidationFiles.DecryptDecodeConnectionString(program, encrypted));
            // A new program that loaded no file must not recover the plain text; the test only
            // requires a different result, not an exception.
            Assert.NotEqual("Server=db;Password=x", ValidationFiles.DecryptDecodeConnectionString(new ITProgramCore(), encrypted));
            // A value that was never encrypted is expected to come back unchanged, so plain
            // strings pass through the decrypt call.
            Assert.Equal("Server=db;Password=x", ValidationFiles.DecryptDecodeConnectionString(program, "Server=db;Password=x"));
        }

        [Fact]
        public void UnreadableProgramDoesNotLoad()
        {
            // A path that does not exist must make Load return false; an exception would fail the
            // test.
            Assert.False(new ITProgramCore().Load(Path.Combine(Path.GetTempPath(), "no-such-program.itbx"), false));
        }
    }
}
