/// <summary>
/// Asset paths, texture cache keys and hint texts of the team-select screen. Like the strings
/// LocalizedText reads, their text is not part of this source, so each member is declared without
/// a value of its own.
/// </summary>
public static class UberStrings
{
    public static readonly string CoopSignMatString;
    public static readonly string ScreenBackgroundPath;
    public static readonly string PlankWoodPath;
    public static readonly string NineGrassPath;
    public static readonly string CharacterSelectWindowInnerPath;
    public static readonly string CharacterSelectOverlayPath;
    public static readonly string CharacterSelectLockedPath;
    public static readonly string CharacterSelectEnemyPath;
    public static readonly string ControllerOneIcon;
    public static readonly string ControllerTwoIcon;
    public static readonly string ControllerThreeIcon;
    public static readonly string ControllerFourIcon;
    public static readonly string SelectionRingIcon;
    public static readonly string CharacterSelectHint1;
    public static readonly string CharacterSelectHint2;
    public static readonly string CharacterSelectHint3;
    public static readonly string CharacterSelectHint4;
}
