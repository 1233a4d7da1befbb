using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace VisualizationContext.Messages
{
    /// <summary>
    ///  Each node in library panel is a group ,and it has a image ,title ,and child nodes.
    /// </summary>
    public sealed class LibraryGroupDescriptor
    {
        /// <summary>
        /// Children is copied with ToList, so a null sequence throws ArgumentNullException, while
        /// the name and both images may be null.
        /// </summary>
        public LibraryGroupDescriptor(string name, Image image, Image smallImage, IEnumerable<LibraryElementDescriptor> children)
        {
            Name = name;
            Image = image;
            SmallImage = smallImage;
            Children = children.ToList();
        }

        public string Name { get; }
        public Image Image { get; }
        public Image SmallImage { get; }
        public List<LibraryElementDescriptor> Children { get; }
    }
}
