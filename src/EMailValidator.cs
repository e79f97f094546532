/*
 * Checks the format of an e-mail address with one regular expression.
 */
using System.Text.RegularExpressions;
using System;

namespace DrateRia
{
  /// <summary>
  /// Email address validator.
  /// </summary>
  internal static class EMailValidator
  {

    /// <summary>
    /// Checks if text is a valid email address.
    /// </summary>
    /// <param name="inputEmail">Email to validate.</param>
    /// <returns>True when valid email address.</returns>
    public static bool  IsEmail(string inputEmail)
    {
        // Null or empty input is rejected before the pattern runs.
        if (String.IsNullOrEmpty(inputEmail))
            return false;

      // The local part allows letters, digits, underscore, hyphen, plus and dot. The domain is
      // either dotted labels or a bracketed dotted number prefix, and it ends in 2 or more letters
      // or 1 to 3 digits.
      string strRegex = @"^([a-zA-Z0-9_\-\.\+]+)@((\[[0-9]{1,3}" +
                        @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\." +
                        @")+))([a-zA-Z]{2,}|[0-9]{1,3})(\]?)$";
      Regex re = new Regex(strRegex);
      return (re.IsMatch(inputEmail));
    }
  }
}
