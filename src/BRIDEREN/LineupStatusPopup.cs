/*
 * Sums up a player list given to Open: the player count for each grade from NORMAL through U_RARE,
 * and the count for each team origin, split into Central and Pacific grids ordered by each team's
 * sort order. OnFirstShow hooks the same render callback to both grids. OnShow recomputes every
 * count and refills the two reused lists.
 */
using Valvador;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
    /// <summary>
    /// One grid row: a team origin and how many of the given players come from it.
    /// </summary>
    public class TeamOriginStatusData
    {
        public TeamOrigin teamOrigin;
        public int count;
    }

    public class LineupStatusPopup : NGUIPopup {

        private List<Player> players;

        private List<TeamOriginStatusData> centralList = new List<TeamOriginStatusData>();
        private List<TeamOriginStatusData> pacificList = new List<TeamOriginStatusData>();

        public PopupState Open(List<Player> players) {
            this.players = players;

            return ShowPopup();
        }

        protected override void OnFirstShow() {
            this.Find<DataGridPanel>("Info/Team/Central/Data").RenderItem = OnRender_Team;
            this.Find<DataGridPanel>("Info/Team/Pacific/Data").RenderItem = OnRender_Team;
        }

        protected override void OnShow() {
            var grade = PlayerGrade.NORMAL;
            // Steps through grades with ++, so every enum value between NORMAL and U_RARE gets a
            // label looked up by its grade code.
            while (grade <= PlayerGrade.U_RARE) {
                Find<UILabel>("Info/Grade/{0}/Count", PlayerGradeUtils.GetCode(grade)).text = this.players.FindAll(p => p.PlayerOrigin.grade == grade).Count.ToString();
                grade++;
            }

            // The lists are reused between shows, so they are cleared to keep reopened counts from
            // being appended twice.
            this.centralList.Clear();
            this.pacificList.Clear();
            // Every team origin gets a row even when its count is 0; any team whose league is not
            // Central goes into the Pacific list.
            foreach(TeamOrigin value in Enum.GetValues(typeof(TeamOrigin))) {
                var data = new TeamOriginStatusData();
                data.teamOrigin = value;
                data.count = this.players.FindAll(p => p.PlayerOrigin.teamOrigin == value).Count;

                if (value.GetLeague() == League.CENTRAL) {
                    this.centralList.Add(data);
                }
                else {
                    this.pacificList.Add(data);
                }
            }

            // Both lists are ordered by each team's sort order, not by enum order, before the
            // grids receive them.
            this.centralList.Sort((x, y) => x.teamOrigin.GetSortOrder().CompareTo(y.teamOrigin.GetSortOrder()));
            this.pacificList.Sort((x, y) => x.teamOrigin.GetSortOrder().CompareTo(y.teamOrigin.GetSortOrder()));
            Find<DataHolder>("Info/Team/Central/Data").Data = this.centralList;
            Find<DataHolder>("Info/Team/Pacific/Data").Data = this.pacificList;
        }

        private void OnRender_Team(GameObject go, object value) {
            var data = (TeamOriginStatusData)value;
            SpriteStyles.MediumTeamLogo(go.Find<UISprite>("Logo/Sprite"), data.teamOrigin);
            SpriteStyles.TeamColorTop(go.Find<UISprite>("Logo/BG"), data.teamOrigin);
            go.Find<UILabel>("Value").text = data.count.ToString();
        }
    }
}
