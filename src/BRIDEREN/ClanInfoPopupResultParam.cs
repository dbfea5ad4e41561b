/*
 * Holds the ClanTop data and the result state of a clan info popup.
 */
namespace BRIDEREN
{
    public class ClanInfoPopupResultParam
    {
        public ClanTop clanTop;
        public ClanInfoPopupResultState state;
    }
}
