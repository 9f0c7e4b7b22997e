/*
 * Builds one MoMo merchant's rows for the tests, in a fixed order. The account is saved first so
 * the merchant can point at Account.Id. The merchant comes next so its MerchantRefId can derive
 * the terminal's keys. Then AddTransaction adds one transaction. The public fields keep the saved
 * objects so tests can read their ids, and CallBack reloads a callback row by its Guid.
 */
using System;
using Common.DbPropertyLayer;
using SOLRANEX.DBHelper;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// A MoMo merchant of bank 1 (whose MoMo hosts the seed holds) with a terminal, a paid
    /// transaction of 100.00 (818) held until delivery, and its settlement after delivery.
    /// A MoMo number ending in 0 makes the MoMo stand-in fail the merchant's payments.
    /// </summary>
    public class MoMoData
    {
        public Merchant Merchant;
        public Terminal Terminal;
        public Transaction Transaction;
        public MomoPayAccount Account;
        public MomoPaySettelmentAfterDelivery Settlement;

        public MoMoData(string mobileNumber, bool master = false)
        {
            Account = new MomoPayAccount { MomoPayMobileNumber = mobileNumber, IsMaster = master };
            Db.Save<MomoPayAccount, long>(Account, "Id");
            // Random.Next's upper bound is exclusive, so MerchantId falls between 1 and
            // int.MaxValue - 1.
            Merchant = new Merchant { MerchantName = "Test " + mobileNumber, BankId = 1, CategoryCodeId = 5999, MomoPayAccountId = Account.Id, IsMoMoPay = true, MobileNumber = mobileNumber, MerchantId = new Random().Next(1, int.MaxValue) };
            Db.Save<Merchant, long>(Merchant, "MerchantRefId");
            // Both terminal keys derive from MerchantRefId: for MerchantRefId 42, NodeId is 100042
            // and TerminalId is 900042.
            Terminal = new Terminal { NodeId = (int)Merchant.MerchantRefId + 100000, TerminalId = 900000 + Merchant.MerchantRefId, MerchantRefId = Merchant.MerchantRefId, IsDefault = true, IsDigitalQR = true };
            // Both flags are written as literals in the SQL; only NodeId, TerminalId and
            // MerchantRefId are bound from the object.
            Db.Execute("INSERT INTO \"Terminal\" (\"NodeId\", \"TerminalId\", \"MerchantRefId\", \"IsDefault\", \"IsDigitalQR\") VALUES (@NodeId, @TerminalId, @MerchantRefId, true, true)", Terminal);
            Transaction = AddTransaction();
        }

        /// <summary>
        /// Another such transaction of the merchant (Settlement becomes its settlement).
        /// </summary>
        public Transaction AddTransaction()
        {
            // Amount 10000 is 100.00 in minor units, and the AMS entry's net of 9500 is what is
            // held for delivery.
            var transaction = new Transaction { MerchantRefId = Merchant.MerchantRefId, TerminalNodeId = Terminal.NodeId, Amount = 10000, CurrencyId = 818, URN = "URN-T", DateTime = DateTime.Now };
            // The AMS, status and settlement rows below all use transaction.ID, so the transaction
            // is saved first.
            TransactionDBHelper.SaveTransaction(transaction);
            AMSTransactionsDBHelper.SaveAMSTransaction(new AMSTransactions { TxnId = transaction.ID, Amount = 10000, NetAmount = 9500, MerchantRefID = Merchant.MerchantRefId, CreateDateTime = DateTime.Now, UpdateDateTime = DateTime.Now });
            MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(new MomoPayTransferAfterDeliveryStatus { TransactionId = transaction.ID, MerchantRefId = Merchant.MerchantRefId, NetAmount = 9500 });
            // Settlement is overwritten on each call, so it refers to the latest transaction: 9500
            // for delivery and 300 for logistic fees.
            Settlement = new MomoPaySettelmentAfterDelivery { TransactionId = transaction.ID, MerchantRefId = Merchant.MerchantRefId, DeliveryAmount = 9500, LogisticFeesAmount = 300, LogisticMobileNumber = "256772000002" };
            MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(Settlement);
            return transaction;
        }

        public static MomoPayCallBackRequest CallBack(Guid id)
        {
            return MomoPayCallBackRequestDBHelper.GetMomoPayCallBackRequest(id);
        }
    }
}
