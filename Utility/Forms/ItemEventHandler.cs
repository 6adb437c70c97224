/*
 * Signature for item events: the sender and an ItemEventArgs.
 */
namespace Utility.Forms
{
    public delegate void
	 ItemEventHandler(object sender, ItemEventArgs e);

}
