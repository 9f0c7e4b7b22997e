// A namespace the operations import and use no type of.
namespace Framework.Definitions { }
