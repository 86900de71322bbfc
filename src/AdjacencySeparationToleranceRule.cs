/*
 * Checks text typed for the adjacency separation tolerance. A value that is not a string, or is
 * null or empty, fails with "Invalid Number", and so does text that will not parse as a float in
 * the current culture. A parsed number outside 0.001 to 2.0 fails with a range message that uses
 * the culture's decimal separator, and anything else passes.
 */
using System;
using System.Windows.Controls;

using System.Globalization;

namespace WpfUtils
{
    class AdjacencySeparationToleranceRule : ValidationRule
    {
        public override ValidationResult Validate(
            object value, CultureInfo cultureInfo)
        {
            string s = value as string;
            if (string.IsNullOrEmpty(s))
            {
                return new ValidationResult(false, "Invalid Number");
            }
            float f;
            try
            {
                f = Convert.ToSingle(s, CultureInfo.CurrentCulture);
            }
            catch
            {
                return new ValidationResult(false, "Invalid Number");
            }
            // Both bounds are inclusive, so 2.0 passes and 2.5 fails. The float is widened to
            // double before it is compared with the literals.
            if (f < 0.001 || f > 2.0)
            {
                string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                return new ValidationResult(false, "Out of range: 0" + decimalSeparator + "001 <= num <= 2" + decimalSeparator + "000");
            }
            return ValidationResult.ValidResult;
        }
    }
}
