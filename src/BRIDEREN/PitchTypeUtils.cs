/*
 * Extension methods on PitchType that classify a pitch and give its break direction for a pitching
 * hand. IsFastball returns true for exactly eight listed types, and GetDirection maps each listed
 * type to one of six directions. Types that break sideways are mirrored by hand. Any hand other
 * than PitchHand.RIGHT takes the second branch of each conditional. The UP, DOWN, LEFT, RIGHT,
 * LEFT_UP and RIGHT_UP results come only from these switches, so a new PitchType needs a case in
 * both methods.
 */
namespace BRIDEREN
{
    public static class PitchTypeUtils
    {
        /// <summary>
        /// True for the eight fastball-family cases listed; every other type, including any added
        /// later, returns false.
        /// </summary>
        public static bool IsFastball(this PitchType type)
        {
            switch (type)
            {
                case PitchType.FASTBALL:
                case PitchType.TWO_SEAMER:
                case PitchType.CUTTER:
                case PitchType.SINKER:
                case PitchType.SHUUTO:
                case PitchType.H_SHUUTO:
                case PitchType.H_SINKER:
                case PitchType.V_TWO_SEAMER:
                    return true;

                default:
                    return false;
            }
        }

        public static PitchTypeDirection GetDirection(this PitchType type, PitchHand hand)
        {
            // UP is the default, so any type not named below, such as a new enum value, reports
            // UP.
            PitchTypeDirection result = PitchTypeDirection.UP;
            switch (type)
            {
                case PitchType.FASTBALL:
                case PitchType.TWO_SEAMER:
                case PitchType.V_TWO_SEAMER:
                    result = PitchTypeDirection.UP;
                    break;

                case PitchType.SINKER:
                case PitchType.H_SINKER:
                case PitchType.SCREWBALL:
                case PitchType.H_SCREWBALL:
                case PitchType.CIRCLE_CHANGEUP:
                    // The sinker, screwball and circle-changeup group breaks LEFT for a right hand
                    // and RIGHT otherwise.
                    result = ((hand != PitchHand.RIGHT) ? PitchTypeDirection.RIGHT : PitchTypeDirection.LEFT);
                    break;

                case PitchType.SHUUTO:
                case PitchType.H_SHUUTO:
                    // The shuuto types break LEFT_UP for a right hand, the same way as the sinker
                    // group but rising.
                    result = ((hand != PitchHand.RIGHT) ? PitchTypeDirection.RIGHT_UP : PitchTypeDirection.LEFT_UP);
                    break;

                case PitchType.SLIDER:
                case PitchType.H_SLIDER:
                case PitchType.CUTTER:
                    // The slider group mirrors the shuuto group: RIGHT_UP for a right hand and
                    // LEFT_UP otherwise.
                    result = ((hand != PitchHand.RIGHT) ? PitchTypeDirection.LEFT_UP : PitchTypeDirection.RIGHT_UP);
                    break;

                case PitchType.CURVEBALL:
                case PitchType.KNUCKLE_CURVE:
                case PitchType.SLOW_CURVE:
                case PitchType.D_CURVE:
                    // The curves break RIGHT for a right hand and LEFT otherwise.
                    result = ((hand != PitchHand.RIGHT) ? PitchTypeDirection.LEFT : PitchTypeDirection.RIGHT);
                    break;

                case PitchType.CHANGEUP:
                case PitchType.FORKBALL:
                case PitchType.KNUCKLEBALL:
                case PitchType.PALMBALL:
                case PitchType.V_SLIDER:
                case PitchType.SPLITTER:
                    // The drop pitches break DOWN whatever the hand.
                    result = PitchTypeDirection.DOWN;
                    break;
            }
            return result;
        }
    }
}
