/*
 * Holds reference lists from the database behind one shared instance. Each list property runs its
 * SELECT the first time it is read and afterwards returns the same list.
 */
using System.Collections.Generic;
using Common.DbPropertyLayer;
using SOLRANEX.DBHelper;

namespace Framework.Manager
{
    /// <summary>
    /// Lookup lists read from the database on first use and kept for the life of the process.
    /// </summary>
    public class CacheManager
    {
        private static CacheManager _instance;
        private List<Currency> _currencyList;
        private List<State> _stateList;
        private List<Country> _countryList;
        private List<TransactionResponse> _transactionResponseList;

        public static CacheManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CacheManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The list comes back as stored, so a change a caller makes to it shows up to every later
        /// reader.
        /// </summary>
        public List<Currency> CurrencyList => _currencyList ?? (_currencyList = Db.Query<Currency>("SELECT * FROM \"Currency\""));
        public List<State> StateList => _stateList ?? (_stateList = Db.Query<State>("SELECT * FROM \"State\""));
        public List<Country> CountryList => _countryList ?? (_countryList = Db.Query<Country>("SELECT * FROM \"Country\""));
        /// <summary>
        /// Unlike the lists above, this is not cached and queries the table on every call, with
        /// bankId passed as a parameter.
        /// </summary>
        public BankConfiguration GetBankConfiguration(long bankId)
        {
            return Db.QueryFirst<BankConfiguration>("SELECT * FROM \"BankConfiguration\" WHERE \"BankId\" = @bankId", new { bankId });
        }

        public List<TransactionResponse> TransactionResponseList => _transactionResponseList ?? (_transactionResponseList = Db.Query<TransactionResponse>("SELECT * FROM \"TransactionResponse\""));
    }
}
