/*
 * Exposes an item's indent depth and whether it is a header.
 */
namespace Utility.Forms
{
	public interface ICategoryItem
	{
		int IndentLevel { get; }
		bool IsHeader { get; }
	}
}
