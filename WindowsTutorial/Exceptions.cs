/*
 * Defines the exception for rectangle items that cannot be built, and a factory that turns an
 * arbitrary object into a RectItem subtype by testing its runtime type. A null item gives
 * NamedRect.Nowhere only when the caller asks for it, and otherwise throws ArgumentNullException.
 * A type with no matching branch raises RectItemException carrying the type's name.
 */
using System;
using WindowsTutorial;
using System.Runtime.Serialization;

namespace WindowsTutorial
{
    [global::System.Serializable]
    public class RectItemException : Exception
    {
        #region constructors

        public RectItemException() { }
        public RectItemException(string message) : base(message) { }
        public RectItemException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// The protected serialization constructor pairs with the Serializable attribute so that
        /// instances can be restored by formatter-based serialization.
        /// </summary>
        protected RectItemException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context)
        { }

        #endregion
    }
}

namespace WindowsTutorial
{
    internal static class RectItemFactory
    {
        /// <summary>
        /// Type tests run top to bottom, so an object matching several branches takes the first
        /// one; a Rectangle arrives boxed and is unboxed into a StaticRect.
        /// </summary>
        public static RectItem Create(object item, bool returnEmptyIfNull = false)
        {
            if (item == null)
            {
                if (returnEmptyIfNull)
                    return NamedRect.Nowhere;
                throw new ArgumentNullException("RectItem cannot be created for a null item.");
            }
            else if (item is NamedRectType)
                return Create((NamedRectType)item);
            else if (item is ManagedWinapi.Windows.SystemWindow)
                return new WindowRect(item as ManagedWinapi.Windows.SystemWindow);
            else if (item is Utility.Accessibility.AccessItem)
                return new UiElementRect(item as Utility.Accessibility.AccessItem);
            else if (item is ManagedWinapi.Windows.SystemMenuItem)
                return new MenuItemRect(item as ManagedWinapi.Windows.SystemMenuItem);
            else if (item is System.Drawing.Rectangle)
                return new StaticRect((System.Drawing.Rectangle)item);
            else
                throw new RectItemException(Utility.StringExtensions.Fmt("RectItem cannot be created for the specified item. ({0})", item.GetType().Name));
        }

        /// <summary>
        /// The object overload routes NamedRectType values here, so both paths produce a NamedRect.
        /// </summary>
        public static RectItem Create(NamedRectType type)
        {
            return new NamedRect(type);
        }

        public static RectItem CreateFromError(Exception ex)
        {
            return new ErrorRectItem(ex);
        }
    }
}
