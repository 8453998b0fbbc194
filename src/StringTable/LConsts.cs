/// <summary>
/// Hidden strings of the string table under the constant-field spelling (LConsts._6462 is entry
/// 6462): each gives the same text as the table's lookup of that id.
/// </summary>
internal static class LConsts
{
    internal static readonly string _6462 = StringTable.StringTable.Get(6462);
    internal static readonly string _6500 = StringTable.StringTable.Get(6500);
    internal static readonly string _6542 = StringTable.StringTable.Get(6542);
    internal static readonly string _6622 = StringTable.StringTable.Get(6622);
    internal static readonly string _6686 = StringTable.StringTable.Get(6686);
    internal static readonly string _6694 = StringTable.StringTable.Get(6694);
    internal static readonly string _6700 = StringTable.StringTable.Get(6700);
    internal static readonly string _6718 = StringTable.StringTable.Get(6718);
}
