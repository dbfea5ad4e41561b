/*
 * Maps a plate-appearance result to the PaResultText label, building the enum name from the result
 * code and, when known, the fielder's position.
 */
using UnityEngine;

namespace BRIDEREN
{
  public static class PaResultTextUtils
  {
    public static PaResultText? FromPaResult(PaResult result)
    {
      if(result.code == PaResultCode.NONE)
      {
        switch(result.nonPa)
        {
          // A steal with any putout is reported as caught stealing; non-PA kinds other than the
          // four listed give null.
          case NonPaResultCode.SB: return Fielding.CountPO(result.fieldings) == 0 ? PaResultText.SB : PaResultText.CS;
          case NonPaResultCode.PK: return PaResultText.PK;
          case NonPaResultCode.PB: return PaResultText.PB;
          case NonPaResultCode.WP: return PaResultText.WP;
          default: return null;
        }
      }

      IngamePosition? pos = result.batting != null ? result.batting.fielder: null;
      if(result.code == PaResultCode.SO)
      {
        return result.batting.swing == Swing.NONE ? PaResultText.SO_LOOKING : PaResultText.SO_SWING; 
      }
      else if(pos != null)
      {
        try
        {
          // Tries a "{code}_{position}" member first; if none exists, falls back to the code
          // alone, then to UNKNOWN.
          return (PaResultText)System.Enum.Parse(typeof(PaResultText), string.Format("{0}_{1}", result.code, pos.Value));
        }
        catch { }
      }

      try
      {
        return (PaResultText)System.Enum.Parse(typeof(PaResultText), result.code.ToString());
      }
      catch
      {
        Debug.LogWarningFormat("Unknown result : {0}", result.code);
        return PaResultText.UNKNOWN;
      }
    }
  }
}
