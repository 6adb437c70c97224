/*
 * Turns an exception and its chain of InnerException links into text. GetInnerMostMessage walks to
 * the end of the chain. HierarchyList and Hierarchy give one entry per link, outermost first.
 * FullHierarchy writes each link through AddHierarchy and puts "Inner " before every inner one,
 * and StackTraceHierarchy is a preset of it.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Utility
{
    internal static class ExceptionExtensions
    {
        public static string GetInnerMostMessage(this Exception ex, string messageIfNull = "")
        {
            // For A wrapping B wrapping C, the loop stops at C and returns C's message; a null ex
            // gives messageIfNull.
            if (ex == null) return messageIfNull;
            while (ex.InnerException != null) ex = ex.InnerException;
            return ex.Message;
        }

        public static string GetMessageSafe(this Exception ex, string messageIfNull)
        {
            return ex == null ? messageIfNull : ex.Message;
        }

        public static string GetMessageSafe(this Exception ex)
        {
            return GetMessageSafe(ex, string.Empty);
        }

        public static List<string> HierarchyList(this Exception ex, bool includeTypeName)
        {
            List<string> list = new List<string>();
            // ex must not be null, because the do-while reads it before any check, so the list
            // always holds at least one entry.
            do
            {
                if (includeTypeName) list.Add(ex.GetType().Name + ": " + ex.Message);
                else list.Add(ex.Message);
                ex = ex.InnerException;
            } while (ex != null);
            return list;
        }
        
        public static string FullHierarchy(this Exception ex)
        {
            return FullHierarchy(ex, false, true, true, true);
        }

        public static string FullHierarchy(this Exception ex, bool traceOnlyForParentException, bool includeTypes, bool includeMessages, bool includeStack)
        {
            var sb = new StringBuilder();
            if (ex == null) return string.Empty;
            // traceOnlyForParentException hides the type and message of the outermost exception
            // only; inner ones use the flags as given.
            AddHierarchy(ex, sb, includeTypes & !traceOnlyForParentException, includeMessages & !traceOnlyForParentException, includeStack);
            ex = ex.InnerException;
            while (ex != null)
            {
                sb.Append("\r\nInner ");
                AddHierarchy(ex, sb, includeTypes, includeMessages, includeStack);
                ex = ex.InnerException;
            }
            return sb.ToString();
        }

        private static void AddHierarchy(Exception ex, StringBuilder sb, bool includeTypes, bool includeMessages, bool includeStack)
        {
            // Type and message share a line because only the message uses AppendLine; with
            // messages off, the stack trace follows the type name on the same line.
            if (includeTypes) sb.Append(ex.GetType().Name + ": ");
            if (includeMessages) sb.AppendLine(ex.Message);
            if (includeStack) sb.AppendLine(ex.StackTrace);
        }

        public static string StackTraceHierarchy(this Exception ex)
        {
            // The outer exception gives just its stack trace; each inner one adds "Inner TypeName:
            // " and its stack trace, with no messages.
            return FullHierarchy(ex, true, true, false, true);
        }

        public static string Hierarchy(this Exception ex, bool includeTypeName, string joinStr)
        {
            List<string> list = new List<string>();
            do
            {
                if (includeTypeName) list.Add(ex.GetType().Name + ": " + ex.Message);
                else list.Add(ex.Message);
                ex = ex.InnerException;
            } while (ex != null);
            return string.Join(joinStr, list.ToArray());
        }
    }
}
