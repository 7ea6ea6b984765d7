/*
 * Converts between text and numbers in the invariant culture, so results do not change with the
 * machine's locale; the two parsers give 0 instead of throwing when the text holds no number.
 */
using System;
using System.Globalization;

namespace LANNOTRA
{
    public static class Utility
    {
        // Invariant text to float; 0 when no number
        public static float Str2Float(string text)
        {
            float value;
            float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }

        // Always signed: Float2Str(0.16f, 1, 2) is "+0.16"
        public static string Float2Str(float value, int intDigits, int decDigits)
        {
            string digits = new string('0', intDigits) + "." + new string('0', decDigits);
            // The first format section also covers zero, so zero shows as "+0.00"; intDigits pads
            // with zeros, so Float2Str(5f, 2, 2) is "+05.00".
            return value.ToString("+" + digits + ";-" + digits, CultureInfo.InvariantCulture);
        }

        // The digits of the version: "A2.10" is 210
        public static int ToFirmware(string version)
        {
            int firmware;
            // Every digit in the text counts, wherever it stands: "1.2.3" gives 123, and text with
            // no digits or too many for an int gives 0.
            int.TryParse(new string(Array.FindAll(version.ToCharArray(), char.IsDigit)), out firmware);
            return firmware;
        }
    }
}
