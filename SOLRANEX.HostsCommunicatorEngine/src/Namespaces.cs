// Namespaces the communicators import and use no type of.
namespace Framework.Definitions { }
namespace Common.DALEntities { }
namespace Common.Message.IntegrationMessages.MW { }
namespace Common.Message { }
