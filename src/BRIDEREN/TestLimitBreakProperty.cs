/*
 * Holds a grade, gold and ticket costs, and an effect value.
 */
namespace BRIDEREN {

    public class TestLimitBreakProperty {
        public PlayerGrade grade;
        public int costGold;
        public int costTicket;
        public int effect;
    }
}
