using System.Drawing;
using System.Resources;

namespace sudoku.TelneRel.se.Properties
{
    /// <summary>
    /// The images of Resources.resx, by name.
    /// </summary>
    internal class Resources
    {
        static ResourceManager resourceMan = new ResourceManager("sudoku.TelneRel.se.Properties.Resources", typeof(Resources).Assembly);

        internal static Bitmap Users { get { return (Bitmap)resourceMan.GetObject("Users"); } }
        internal static Bitmap computer { get { return (Bitmap)resourceMan.GetObject("computer"); } }
    }
}
