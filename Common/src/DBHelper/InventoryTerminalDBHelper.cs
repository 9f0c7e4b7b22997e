/*
 * Looks up an inventory terminal by node id, giving the first matching row or null when none
 * matches.
 */
using Common.DbPropertyLayer;

namespace SOLRANEX.DBHelper
{
    public static class InventoryTerminalDBHelper
    {
        public static InventoryTerminal GetInventoryTerminalByNodeId(int nodeId)
        {
            return Db.QueryFirst<InventoryTerminal>("SELECT * FROM \"InventoryTerminal\" WHERE \"NodeId\" = @nodeId", new { nodeId });
        }
    }
}
