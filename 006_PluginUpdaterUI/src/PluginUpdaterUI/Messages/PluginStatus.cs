namespace PluginUpdaterUI.Messages
{
    /// <summary>
    /// What happened to a plug-in, told by one tab to the others
    /// </summary>
    public enum PluginStatus
    {
        Installed,
        Updated,
        Deleted
    }
}
