/*
 * Classifies the last pitch of a plate appearance as a PitchResult and gives predicates that group
 * PitchResult values for display and logic.
 */
namespace BRIDEREN
{
  public static class PitchResultUtils
  {
    /// <summary>
    /// Returns null when no pitch was recorded, and treats missing batting as no swing. Walk and
    /// hit-by-pitch codes map directly, and strikeouts split by swing kind. With code NONE, a take
    /// is a looking strike or a ball by pitch location; every other code counts as put in play,
    /// bunt or normal.
    /// </summary>
    public static PitchResult? GetPitchResult(PaResult result)
    {
      if(result.pitching == null || result.pitching.pitch == null)
      {
        return null;
      }

      Swing swing = result.batting == null ? Swing.NONE : result.batting.swing;
      switch(result.code)
      {
        case PaResultCode.HBP: return PitchResult.HBP;
        case PaResultCode.BB: return PitchResult.B;
        case PaResultCode.IBB: return PitchResult.INTENTIONAL_B;
        case PaResultCode.SO:
        case PaResultCode.U3K:

          switch(swing)
          {
            case Swing.BUNT: return PitchResult.BUNT_MISS;
            case Swing.NORMAL: return PitchResult.SWINGING_S;
            default: return PitchResult.LOOKING_S;
          }

        case PaResultCode.NONE:

          switch(swing)
          {
            case Swing.BUNT: return PitchResult.BUNT_MISS;
            case Swing.NORMAL: return PitchResult.SWINGING_S;
            default: return PitchLocationUtils.IsStrike(result.pitching.pitch.location) ? PitchResult.LOOKING_S : PitchResult.B;
          }
      }

      return swing == Swing.BUNT ? PitchResult.BUNT_INPLAY : PitchResult.INPLAY;
    }

    public static bool IsBatted(this PitchResult code)
    {
      return (code.IsFoul() || code.IsInplay());
    }

    /// <summary>
    /// True for any pitch not fouled, not put in play and not hit-by-pitch, such as B or LOOKING_S.
    /// </summary>
    public static bool IsCatchedByCatcher(this PitchResult code)
    {
      return !code.IsBatted() && code != PitchResult.HBP;
    }

    public static bool IsFoul(this PitchResult code)
    {
      return (code == PitchResult.G_FOUL || code == PitchResult.F_FOUL || code == PitchResult.BUNT_FOUL);
    }

    public static bool IsBunt(this PitchResult code)
    {
      return (code == PitchResult.BUNT_MISS || code == PitchResult.BUNT_FOUL || code == PitchResult.BUNT_B || code == PitchResult.BUNT_LOOKING_S || code == PitchResult.BUNT_INPLAY);
    }

    /// <summary>
    /// Groups every kind of called ball, including pitchouts, intentional balls and bunt-attempt
    /// balls.
    /// </summary>
    public static bool IsB(this PitchResult code)
    {
      return (code == PitchResult.B|| code == PitchResult.PITCHOUT || code == PitchResult.INTENTIONAL_B || code == PitchResult.BUNT_B);
    }

    public static bool IsInplay(this PitchResult code)
    {
      return (code == PitchResult.INPLAY || code == PitchResult.BUNT_INPLAY);
    }
  }
}
