using System.Linq;
using Framework.Manager;

namespace SOLRANEX.Utilities
{
    public static class CurrencyManagement
    {
        /// <summary>
        /// The number of decimal places of the currency's minor unit.
        /// </summary>
        public static int GetDecimalFraction(int currencyId)
        {
            return CacheManager.Instance.CurrencyList.First(c => c.Id == currencyId).DecimalPlace;
        }
    }
}
