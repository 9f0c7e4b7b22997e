/*
 * Closes CheckTransferLogisticStatus over the CheckTransferLogisticReq and
 * CheckTransferLogisticRes message types.
 */
namespace Framework.Core
{
    public class CheckTransferLogisticStatus : CheckTransferLogisticStatus<Common.Message.MoMoPayManagement.CheckTransferLogisticReq,Common.Message.MoMoPayManagement.CheckTransferLogisticRes>
    {
    }
}
