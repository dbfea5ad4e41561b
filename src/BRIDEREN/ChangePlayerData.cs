/*
 * Holds one lineup order slot together with the players before and after a change.
 */
using DataTable;

namespace BRIDEREN
{
    public class ChangePlayerData
    {
        public LineupOrder lineupOrder;
        public LineupPlayer beforePlayer;
        public LineupPlayer afterPlayer;
    }
}
