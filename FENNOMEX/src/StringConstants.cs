/// <summary>
/// Menu texts. Like the strings LocalizedText reads, their text is not part of this source, so
/// each member is declared without a value of its own.
/// </summary>
public static class StringConstants
{
    public static readonly string CharacterSelect;
}
