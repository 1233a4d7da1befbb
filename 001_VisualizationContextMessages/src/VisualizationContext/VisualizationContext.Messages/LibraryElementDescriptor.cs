/*
 * Holds one library entry's images and text plus an ICloneable prototype. Nothing is copied or
 * checked, so every reader shares the same prototype instance.
 */
using System;
using System.Drawing;

namespace VisualizationContext.Messages
{
    /// <summary>
    ///   Each node in library panel has the image , title ,description, and a prototype to clone.
    /// </summary>
    public sealed class LibraryElementDescriptor
    {
        public LibraryElementDescriptor(
            Image iconImage, Image thumbnailImage, 
            string libraryELementTitle,  string libraryElementDescription, ICloneable prototype)
        {
            IconImage = iconImage;
            ThumbnailImage = thumbnailImage;
            LibraryELementTitle = libraryELementTitle;
            LibraryElementDescription = libraryElementDescription;
            Prototype = prototype;
        }

        public Image IconImage { get; }

        public Image ThumbnailImage { get; }

        public string LibraryELementTitle { get; }

        public string LibraryElementDescription { get; }

        /// <summary>
        /// ICloneable leaves deep versus shallow copying to the implementing type, so copy depth
        /// depends on what was passed in.
        /// </summary>
        public ICloneable Prototype { get; }
    }
}
