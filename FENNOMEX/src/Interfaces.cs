/*
 * Declares interfaces for localization, for writing integers and byte ranges, for opening and
 * filtering streams, for writing typed blocks, and for looking up ZIP entries in a content source.
 * The ZIP-related members use SharpZipLib's ZipEntry.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

public interface ILocalizer
{
    string Translate(string id);
    string TranslateKey(string id);
}

public interface IWriter
{
    void Write(int value);
    void Write(byte[] buffer);
    void Write(byte[] buffer, int offset, int count);
}

public interface IStreamProvider
{
    Stream OpenStream();
}

public interface IStreamOpener
{
    Stream OpenStreamFor(ZipEntry entry, string key);
}

public interface IStreamFilter
{
    Stream GetStream();
    Stream FilterStream(Stream stream);
    Stream GetStream(Stream stream);
}

public interface IBlockWriter
{
    void WriteBlock(byte[] buffer, int offset, int count);
}

internal interface IBlockFactory
{
    IBlockWriter CreateBlock(short type, byte[] buffer, int offset, int count);
}

public interface IContentSource
{
    ZipEntry OpenFile(string path);
    ZipEntry OpenFile(string path, bool required);
    ZipEntry ReadFile(string path);
    ZipEntry ReadFile(string path, bool required);
    ILocalizer Localizer();
    /// <summary>
    /// Localizer is overloaded: with no arguments it returns the localizer, and with one argument
    /// it takes a new one.
    /// </summary>
    void Localizer(ILocalizer localizer);
}
