/*
 * Checks that ContentLoader finds XNB assets inside a zip archive. Each test builds the archive on
 * disk from string assets, opens a loader over it with the root directory "Content", and loads by
 * asset name. xUnit makes a new instance for each test, so each test gets its own archive path,
 * and Dispose deletes that file afterwards.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Microsoft.Xna.Framework;
using Xunit;

namespace FENNOMEX.Tests
{
    public class ContentLoaderTests : IDisposable
    {
        /// <summary>
        /// The Guid keeps archives from tests that run in parallel apart.
        /// </summary>
        readonly string archivePath = Path.Combine(Path.GetTempPath(), "fennomex-content-" + Guid.NewGuid().ToString("N") + ".zip");

        /// <summary>
        /// An XNA 4.0 XNB holding one string: header, one type reader (StringReader), no shared
        /// resources, then the object.
        /// </summary>
        static byte[] StringXnb(string value)
        {
            // The body comes first because the header stores the total file size, which needs the
            // body's length.
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body, Encoding.UTF8);
            // The body holds the count of type readers, then each reader's name and int version,
            // then the count of shared resources, which is zero.
            w.Write7BitEncodedInt(1);
            w.Write("Microsoft.Xna.Framework.Content.StringReader");
            w.Write(0);
            w.Write7BitEncodedInt(0);
            // The primary object begins with a 1-based index into the reader list, so 1 selects
            // StringReader. BinaryWriter.Write(string) then writes the value with a 7-bit length
            // prefix.
            w.Write7BitEncodedInt(1);
            w.Write(value);
            w.Flush();

            MemoryStream xnb = new MemoryStream();
            BinaryWriter h = new BinaryWriter(xnb);
            // The header is the "XNB" magic and the platform byte 'w', then format version 5 and
            // flags 0 (uncompressed). With the 4-byte size that makes 10 bytes, so a 20-byte body
            // gives a size of 30.
            h.Write(Encoding.ASCII.GetBytes("XNBw"));
            h.Write((byte)5);
            h.Write((byte)0);
            h.Write((int)(10 + body.Length));
            h.Write(body.ToArray());
            h.Flush();
            return xnb.ToArray();
        }

        ContentLoader NewLoader(params (string entry, string value)[] assets)
        {
            // Create mode builds a new archive file, so each test calls this once. Disposing the
            // archive finishes the zip before the loader opens it.
            using (ZipArchive zip = ZipFile.Open(archivePath, ZipArchiveMode.Create))
            {
                foreach (var (entry, value) in assets)
                {
                    using (Stream s = zip.CreateEntry(entry).Open())
                    {
                        byte[] data = StringXnb(value);
                        s.Write(data, 0, data.Length);
                    }
                }
            }
            // As MainGame builds it: the archive path, then the root directory.
            ContentLoader loader = new ContentLoader(new GameServiceContainer(), archivePath);
            // The loader puts the root directory in front of each asset name and adds ".xnb". So
            // "Data/Greeting" becomes the entry "Content/Data/Greeting.xnb".
            loader.RootDirectory = "Content";
            return loader;
        }

        public void Dispose()
        {
            File.Delete(archivePath);
        }

        [Fact]
        public void LoadReadsAnAssetFromTheArchiveUnderTheRootDirectory()
        {
            ContentLoader loader = NewLoader(("Content/Data/Greeting.xnb", "hello from the archive"));

            Assert.Equal("hello from the archive", loader.Load<string>("Data/Greeting"));
        }

        [Fact]
        public void AssetNamesWrittenAsTheScenesWriteThemFindTheirEntry()
        {
            // InGameScene loads ".//img//widget//Bar"; Windows-style names use '\\'; zip lookups
            // ignore case.
            ContentLoader loader = NewLoader(("Content/img/widget/Bar.xnb", "bar"), ("Content/Sprites/Tile0.xnb", "tile"));

            // The leading "./" and the doubled slashes must be dropped to reach
            // "Content/img/widget/Bar.xnb".
            Assert.Equal("bar", loader.Load<string>(".//img//widget//Bar"));
            Assert.Equal("tile", loader.Load<string>("sprites\\tile0"));
        }
    }
}
