/*
 * Pairs the league top snapshot with an event banner.
 */
using Valvador.LitJson;

namespace BRIDEREN
{
    public class OfficialLeagueTopRespone
    {
        public OfficialLeagueTop top;

        public EventBanner banner;
    }

}
