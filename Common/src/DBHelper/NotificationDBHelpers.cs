/*
 * Single-row reads for a country by id and a QR order by TxnId, and a save of a QR order keyed by
 * its TxnId string, which it returns.
 */
using Common.DbPropertyLayer;

namespace SOLRANEX.DBHelper
{
    public static class CountryDBHelper
    {
        public static Country GetCountry(int? id)
        {
            return Db.QueryFirst<Country>("SELECT * FROM \"Country\" WHERE \"Id\" = @id", new { id });
        }
    }

    public static class QROrderDBHelper
    {
        public static QROrder GetQROrder(string txnId)
        {
            return Db.QueryFirst<QROrder>("SELECT * FROM \"QROrder\" WHERE \"TxnId\" = @txnId", new { txnId });
        }

        public static string SaveQROrder(QROrder order)
        {
            // A set TxnId updates its row, or inserts one with that TxnId when no row matches.
            return Db.Save<QROrder, string>(order, "TxnId");
        }
    }
}
