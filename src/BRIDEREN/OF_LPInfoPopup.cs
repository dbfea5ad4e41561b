/*
 * Opens a popup with no setup of its own: Open only calls ShowPopup, and both show hooks are
 * empty, so nothing is filled in at show time.
 */
using UnityEngine;


namespace BRIDEREN
{
  //--------------------------------------------------------------------------------//
  //  ランク基準リスト確認用ポップアップ
  //--------------------------------------------------------------------------------//
  public class OF_LPInfoPopup : Valvador.NGUIPopup
  {
	// ***********************************************************************
	// * open popup
	public Valvador.PopupState Open()
	{
		// Returns the popup state from ShowPopup so the caller can follow the popup until it
		// closes.
		return ShowPopup();
	}

	// ***********************************************************************
	// * method onshow
	protected override void OnFirstShow()
	{
	}

	// ***********************************************************************
	// * method onshow
	protected override void OnShow()
	{
	}
  }
}
