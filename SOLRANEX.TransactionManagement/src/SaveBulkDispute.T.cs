/*
 * Runs through TransformOperationBase with no validation override, so Execute alone stamps and
 * saves the disputes.
 */
using System;
using Common.Constants;
using Common.Message.TransactionMessages;
using Framework.Definitions.Transform;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TransactionManagement
{
    /// <summary>
    /// Saves every dispute its request carries.
    /// </summary>
    public class SaveBulkDispute<T, R> : TransformOperationBase<T, R>
        where T : SaveBulkDisputeReq, new()
        where R : SaveBulkDisputeRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            foreach (var dispute in requestParameter.Disputes)
            {
                // DateTime.Now, in local time, overwrites any CreateDate the caller sent.
                dispute.CreateDate = DateTime.Now;
                // Disputes are saved one by one, so an exception partway leaves the earlier ones
                // saved and Success unset.
                DisputeDBHelper.SaveDispute(dispute);
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
