using System;
using System.Text.RegularExpressions;
using System.Text;
using System.Threading;

namespace Lorvanex.UI.Helpers
{
    /// <summary>
    /// Manage Gas Register Values to Provide Consistent Precision and Resultant Conversions.  Provides formatted values for Display especially at the High Flow Levels.
    /// </summary>
    public static class RegisterValueConverter
    {
        /// <summary>
        /// Gets the totalizer value from Gas specified input values.
        /// </summary>
        public static string GetTotalizerValue(float number, float numberOfMilions)
        {
            // Assumes the culture's decimal separator is a single character; Convert.ToChar throws
            // on a longer string.
            var separator = ((Convert.ToChar(Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator)));

            var te = numberOfMilions;
            var t = number;
            // The millions part is printed with group separators and no decimals, so 12 becomes
            // "12" and 1234 becomes "1,234" under an English culture.
            var posiciones = te.ToString("n0");
            // Nine significant digits keep full float precision; very large or very small values
            // come out in exponent form with an "E".
            var valor = t.ToString("g9");
            if (valor.Contains("E") || posiciones.Contains("E"))
            {
                // With no millions part, an exponent-form remainder is rewritten with up to six
                // decimals so no "E" reaches the display.
                if (te <= 0)
                {
                    return t.ToString("0.######");
                }

                else {

                    // Both branches return the same text, so the separator position does not
                    // change the result.
                    var index = valor.IndexOf(separator);
                    if (index >= 0 && index <= 6)
                    {
                        // The remainder is padded to six integer digits so it lines up under the
                        // millions, e.g. 12 and 345.5 give "12000345.5".
                        return posiciones + t.ToString("000000.#####");
                    }
                    else
                    {
                        return posiciones + t.ToString("000000.#####");
                    }

                }

            }
            else
            {
                // With no millions part the nine-digit remainder is shown as is.
                if (te <= 0) return valor;

                else
                {

                    var index = valor.IndexOf(separator);
                    if (index >= 0 && index <= 6)
                    {
                        return posiciones + t.ToString("000000.#####");
                    }
                    else
                    {
                        return posiciones + t.ToString("000000.#####");
                    }

                }

            }
        }

        /// <summary>
        /// Gets the FGM serial number used for device characterization.
        /// </summary>
        /// <param name="arr">The arr.</param>
        /// <param name="index">The index.</param>
        public static string GetFGMSerialNumberFromArray(byte[] arr, int index = 3)
        {
            string result = null;
            try
            {
                // Two four-byte floats from index need at least thirteen bytes at the default
                // index of 3; a larger index that runs past the end is swallowed by the catch and
                // yields null.
                if (arr.Length >= 13)
                {
                    var x = BitConverter.ToSingle(arr, index);
                    var y = BitConverter.ToSingle(arr, index + 4);
                    // Each half is zero-padded to four digits, so 12 and 345 give "0012-0345".
                    result = x.ToString("0000") + "-" + y.ToString("0000");
                }
            }
            catch (Exception) { }
            return result;
        }

        /// <summary>
        /// Gets the FGM tag number used for device characterization.
        /// </summary>
        /// <param name="arr">The arr.</param>
        /// <param name="index">The index.</param>
        public static string GetFGMTagNumberFromArray(byte[] arr, int index = 3)
        {
            var result = "n/a";
            try
            {
                if (arr.Length >= 25)
                {
                    // Reads a fixed twenty-byte field and strips NUL padding; short or null arrays
                    // return "n/a".
                    result = Regex.Replace(Encoding.UTF8.GetString(arr, index, 20), @"[\0]", "");
                }
            }
            catch (Exception) { }
            return result;
        }

        /// <summary>
        /// Gets the company used for device characterization.
        /// </summary>
        /// <param name="arr">The arr.</param>
        /// <param name="index">The index.</param>
        public static string GetCompanyFromArray(byte[] arr, int index = 3)
        {
            var result = "n/a";
            try
            {
                if (arr.Length >= 25)
                {
                    result = Regex.Replace(Encoding.UTF8.GetString(arr, index, 20), @"[\0]", "");
                }
            }
            catch (Exception) { }
            return result;
        }
        /// <summary>
        /// Gets the description of the installation from the specified array.
        /// </summary>
        /// <param name="arr">The arr.</param>
        /// <param name="index">The index.</param>
        public static string GetDescriptionFromArray(byte[] arr, int index = 3)
        {
            var result = "n/a";
            try
            {
                if (arr.Length >= 25)
                {
                    result = Regex.Replace(Encoding.UTF8.GetString(arr, index, 20), @"[\0]", "");
                }
            }
            catch (Exception) { }
            return result;
        }

        /// <summary>
        /// Gets the installation description from the specified array..
        /// </summary>
        /// <param name="arr">The arr.</param>
        /// <param name="index">The index.</param>
        public static string GetInstallationFromArray(byte[] arr, int index = 3)
        {
            var result = "n/a";
            try
            {
                if (arr.Length >= 37)
                {
                    // This field is thirty-two bytes, so it needs thirty-seven bytes at the
                    // default index.
                    result = Regex.Replace(Encoding.UTF8.GetString(arr, index, 32), @"[\0]", "");
                }
            }
            catch (Exception) { }
            return result;
        }
    }
}
