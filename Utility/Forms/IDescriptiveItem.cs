using System.ComponentModel;
using System.Drawing;

namespace Utility.Forms
{
    /// <summary>
    /// Exposes an item's read-only title, name, description, enabled state and Image.
    /// </summary>
    public interface IDescriptiveItem
    {
        string Title { get; }
        string Name { get; }
        string Description { get; }
        bool Enabled { get; }
        Image Image { get; }
    }
}
