/*
 * Converts numbers and numeric text into strings of two-digit uppercase hex bytes. The float-based
 * methods write the four bytes of a single-precision value in the order BitConverter returns them,
 * which follows the machine's byte order. int16ToHex reverses the two bytes of a 16-bit value and
 * puts a space after each one.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Lorvanex.UI
{
  /// <summary>
  /// Subroutine for converting from real to hext FLOAT and INT
  /// </summary>
  public class BitConv
  {
    /// <summary>
    /// Convert int to hex of its float value
    /// </summary>
    public static string itohex(int i)
    {
      // The int is cast to float first, so the result is the IEEE bit pattern of the float value,
      // not of the integer. For example, 1 becomes 1.0f (0x3F800000) and gives "0000803F" on a
      // little-endian machine.
      byte[] bytes = BitConverter.GetBytes((float)i);
      StringBuilder HEX = new StringBuilder();
      foreach (byte b in bytes)
      {
        HEX.AppendFormat("{0:X2}", b);
      }
      return HEX.ToString();
    }

    /// <summary>
    /// Convert string to hex
    /// </summary>
    public string StrToHex(string s)
    {
      // The current culture's decimal separator decides which way separators are swapped, so "1.5"
      // and "1,5" both parse as one and a half.
      var sep = Convert.ToString(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
      if (s != null)
        switch (sep)
        {
          case ",":
            {
              s = s.Replace(".", ",");
              break;
            }
          case ".":
            {
              s = s.Replace(",", ".");
              break;
            }
        }

      // If s is null or does not parse, f stays 0, the exception is swallowed, and the result is
      // "00000000".
      float f = 0;
      try
      {
        if (s != null)
        {
          // Removes every character except digits, '.', ',' and '-'. For example, "12.5 V" becomes
          // "12.5".
          s = Regex.Replace(s, "[^\\.\\,\\-0-9]", "");
          f = Convert.ToSingle(s, CultureInfo.CurrentCulture);
        }
      }
      catch (Exception)
      {
      }
      byte[] bytes = BitConverter.GetBytes(f);

      var HEX = new StringBuilder();
      foreach (var b in bytes)
      {
        HEX.AppendFormat("{0:X2}", b);
      }
      return HEX.ToString();
    }

    /// <summary>
    /// Convert float to hex
    /// </summary>
    public string FloatToHex(float f)
    {
      byte[] bytes = BitConverter.GetBytes(f);
      var HEX = new StringBuilder();
      foreach (var b in bytes)
      {
        HEX.AppendFormat("{0:X2}", b);
      }
      return HEX.ToString();
    }

    public string int16ToHex(int i)
    {
      byte[] bytes = BitConverter.GetBytes((Int16)i);
      // On a little-endian machine the reversal puts the high byte first. For example, 258 gives
      // "01 02 ", with a trailing space.
      Array.Reverse(bytes);
      var HEX = new StringBuilder();
      foreach (var b in bytes)
      {
        HEX.AppendFormat("{0:X2} ", b);
      }
      return HEX.ToString();
    }
  }
}
