// Stand-in for Jalmenex.ExternalInterfaces.Properties.Resources, the IDE's shared images and texts
// (not in the project): the command images are blank 16x16 placeholders, the warning icon is the system's.
using System.Drawing;

namespace Jalmenex.ExternalInterfaces.Properties
{
    public static class Resources
    {
        public static Image AddVar_16 => new Bitmap(16, 16);

        public static Image Delete_16 => new Bitmap(16, 16);

        public static Icon warning_2099 => SystemIcons.Warning;

        public static string EmptyVariable => "<не задана>";
    }
}
