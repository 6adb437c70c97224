/*
 * Names edge drawing styles; None is zero and the default value.
 */
namespace Utility.Drawing
{
    public enum EdgeStyle
    {
        None,
        Shadow,
        Inset,
        Outset,
        InnerBevel,
        OuterBevel
    }
}
