using System;
using Framework.Core;

namespace SOLRANEX.Services.PayLink
{
    public abstract class SOLRANEXServiceBase
    {
        /// <summary>
        /// Creates the operation and runs it on the request.
        /// </summary>
        protected TRes ExecuteOperation<TOperation, TReq, TRes>(TReq request)
            where TOperation : SOLRANEXOperationBase<TReq, TRes>, new()
        {
            return new TOperation().ExecuteOperation(request);
        }
    }

    /// <summary>
    /// The web application: its start is the program's start.
    /// </summary>
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            FrameworkStartup.Start();
        }
    }
}
