/*
 * Sorts AdvanceBase codes into two fixed groups, outs and advances, each held in an eight-entry
 * array. The extension checks do a linear Array.IndexOf scan, so a code in neither array answers
 * false to both checks.
 */
namespace BRIDEREN
{
    public static class AdvanceBaseUtils
    {
        public static readonly AdvanceBase[] AllOuts = {
            AdvanceBase.ABO,
            AdvanceBase.RBO,
            AdvanceBase.RTO,
            AdvanceBase.AO,
            AdvanceBase.CS,
			AdvanceBase.TUO,
			AdvanceBase.XBO,
            AdvanceBase.PK,
        };
        public static readonly AdvanceBase[] AllAdvances = {
            AdvanceBase.H,
            AdvanceBase.B,
            AdvanceBase.E,
			AdvanceBase.TE,
            AdvanceBase.SB,
            AdvanceBase.AB,
			AdvanceBase.TU,
			AdvanceBase.XB,
        };
        public static bool IsOut(this AdvanceBase code)
        {
            return System.Array.IndexOf(AllOuts, code) >= 0;
        }

        public static bool IsAdvance(this AdvanceBase code)
        {
            return System.Array.IndexOf(AllAdvances, code) >= 0;
        }
    }
}
