namespace StaticInfoPlugin
{
    /// <summary>
    /// Contract of the user's appearance-type selection script (compiled by RoslynHelper): returns the
    /// appearance type for the selected player, or an empty string for the default appearance.
    /// </summary>
    public interface IAppearanceTypeSelector
    {
        string GetAppearanceType(GameModel game);
    }
}
