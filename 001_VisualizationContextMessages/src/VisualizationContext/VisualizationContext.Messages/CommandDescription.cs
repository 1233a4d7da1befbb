using System;
using System.Drawing;

namespace VisualizationContext.Messages
{
    /// <summary>
    ///   Used for display toolbar commands and context menu commands. 
    ///  contains name of the command , image of the command , description of the command , and unique id of the command.
    /// </summary>
    public sealed class CommandDescription
    {
        /// <summary>
        /// Arguments are stored as given with no checks, so text, description and image may be null
        /// and readers must allow for that.
        /// </summary>
        public CommandDescription(string text, string description, Image image, Guid commandUniqueId)
        {
            Description = description;
            Text = text;
            Image = image;
            CommandUniqueid = commandUniqueId;
        }

        public string Text { get; }
        public string Description { get; }

        public Image Image { get; }

        public Guid CommandUniqueid { get; }
    }
}
