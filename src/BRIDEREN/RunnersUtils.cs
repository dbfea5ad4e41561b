/*
 * Converts base occupancy into the Runners flag set and answers questions about it: which bases
 * are taken, how many, and whether a runner is on second or third.
 */
using UnityEngine;

namespace BRIDEREN
{
    public static class RunnersUtils
    {
        public static Runners FromPaState( PaState paState )
        {
            return FromPaState( paState.IsRunnerExists( Runner.B1 ), paState.IsRunnerExists( Runner.B2 ), paState.IsRunnerExists( Runner.B3 ) );
        }

        public static Runners FromPaState( bool b1, bool b2, bool b3 )
        {
            // Each occupied base ORs in its own flag, so first and third give B_1 | B_3.
            Runners runners = Runners.NONE;
            if ( b1 )
            {
                runners |= Runners.B_1;
            }
            if ( b2 )
            {
                runners |= Runners.B_2;
            }
            if ( b3 )
            {
                runners |= Runners.B_3;
            }
            return runners;
        }

        public static bool IsRunnerExists( this Runners runners, Runner runner )
        {
            switch ( runner )
            {
                case Runner.B1: return ( runners & Runners.B_1 ) == Runners.B_1;
                case Runner.B2: return ( runners & Runners.B_2 ) == Runners.B_2;
                case Runner.B3: return ( runners & Runners.B_3 ) == Runners.B_3;
            }
            
            // Any Runner value other than B1, B2 or B3 counts as absent.
            return false;
        }

        public static int GetRunnerCount( this Runners runners )
        {
            // Adds one for each occupied base, giving 0 to 3.
            return ( runners.IsRunnerExists( Runner.B1 ) ? 1 : 0 ) + ( runners.IsRunnerExists( Runner.B2 ) ? 1 : 0 ) + ( runners.IsRunnerExists( Runner.B3 ) ? 1 : 0 );
        }

        public static bool IsRisp( this Runners runners )
        {
            return runners.IsRunnerExists( Runner.B2 ) || runners.IsRunnerExists( Runner.B3 );
        }

        public static Runners Add( this Runners runners, Runner runner )
        {
            // Rebuilds the set from three bools with the given base forced on. A base already
            // present returns the set unchanged, and a Runner outside B1 to B3 adds nothing.
            if ( runners.IsRunnerExists( runner ) )
            {
                return runners;
            }
            return RunnersUtils.FromPaState( runners.IsRunnerExists( Runner.B1 ) || runner == Runner.B1, runners.IsRunnerExists( Runner.B2 ) || runner == Runner.B2, runners.IsRunnerExists( Runner.B3 ) || runner == Runner.B3 );
        }
    }
}
