/*
 * Names two arrangement directions, numbered from one, so the enum's zero default matches neither.
 */
using System.ComponentModel.Design.Serialization;

namespace Utility.Forms
{
    internal enum ControlPositionTypes
    {
        Vertical = 1,
        Horizontal = 2
    }
}
