/*
 * Declares combinable string-segment options and rounding modes, some of which share values.
 */
using System;

namespace Utility
{   
#pragma warning disable 1591
    /// <summary>
    /// Each option is its own bit, so options can be combined; IncludeStart | IncludeEnd gives
    /// 0x03.
    /// </summary>
    [Flags]
    internal enum StringSegmentOptions
    {
        None = 0x00,

        /// <summary>
        /// Includes start index text
        /// </summary>
        IncludeStart = 0x01,

        /// <summary>
        /// Includes end text
        /// </summary>
        IncludeEnd = 0x02,

        ReturnNullIfStartNotFound = 0x10,

        ReturnNullIfEndNotFound = 0x20,

        ContinueIfStartNotFound = 0x40,

        ContinueIfEndNotFound = 0x80,
    } 
   internal enum RoundMethod
    {
        Round,       
        RoundEven,      
        Floor, 
        Ceiling,      
        Truncate,        
        Augment,    
        /// <summary>
        /// Aliases share values, so AwayFromZero equals Augment and TowardZero equals Truncate.
        /// </summary>
        AwayFromZero = Augment,
        TowardZero = Truncate
    }
#pragma warning restore 1591
}
