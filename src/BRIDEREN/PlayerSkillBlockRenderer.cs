/*
 * Paints one skill block's sprites from a PlayerSkillBlockSlot whenever its DataHolder data
 * changes. The slot's grade picks the block sprite name and the link color, and duplication or
 * selection overrides the tint. Selection also raises the draw depth so the block renders above
 * unselected ones. The base depths are read once in Awake, so each redraw offsets from the
 * inspector values and repeated selection does not keep raising them.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    [RequireComponent(typeof(DataHolder))]
    public class PlayerSkillBlockRenderer : DataRenderer
    {
        [SerializeField] UISprite[] blockSprites;
        [SerializeField] UISprite[] linkSprites;
        [SerializeField] string[] gradeSpriteNames;
        [SerializeField] Color32 duplicationColor = new Color32(0, 0, 0, 0);
        [SerializeField] Color32 selectedColor = new Color32(0, 0, 0, 0);
        [SerializeField] Color32[] gradeLinkColors;

        private int blockDepth;
        private int linkDepth;

        private int addDepth = 5; // 선택된 뷰의 우선 순위를 올려준다.

        void Awake()
        {
            blockDepth = blockSprites[0].depth;
            linkDepth = linkSprites[0].depth;
        }

        internal override void OnDataChange(object value)
        {
            DrawSkillBlock(value as PlayerSkillBlockSlot);
        }

        private void DrawSkillBlock(PlayerSkillBlockSlot slot)
        {
            // Grade is 1-based, so grade 1 reads index 0 of gradeSpriteNames and gradeLinkColors.
            int gradeIndex = (int)slot.grade - 1;

            for (var i = 0; i < 4; i++)
            {
                blockSprites[i].spriteName = gradeSpriteNames[gradeIndex];
                // Duplication takes priority over selection, and with neither set the block is
                // drawn plain white.
                blockSprites[i].color = slot.IsDuplication ? duplicationColor : slot.Selected ? selectedColor : new Color32(255, 255, 255, 255);
                blockSprites[i].depth = slot.Selected ? blockDepth + addDepth : blockDepth;

                // The loop always covers four block sprites, but there may be fewer link sprites,
                // so extra indices are skipped.
                if (i < linkSprites.Length)
                {
                    linkSprites[i].color = slot.IsDuplication ? duplicationColor : slot.Selected ? selectedColor : gradeLinkColors[gradeIndex];
                    linkSprites[i].depth = slot.Selected ? linkDepth + addDepth : linkDepth;
                }
            }
        }
    }
}
