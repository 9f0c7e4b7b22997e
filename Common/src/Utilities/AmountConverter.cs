using System;

namespace SOLRANEX.Utilities
{
    public static class AmountConverter
    {
        /// <summary>
        /// An amount in the currency's minor unit (piasters, cents) in major units, e.g. 1050 with
        /// two decimal places is 10.50.
        /// </summary>
        public static decimal ConvertFromPiaster(decimal amount, int decimalPlaces)
        {
            return amount / (decimal)Math.Pow(10, decimalPlaces);
        }

        /// <summary>
        /// Rounds away from zero to the given number of decimal places, e.g. 10.001 to 10.01.
        /// </summary>
        public static decimal RoundUp(this decimal value, int decimalPlaces)
        {
            decimal factor = (decimal)Math.Pow(10, decimalPlaces);
            return Math.Sign(value) * Math.Ceiling(Math.Abs(value) * factor) / factor;
        }
    }
}
