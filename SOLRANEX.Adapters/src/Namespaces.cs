// A namespace the adapters import and use no type of.
namespace Common.Message.IntegrationMessages.UPG { }
