/*
 * Asks for a new team name, checks its length locally and sends it in a coroutine that shows
 * server errors inline. OnInputChange keeps teamName in step with the input label and strips
 * newlines. OnClick_Confirm starts CallChangeTeamName only for names of 2 to 8 characters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
  public class TeamNameChangePopup : NGUIPopup
  {
    string teamName;

    #region ÄÎ

    public PopupState Open()
    {
      return ShowPopup();
    }

    #endregion ÄÎ

    #region âã

    protected override void OnFirstShow()
    {
      EventDelegate.Add(Find<UIInput>("Info/Input").onChange, OnInputChange);

      Find<UIInput>("Info/Input").onValidate = UnicodeUtils.ValidateInput;

      EventDelegate.Add(Find<UIButton>("Info/ConfirmBtn").onClick, OnClick_Confirm);
    }

    protected override void OnShow()
    {
      Find<UILabel>("Info/ErrorNoticeLabel").text = string.Empty;
    }

    private void OnInputChange()
    {
      // Read from the label text; any newline is removed by writing the cleaned text back into the
      // input's value.
      teamName = Find<UILabel>("Info/Input/NameLabel").text;
      if (teamName.Contains("\n"))
      {
        Find<UIInput>("Info/Input").value = teamName.Replace("\n", string.Empty);
      }
    }

    private void OnClick_Confirm()
    {
      // Length counts UTF-16 characters: "ab" is accepted, while "a" or nine characters get the
      // default-name message and an empty name gets the input prompt.
      if (!string.IsNullOrEmpty(teamName) && teamName.Length >= 2 && teamName.Length <= 8)
      {
        StartCoroutine("CallChangeTeamName");
      }
      else if (string.IsNullOrEmpty(teamName))
      {
        UIManager.Instance.Popup<MessagePopup>().Open("teamCreate_teamName_input", PopupResults.Close, string.Empty, string.Empty);
      }
      else
      {
        UIManager.Instance.Popup<MessagePopup>().Open("teamCreate_teamName_default", PopupResults.Close, string.Empty, string.Empty);
      }
    }

    private IEnumerator CallChangeTeamName()
    {
      try
      {
        this.Loading = true;
        using (HttpRequest req = HttpApi.ChangeTeamName(teamName))
        {
          // The shared error handler is off, so a failure shows error.message in the label and
          // leaves the popup open for another try.
          HttpApiUtils.DisableErrorHandler(req);
          // Polls once per frame until the request reaches a final state.
          while (!req.State.IsFinal())
          {
            yield return null;
          }

          if (!req.ResultState.IsOK())
          {
            ErrorResult error = HttpApiUtils.GetErrorResult(req);
            if (error != null)
            {
              Find<UILabel>("Info/ErrorNoticeLabel").text = error.message;
            }
            yield break;
          }

          Close();
          NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("settings_userInfo_confirm_text01");
        }
      }
      finally
      {
        // Loading is cleared on success and on the early yield break alike.
        this.Loading = false;
      }
    }
    #endregion âã
  }
}
