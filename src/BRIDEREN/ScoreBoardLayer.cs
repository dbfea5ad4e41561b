/*
 * Keeps an in-game line-score board in step with a live IngameState and can snapshot it into a
 * texture. InitScoreBoard sets the user/other marks and logos and draws every cell. After that,
 * RefreshScoreBoard redraws only the cells around the current half-inning unless the header shows
 * the wrong inning window or a redraw is requested. Every cell write goes through
 * SetScoreBoardLabel, which skips unchanged text. Capture computes the frame's screen rectangle
 * once and copies its pixels at the end of the frame.
 */
using UnityEngine;
using System.Collections;
using Valvador;

namespace BRIDEREN
{
	public class ScoreBoardLayer : UILayer
	{
        IngameState ingameState;
        public override UILayerTypes LayerType { get { return UILayerTypes.Default; } }

        Texture2D texture;
        Rect screenRect;

        public void Init(IngameState ingameState)
        {
            this.ingameState = ingameState;
            InitScoreBoard();
        }

        void SetScoreBoardLabel(HomeAway homeAway, object labelName, int number)
        {
            SetScoreBoardLabel(homeAway, labelName, number.ToString());
        }
        /// <summary>
        /// The label path is "Away" or "Home" followed by the column, either a number or R/H/E.
        /// Text longer than one character is squeezed to 75% width, and the scale is only touched
        /// when the length changes, e.g. "9" to "10".
        /// </summary>
        void SetScoreBoardLabel(HomeAway homeAway, object labelName, string text)
        {
            UILabel label = Find<UILabel>("{0}/{1}/Label", homeAway == HomeAway.AWAY ? "Away" : "Home", labelName);

            if (label.text != text)
            {
                if (label.text.Length != text.Length)
                {
                    label.transform.localScale = text.Length > 1 ? new Vector3(0.75f, 1, 1) : Vector3.one;
                }

                label.text = text;
            }
        }

		/// <summary>
		/// Converts an inning into a column using the current game inning: from inning 10 on the
		/// columns show innings 4 to 12, so inning 11 goes to column 8, and innings 1 to 3 give pos
		/// &lt;= 0 and are skipped.
		/// </summary>
		void RefreshInningScore(int inning, HomeAway offense)
		{
            int extraNumber = (ingameState.Inning >= 10 ? 3 : 0);
            int pos = inning - extraNumber;

            if (pos > 0)
            {
                int? score = ingameState.GetLineScore(offense).GetInningScore(inning);
                string scoreText = score.HasValue ? score.Value.ToString() : string.Empty;
                string labelText = scoreText;

                // At game end the home cell of the final inning shows "X" when away was still on
                // offense (home did not bat), or the score plus "x" when home ended it with fewer
                // than three outs.
                if (ingameState.CheckEndOfGame())
                {
                    if (inning == ingameState.Inning && offense == HomeAway.HOME)
                    {
                        if (ingameState.Offense == HomeAway.AWAY)
                        {
                            labelText = "X";
                        }
                        else if (ingameState.Outs < 3)
                        {
                            labelText = scoreText + "x";
                        }
                    }
                }
                else if (score == 0 && score.HasValue)
                {
                    // While the game is not over, a 0 for the side batting in the current inning
                    // is left blank instead of showing "0".
                    if (inning == ingameState.Inning && offense == ingameState.Offense)
                    {
                        labelText = string.Empty;
                    }
                }

                SetScoreBoardLabel(offense, pos, labelText);
            }
		}
		void RefreshInningScores()
		{
            int extraNumber = (ingameState.Inning >=10 ?3: 0);
            for (int i = 0; i < 9; i++)
			{   
                int inning = (i + 1) + extraNumber;

                Find<UILabel>("Header/{0}/Label", i + 1).text = (inning).ToString();

                RefreshInningScore(inning, HomeAway.AWAY);
                RefreshInningScore(inning, HomeAway.HOME);
            }
        }
		void RefreshRHE(HomeAway homeAway, LineScore lineScore)
		{
			SetScoreBoardLabel(homeAway, "R", lineScore.r);
			SetScoreBoardLabel(homeAway, "H", lineScore.h);
			SetScoreBoardLabel(homeAway, "E", lineScore.e);
		}

		void InitScoreBoard()
		{
			var awayLineup = ingameState.AwayLineup;
			Find("Away/Mark/My").SetActive(ingameState.User == HomeAway.AWAY);
			Find("Away/Mark/Other").SetActive(ingameState.User != HomeAway.AWAY);
			Find("Away/Player").SetActive(ingameState.User == HomeAway.AWAY);
			SpriteStyles.SmallTeamLogo(Find<UISprite>("Away/Logo"), awayLineup.PreferedTeam, false);

			var homeLineup = ingameState.HomeLineup;
			Find("Home/Mark/My").SetActive(ingameState.User == HomeAway.HOME);
			Find("Home/Mark/Other").SetActive(ingameState.User != HomeAway.HOME);
			Find("Home/Player").SetActive(ingameState.User == HomeAway.HOME);
			SpriteStyles.SmallTeamLogo(Find<UISprite>("Home/Logo"), homeLineup.PreferedTeam, false);

			RefreshInningScores();
            RefreshRHE(HomeAway.AWAY, ingameState.AwayLineScore);
			RefreshRHE(HomeAway.HOME, ingameState.HomeLineScore);
		}

		/// <summary>
		/// The quick path runs only when column 1's header already matches the current window ("1"
		/// through inning 9, "4" from inning 10). Crossing into inning 10 fails that check and
		/// forces a full redraw that also rewrites the headers.
		/// </summary>
		public void RefreshScoreBoard(bool redraw = false)
		{
            int extraNumber = (ingameState.Inning >= 10 ? 3 : 0);

            if (!redraw && Find<UILabel>("Header/1/Label").text == (extraNumber + 1).ToString())
            {
                RefreshInningScore(ingameState.Inning, ingameState.Offense);
                // Besides the batting side's cell, the neighbouring half-inning is refreshed so a
                // blanked zero gets its final value: the away cell of the same inning while home
                // bats, or the previous inning's home cell while away bats.
                if (ingameState.Offense == HomeAway.HOME)
                {
                    RefreshInningScore(ingameState.Inning, HomeAway.AWAY);
                }
                else if (ingameState.Inning > 1)
                {
                    RefreshInningScore(ingameState.Inning - 1, HomeAway.HOME);
                }

                // The game ended during the away half, so the home cell of that inning must change
                // to "X".
                if (ingameState.CheckEndOfGame() && ingameState.Offense == HomeAway.AWAY)
                {
                    RefreshInningScore(ingameState.Inning, HomeAway.HOME);
                }
            }
            else
            {
                RefreshInningScores();
            }

			RefreshRHE(HomeAway.AWAY, ingameState.AwayLineScore);
			RefreshRHE(HomeAway.HOME, ingameState.HomeLineScore);
		}

        IEnumerator CaptureScoreBoard()
        {
            // ReadPixels reads from the screen, so it waits until the frame has been rendered.
            yield return new WaitForEndOfFrame();
            texture.ReadPixels(screenRect, 0, 0, true);
            texture.Apply();
        }

		/// <summary>
		/// The rectangle and texture are built on the first call and reused; the rectangle is the
		/// Frame widget's screen bounds inset by 4 pixels on each side. The texture is returned at
		/// once, but its pixels are only filled at the end of the current frame by the coroutine.
		/// </summary>
		public Texture2D Capture()
		{
			if (texture == null)
			{
                UIWidget frame = Find<UIWidget>("Frame");
				Vector3[] corners = frame.worldCorners;
                Camera uiCam = GameObject.Find("/UI Root/Camera").GetComponent<Camera>();
                Vector3 p0 = uiCam.WorldToScreenPoint(corners[0]);
                Vector3 p1 = uiCam.WorldToScreenPoint(corners[2]);

                int width = Mathf.RoundToInt(p1.x - p0.x) - 8;
                int height = Mathf.RoundToInt(p1.y - p0.y) - 8;
                screenRect = new Rect(new Vector2(p0.x + 4, p0.y + 4), new Vector2(width, height));

                texture = new Texture2D(width, height, TextureFormat.RGB24, false);
			}

            this.StartCoroutine("CaptureScoreBoard");
			return texture;
		}
	}
}
