/*
 * Lays out a skill's blocks using a pool of block GameObjects kept per PlayerSkillBlockType. Each
 * redraw first deactivates every pooled object. Then, for each block, it reuses an inactive object
 * of that type or instantiates a new one, hands it the slot data, and parents it under the anchor
 * chosen by the block's first site. Disabling the component returns all blocks to the pool without
 * destroying them.
 */
using Valvador;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN 
{
    [RequireComponent(typeof(DataHolder))]
    public class PlayerSkillSlotRenderer : DataRenderer
    {
        [SerializeField] Transform[] blockIndexPos;
        [SerializeField] GameObject[] block_prefabs;

        /// <summary>
        /// An object counts as free in its type's list whenever it is inactive.
        /// </summary>
        private Dictionary<PlayerSkillBlockType, List<GameObject>> blockObjs = new Dictionary<PlayerSkillBlockType, List<GameObject>>();

        internal override void OnDataChange(object value)
        {
            DrawSkillSlot(value as PlayerSkill);
        }

        void OnDisable()
        {
            Reset();
        }

        public void ReDrawSkillSlot(PlayerSkill skill)
        {
            DrawSkillSlot(skill);
        }

        private void Reset()
        {
            foreach(KeyValuePair<PlayerSkillBlockType, List<GameObject>> item in blockObjs)
            {
                item.Value.ForEach(p => p.SetActive(false));
            }
        }

        private void DrawSkillSlot(PlayerSkill skill)
        {
            Reset();
            
            if (skill.blocks == null)
                return;

            foreach (PlayerSkillBlockSlot info in skill.blocks)
            {
                GameObject slot = GetBlockSlot(info);
                // Only the first site decides where the block goes. Local position and scale are
                // reset after reparenting so the block sits exactly on its anchor.
                slot.transform.parent = blockIndexPos[info.site[0].BlockRenderIndex];
                slot.transform.localPosition = Vector3.zero;
                slot.transform.localScale = Vector3.one;
                slot.SetActive(true);
            }
        }

        private GameObject GetBlockSlot(PlayerSkillBlockSlot slot)
        {
            GameObject o = null;

            // A type already in the pool gets a new instance only when all of its objects are
            // active.
            if (blockObjs.ContainsKey(slot.type))
            {
                foreach (GameObject obj in blockObjs[slot.type])
                {
                    if (!obj.activeSelf)
                    {
                        o = obj;
                        break;
                    }
                }

                if (o == null)
                {
                    // Block types are 1-based, so type 1 uses block_prefabs[0].
                    o = GameObject.Instantiate(block_prefabs[(int)slot.type - 1]);
                    blockObjs[slot.type].Add(o);
                }
            }
            else
            {
                List<GameObject> objs = new List<GameObject>();

                o = GameObject.Instantiate(block_prefabs[(int)slot.type - 1]);
                objs.Add(o);
                blockObjs.Add(slot.type, objs);
            }

            o.GetComponent<DataHolder>().Data = slot;

            return o;
        }
    }
}
