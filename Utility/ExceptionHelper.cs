/*
 * Flattens an exception and its inner-exception chain into a list of messages, outermost first,
 * optionally prefixed with each type name; the string overload joins that list with the caller's
 * separator.
 */
using System;
using System.Collections.Generic;

namespace Utility
{
    public static class ExceptionHelper
    {
        public static List<string> GetAllMessages(Exception ex, bool includeTypeName)
        {
            List<string> msgs = new List<string>();
            // The do-while reads ex before any null check, so a null exception throws rather than
            // giving an empty list.
            do
            {
                if (includeTypeName)
                    msgs.Add(ex.GetType().Name + ": " + ex.Message);
                else
                    msgs.Add(ex.Message);
                ex = ex.InnerException;
            } while (ex != null);
            return msgs;
        }

        public static string GetAllMessages(Exception ex, bool includeTypeName, string joinStr)
        {
            return string.Join(joinStr, GetAllMessages(ex, includeTypeName).ToArray());
        }
    }
}
