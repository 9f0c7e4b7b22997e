/*
 * Fixes the order of TransformOperationBase: create a response, validate, then execute, with
 * profile set by the caller beforehand if needed.
 */
using Common.DbPropertyLayer;
using Framework.Core;

namespace Framework.Definitions.Transform
{
    /// <summary>
    /// A back-office operation of the calling user (profile): ValidateRequest, then Execute
    /// fills the response.
    /// </summary>
    public abstract class TransformOperationBase<T, R> : SOLRANEXOperationBase<T, R>
        where R : new()
    {
        public UserProfile profile { get; set; }

        public override R ExecuteOperation(T requestParameter)
        {
            // The new() constraint on R is what allows the empty response to be created here.
            var responseParameter = new R();
            // An exception from validation stops the call before Execute runs, and no response is
            // returned.
            ValidateRequest(requestParameter);
            Execute(requestParameter, responseParameter);
            return responseParameter;
        }

        protected virtual void ValidateRequest(T requestParameter)
        {
        }

        protected virtual void Execute(T requestParameter, R responseParameter)
        {
            // A subclass must override Execute, or every call ends here.
            throw new System.NotImplementedException();
        }
    }
}
