/*
 * Empty abstract bases that mark message types exchanged with external hosts; IsoMessage derives
 * from ExternalResponseBase.
 */
namespace Common.Message.IntegrationMessages
{
    public abstract class ExternalRequestBase
    {
    }

    public abstract class ExternalResponseBase
    {
    }

    public abstract class ExternalUPGRequestBase
    {
    }

    public abstract class ExternalUPGResponseBase
    {
    }
}
