namespace PluginUpdaterUI.Messages
{
    /// <summary>
    /// Sent by a tab to the other tabs' tokens when it has installed, updated or removed a plug-in
    /// </summary>
    public class PluginStatusChangedMessage
    {
        public PluginStatusChangedMessage(string id, PluginStatus newStatus)
        {
            Id = id;
            NewStatus = newStatus;
        }

        public string Id { get; }
        public PluginStatus NewStatus { get; }
    }
}
