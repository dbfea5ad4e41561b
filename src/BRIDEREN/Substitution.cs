/*
 * A substitution event: who comes in, and at which position and batting order. Two checks sort it
 * by position. A null position counts as neither kind. Pinch hitter and pinch runner are offense
 * changes. A pitcher change counts as neither, and every other position is a fielder change, so
 * the two checks are never both true.
 */
using Valvador.LitJson;

namespace BRIDEREN
{
    // 交代情報
    public class Substitution
    {
        [JsonProperty("pid")]
        public long				playerId;		// 交代になる player_id
        [JsonProperty("pos")]
        public IngamePosition?	position;		// 交代後の守備位置
        [JsonProperty("bo")]
        public int				battingOrder;	// 交代後の打者順

        public bool IsFielderSubstitution() //野手交代かどうか
        {
            if (position == null)
                return false;

            switch (position.Value)
            {
                case IngamePosition.PH: //代打
                case IngamePosition.PR: //代走
                case IngamePosition.P:  //投手交代
                    return false;
                default:
                    return true;
            }
        }
        
        public bool IsOffenseSubstitution() //攻撃面の代打、代走
        {
            if (position == null)
                return false;

            switch (position.Value)
            {
                case IngamePosition.PH: //代打
                case IngamePosition.PR: //代走
                    return true;
                default:
                    return false;
            }
        }
    }
}
