namespace SOLRANEX.TransactionManagement
{
    /// <summary>
    /// The merchants' account service that ManualSettlement holds; it calls none of its members.
    /// </summary>
    public class AMSService
    {
    }
}
