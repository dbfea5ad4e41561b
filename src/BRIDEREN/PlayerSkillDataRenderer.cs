/*
 * Shows one player skill slot in one of three forms: unlocked with a skill, unlocked but empty, or
 * locked until a level is reached. On each data change it spawns a PlayerSkillSlotRenderer from a
 * prefab the first time and reuses it afterwards. It then fills the labels from the skill's
 * PlayerSkillProperty and hands the skill to that child through its DataHolder. The selection
 * highlight and the equip effect are set from outside through write-only properties, and Awake
 * clears the highlight.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    [RequireComponent(typeof(DataHolder))]
    public class PlayerSkillDataRenderer : DataRenderer
    {
        [SerializeField] GameObject prefab_SkillBlock;
        [SerializeField] Transform pos_SkillBlock;
        [SerializeField] UIProgressBar gauge;
        [SerializeField] GameObject selection;
        [SerializeField] EffectManager equipEffect;

        private PlayerSkillSlotRenderer slotRenderer;

        /// <summary>
        /// Both setters do nothing when their object is not assigned in the inspector.
        /// </summary>
        public bool Selected { set { if (selection != null) selection.SetActive(value); } }
        
        public bool EquipEffect { set { if (equipEffect != null) equipEffect.Set(value); } }

        private void Awake()
        {
            Selected = false;
        }

        private void Initialize()
        {
            // The equip effect is cleared on every data change, so a caller that wants it on must
            // set EquipEffect after assigning the data.
            EquipEffect = false;

            // The child slot renderer is created once and kept for later data. When no mount point
            // is assigned, it is parented to this object.
            if (slotRenderer == null)
            {
                if (pos_SkillBlock == null)
                    pos_SkillBlock = transform;

                slotRenderer = UIUtils.Instantiate(prefab_SkillBlock, pos_SkillBlock, null).GetComponent<PlayerSkillSlotRenderer>();
            }
        }

        internal override void OnDataChange(object value)
        {
            Initialize();
            DrawDetailSkill(value as PlayerSkillData);
        }

        private void DrawDetailSkill(PlayerSkillData data)
        {
            if (data.bUnlock)
            {
                Find("Active").SetActive(data.skill != null);
                Find("Empty").SetActive(data.skill == null);

                if (data.skill != null)
                {
                    PlayerSkillProperty skillProperty = CommonData.gameData.GetPlayerSkillProperty(data.skill.code);

                    // If no property exists for the skill code, Active stays shown but its labels
                    // and child renderer keep their previous contents.
                    if (skillProperty != null)
                    {
                        // A max-level skill gets the alternate frame and a green level label.
                        this.Find<UISprite>("Active/FrameBG").spriteName = data.skill.IsMaxLevel ? "glass_box_C" : "glass_box_B";
                        this.Find<UILabel>("Active/Name").text = skillProperty.Name;
                        this.Find<UILabel>("Active/Name/Shadow").text = skillProperty.Name;
                        this.Find<UILabel>("Active/Level").text = string.Format("Lv.{0}", data.skill.level);
                        this.Find<UILabel>("Active/Level").color = data.skill.IsMaxLevel ? new Color32(96, 255, 0, 255) : new Color32(255, 255, 255, 255);
                        this.Find<UILabel>("Active/Desc").text = skillProperty.Desc;
                        this.Find<UILabel>("Active/SkillEffectValue").text = skillProperty.GetDescType(data.skill.level);
                        this.Find<UILabel>("Active/FullEquipValue").text = data.skill.IsFullEquip ? skillProperty.FullEquipAbility : string.Empty;

                        // DataHolder를 통한 구현.
                        slotRenderer.GetComponent<DataHolder>().Data = data.skill;

                        if(gauge != null)
                            gauge.value = data.skill.CalculateSkillLevelGauge() / 100f;
                    }
                }
                else
                {
                    Find("Empty/Add").SetActive(true);
                    Find("Empty/Lock").SetActive(false);
                }
            }
            else
            {
                Find("Active").SetActive(false);
                Find("Empty").SetActive(true);
                Find("Empty/Add").SetActive(false);
                Find("Empty/Lock").SetActive(true);

                // The localized unlock-condition text receives data.unlockLevel as its {0}
                // argument.
                this.Find<UILabel>("Empty/Lock/Label").text = string.Format(Localization.Get("playerSkill_ReleaseCondition"), data.unlockLevel);
            }
        }
    }
}
