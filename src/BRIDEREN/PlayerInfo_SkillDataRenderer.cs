/*
 * Shows one player skill slot from a PlayerSkillData in one of three states. An unlocked slot with
 * a skill shows the Active subtree: a frame sprite and a green or white level label that depend on
 * max level, plus the name. An unlocked slot without a skill shows the Empty subtree with only the
 * add marker. A locked slot shows the lock with its unlock-level text. The optional BoxCollider is
 * enabled only for an unlocked slot that holds a skill.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    [RequireComponent(typeof(DataHolder))]
    public class PlayerInfo_SkillDataRenderer : DataRenderer
    {
        internal override void OnDataChange(object value)
        {
            // The value is cast with as, so anything that is not a PlayerSkillData arrives as
            // null.
            DrawDetailSkill(value as PlayerSkillData);
        }

        private void DrawDetailSkill(PlayerSkillData data)
        {
            var collider = GetComponent<BoxCollider>();
            if (collider != null)
                collider.enabled = (data.bUnlock && data.skill != null);

            if (data.bUnlock)
            {
                Find("Active").SetActive(data.skill != null);
                Find("Empty").SetActive(data.skill == null);

                if (data.skill != null)
                {
                    // The frame, level and name are written only when a property entry exists for
                    // the skill code; otherwise Active stays visible with whatever those widgets
                    // already held.
                    var skillProptery = CommonData.gameData.GetPlayerSkillProperty(data.skill.code);
                    if (skillProptery != null)
                    {
                        var frameBG = Find<UISprite>("Active/FrameBG");
                        frameBG.spriteName = data.skill.IsMaxLevel ? "glass_box_C" : "glass_box_B";

                        Find<UILabel>("Active/Level").text = string.Format("Lv.{0}", data.skill.level);
                        Find<UILabel>("Active/Level").color = data.skill.IsMaxLevel ? new Color32(96, 255, 0, 255) : new Color32(255, 255, 255, 255);
                        Find<UILabel>("Active/Name").text = skillProptery.Name;
                        // The shadow label gets the same text so that the duplicate drawn behind
                        // the name always matches it.
                        Find<UILabel>("Active/Name/Shadow").text = skillProptery.Name;
                    }
                }
                else
                {
                    Find("Empty/Add").SetActive(true);
                    Find("Empty/Add/NewIcon").SetActive(false);
                    Find("Empty/Lock").SetActive(false);
                }
            }
            else
            {
                Find("Active").SetActive(false);
                Find("Empty").SetActive(true);

                Find("Empty/Add").SetActive(false);
                Find("Empty/Add/NewIcon").SetActive(false);
                Find("Empty/Lock").SetActive(true);
                // The localized format string takes the unlock level as its {0} argument.
                Find<UILabel>("Empty/Lock/Label").text = string.Format(Localization.Get("playerSkill_ReleaseCondition"), data.unlockLevel);
            }
        }
    }
}
