using System;
using Intermec.LocationService.Consumer;

namespace Intermec.LocationService.Consumer
{
    /// <summary>
    /// Provide general static utility.
    /// </summary>
    internal class LSUtility
    {
        /// <summary>
        /// Indicates whether the specified string only contains
        /// alphanumeric characters.
        /// </summary>
        /// <param name="inputStr">the specified input string.</param>
        /// <returns>
        /// true if the specified input string contains alphanumeric characters 
        /// only; otherwise, false.
        /// </returns>
        internal static bool IsAlphaNumeric(string inputStr)
        {
            // Empty input is false, which is what makes an empty region ID invalid.
            if (String.IsNullOrEmpty(inputStr)) return false;

            foreach (char c in inputStr)
            {
                // Char.IsLetter and Char.IsDigit follow Unicode categories, so letters such as 'é'
                // and non-ASCII decimal digits pass.
                if (!(Char.IsLetter(c) || Char.IsDigit(c))) return false;
            }
            
            return true;
        }

        /// <summary>
        /// Indicates whether the specified string only contains printable
        /// characters.
        /// </summary>
        /// <param name="inputStr">the specified input string.</param>
        /// <returns>
        /// true if the specified input string contains printable characters 
        /// only; otherwise, false.
        /// </returns>
        internal static bool IsPrintable(string inputStr)
        {
            if (String.IsNullOrEmpty(inputStr))
                return false;

            foreach (char c in inputStr)
            {
                // 0x20 (space) through 0x7E ('~') are accepted; control characters, DEL and
                // everything above ASCII are not.
                if (c < 0x20 || c > 0x7E)
                    return false;
            }

            return true;
        }
    }
}
