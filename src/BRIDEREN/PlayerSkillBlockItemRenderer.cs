/*
 * Draws one skill block item: a pooled instance of the block prefab for the item's type, placed at
 * that type's anchor, plus name and quantity labels and a frame. Flags set by the owner control
 * which of these are visible. Instances are kept per type in blockObjs. Each draw deactivates all
 * of them, then GetBlockSlot reuses an inactive one or instantiates a new one. The item is grayed
 * when its count is shown and its quantity is zero or less.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Valvador;

namespace BRIDEREN
{
    [RequireComponent(typeof(DataHolder))]
    public class PlayerSkillBlockItemRenderer : ListItem
    {

        /// <summary>
        /// Indexed by (int)type - 1, so the block type with value 1 uses element 0; blockTypePos
        /// uses the same mapping.
        /// </summary>
        [SerializeField]
        private GameObject[] block_prefabs;

        [SerializeField]
        private Transform[] blockTypePos;

        [SerializeField]
        private UILabel blockItemName;
        [SerializeField]
        private UILabel blockItemCount;

        [SerializeField]
        private GameObject selection;

        [SerializeField]
        private GameObject grayed;

        [SerializeField]
        private GameObject frameBG;

        [SerializeField]
        private Transform blocksTrans;

        /// <summary>
        /// These flags are public so a wrapper can set them, and they are read again on each draw.
        /// </summary>
        public bool hideBlockName;
        public bool hideBlockItemCount;
        public bool hideBlockFrameBG;

        /// <summary>
        /// Pool of instantiated block objects per type; instances are deactivated for reuse rather
        /// than destroyed.
        /// </summary>
        private Dictionary<PlayerSkillBlockType, List<GameObject>> blockObjs = new Dictionary<PlayerSkillBlockType, List<GameObject>>();

        public Vector3 blockLocalScale = new Vector3(0.4f, 0.4f, 1.0f);

        public override bool Grayed
        {
            set
            {
                if (grayed != null)
                {
                    grayed.SetActive(value);
                }
            }
        }

        public override bool Selected
        {
            set
            {
                if (selection != null)
                {
                    selection.SetActive(value);
                }
            }
        }

        internal override void OnDataChange(object value)
        {
            DrawBlockItem(value as PlayerSkillBlock);
        }

        protected override void OnDestoryDataRenderer()
        {
            // Pooled instances are only hidden here, so they stay in blockObjs.
            foreach (KeyValuePair<PlayerSkillBlockType, List<GameObject>> entry in blockObjs)
            {
                entry.Value.ForEach(p => p.SetActive(false));
            }
        }

        private void DrawBlockItem(PlayerSkillBlock blockItem)
        {
            // Deactivating every instance first is what lets GetBlockSlot find a free one. Without
            // it, each redraw would instantiate another copy.
            foreach (KeyValuePair<PlayerSkillBlockType, List<GameObject>> entry in blockObjs)
            {
                entry.Value.ForEach(p => p.SetActive(false));
            }

            var newSkillslot = new PlayerSkillBlockSlot();
            newSkillslot.grade = blockItem.grade;
            newSkillslot.type = blockItem.type;

            var _go = GetBlockSlot(newSkillslot);
            _go.transform.parent = blockTypePos[(int)blockItem.type - 1];
            _go.transform.localPosition = Vector3.zero;
            // The instance keeps unit scale; overall sizing comes from blocksTrans using
            // blockLocalScale.
            _go.transform.localScale = Vector3.one;
            _go.SetActive(true);

            blockItemName.text = blockItem.type.ToString();
            blockItemName.gameObject.SetActive(!hideBlockName);
            blockItemCount.text = blockItem.quantity.ToString();
            blockItemCount.gameObject.SetActive(!hideBlockItemCount);
            frameBG.SetActive(!hideBlockFrameBG);
            blocksTrans.localScale = blockLocalScale;

            // For example, quantity 0 with the count shown is grayed, while a hidden count is
            // never grayed.
            Grayed = !hideBlockItemCount && !(blockItem.quantity > 0);
        }

        private GameObject GetBlockSlot(PlayerSkillBlockSlot slot)
        {
            GameObject retBlockSlotGo = null;
            if (blockObjs.ContainsKey(slot.type))
            {
                foreach (var item in blockObjs[slot.type])
                {
                    // activeInHierarchy is also false under an inactive parent, and such an
                    // instance is treated as free.
                    if (item.activeInHierarchy == false)
                    {
                        retBlockSlotGo = item;
                        break;
                    }
                }

                if (retBlockSlotGo == null)
                {
                    retBlockSlotGo = GameObject.Instantiate(block_prefabs[(int)slot.type - 1]);
                    blockObjs[slot.type].Add(retBlockSlotGo);
                }
            }
            else
            {
                List<GameObject> blocks = new List<GameObject>();
                retBlockSlotGo = GameObject.Instantiate(block_prefabs[(int)slot.type - 1]);
                blocks.Add(retBlockSlotGo);
                blockObjs.Add(slot.type, blocks);
            }

            // The block prefab receives a new slot carrying only grade and type through its
            // DataHolder.
            retBlockSlotGo.GetComponent<DataHolder>().Data = slot;
            return retBlockSlotGo;
        }
    }
}
