namespace Read64bitRegistryFrom32bitApp
{
    /// <summary>
    /// Registry view flags OR'd into the access mask: KEY_WOW64_64KEY and KEY_WOW64_32KEY.
    /// </summary>
    public enum RegSAM
    {
        WOW64_64Key = 0x0100,
        WOW64_32Key = 0x0200
    }
}
