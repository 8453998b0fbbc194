namespace Downloads2
{
    /// <summary>
    /// How downloads share the connections: the program's default, or each download on its own.
    /// </summary>
    public enum ConnectionMode
    {
        Shared,
        Independent
    }
}
