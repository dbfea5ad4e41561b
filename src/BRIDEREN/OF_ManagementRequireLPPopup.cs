/*
 * Lists the league points needed at each operation level in a data grid. OnFirstShow sets the row
 * renderer once. Each OnShow rebuilds the row list from officialLeagueOperationLevelLP, so it
 * reflects the current game data. Each entry becomes a NeedOperationLP row, and the renderer
 * writes the level, the upgrade threshold and the keep threshold into that row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace BRIDEREN
{
    //--------------------------------------------------------------------------------//
    //  運営基準リスト確認用ポップアップ
    //--------------------------------------------------------------------------------//
    /// <summary>
    /// DataGrid用レベルデータ
    /// </summary>
    public class NeedOperationLP
    {
        /// <summary>
        /// The dictionary key from officialLeagueOperationLevelLP.
        /// </summary>
        public  int level;
        /// <summary>
        /// The threshold entry stored under that key.
        /// </summary>
        public  OF_OperationLevelLP point;
    }

    public class OF_ManagementRequireLPPopup : Valvador.NGUIPopup
    {
        // ***********************************************************************
        // * open popup
        public Valvador.PopupState Open()
        {
            return ShowPopup();
        }

        // ***********************************************************************
        // * method FirstShow
        protected override void OnFirstShow()
        {
            // The grid calls this for each row object with its NeedOperationLP.
            Find<Valvador.DataGridPanel>("Info/List/Data").RenderItem = this.OnRender_Level;
        }

        // ***********************************************************************
        // * method Show
        protected override void OnShow()
        {
            // DataGrid用レベル情報のリストを作成
            var level_list = new List<NeedOperationLP>();
            // Rows follow the dictionary's enumeration order. Nothing here sorts them by level.
            foreach (var level_data in CommonData.gameData.officialLeagueOperationLevelLP)
            {
                var data = new NeedOperationLP();
                data.level = level_data.Key;
                data.point = level_data.Value;
                level_list.Add(data);
            }

            // DataGridにレベル情報を渡す
            this.Find<Valvador.DataHolder>("Info/List/Data").Data = level_list;
        }


        // ***********************************************************************
        // * method OnRender_Level
        private void OnRender_Level(GameObject go, object value)
        {
            // The grid's data is the list built in OnShow, so every value is a NeedOperationLP.
            var needOperationLP = (NeedOperationLP)value;

            Valvador.UIUtils.Find<UILabel>(go, "Level").text = String.Format("Lv.{0}", needOperationLP.level);
            // NextLv shows the upgrade threshold and CurLv the keep threshold, both with group
            // separators.
            Valvador.UIUtils.Find<UILabel>(go, "NextLv").text = needOperationLP.point.needUpgradeLeaguePoint.ToString("N0");
            Valvador.UIUtils.Find<UILabel>(go, "CurLv").text = needOperationLP.point.needKeepLeaguePoint.ToString("N0");
        }
    }
}
