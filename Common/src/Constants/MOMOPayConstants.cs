/*
 * Integer codes for the kinds of MoMo call, held as int constants so they compare with int values
 * without a cast; the codes run 1 to 7 and then jump to 10.
 */
namespace Common.Constants
{
    public static class MOMOPayConstants
    {
        /// <summary>
        /// The calls the MoMo communicator makes.
        /// </summary>
        public static class MOMOPayTransactionType
        {
            public const int RequestToPayMerchant = 1;
            public const int Transfer = 2;
            public const int CheckTransferDetails = 3;
            public const int Authorize_Merchant_for_Refund = 4;
            public const int APIAuthorize = 5;
            public const int GetPasswordResetStatus = 6;
            public const int GetAccountHolderInfo = 7;
            public const int GetR2PStatus = 10;
        }
    }
}
