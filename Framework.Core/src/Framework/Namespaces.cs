// Namespaces the operations import and use no type of.
namespace Framework.Definitions { }
namespace Framework.Definitions.ReversalManagement { }
namespace Framework.Definitions.Transform { }
namespace Common.Message.QueryMessages { }
namespace Common.Message.BankMessages.MomoPay { }
namespace Common.Constants.UserRoleWithMessage { }
