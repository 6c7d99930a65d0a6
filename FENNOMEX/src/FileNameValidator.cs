/*
 * Builds two static character tables once, from the platform's invalid path characters: the path
 * table adds '?' and '*', and the file name table adds '?', '*', '\\' and ':'. The constructor
 * taking a string hands it to SetTrimPrefix.
 */
using System;
using System.IO;

public sealed partial class FileNameValidator : ILocalizer
{
    private string value;
    private static readonly char[] invalidFileNameChars;
    private static readonly char[] invalidPathChars;

    static FileNameValidator()
    {
        char[] chArray = Path.GetInvalidPathChars();
        // The two extra slots sit at the end, after the copied platform characters.
        int length = chArray.Length + 2;
        invalidPathChars = new char[length];
        Array.Copy(chArray, 0, invalidPathChars, 0, chArray.Length);
        invalidPathChars[length - 1] = '*';
        invalidPathChars[length - 2] = '?';

        length = chArray.Length + 4;
        invalidFileNameChars = new char[length];
        Array.Copy(chArray, 0, invalidFileNameChars, 0, chArray.Length);
        invalidFileNameChars[length - 1] = ':';
        invalidFileNameChars[length - 2] = '\\';
        invalidFileNameChars[length - 3] = '*';
        invalidFileNameChars[length - 4] = '?';
    }

    public FileNameValidator()
    {
    }

    public FileNameValidator(string e)
    {
        SetTrimPrefix(e);
    }
}
