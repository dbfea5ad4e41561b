/*
 * Wraps a PlayerSkillBlockItemRenderer that is created from blockItemPrefab under slot on first
 * access to BlockItem. At creation it copies this component's serialized display settings into
 * that renderer. Data, selection and gray state are all forwarded to it.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    [RequireComponent(typeof(DataHolder))]
    public class PlayerSkillBlockItemSlot : ListItem
    {
        [SerializeField]
        private GameObject blockItemPrefab;
        [SerializeField]
        private GameObject slot;
        [SerializeField]
        private bool hideBlockName;
        [SerializeField]
        private bool hideBlockItemCount;
        [SerializeField]
        private bool hideBlockFrameBG;
        [SerializeField]
        private bool enableCollider = true;
        [SerializeField]
        private Vector3 blockLocalScale = new Vector3(0.4f, 0.4f, 1.0f);

        private PlayerSkillBlockItemRenderer blockItem;
        public PlayerSkillBlockItemRenderer BlockItem
        {
            get
            {
                // The settings are copied only when the renderer is created, so changing these
                // fields afterwards does not reach an existing renderer.
                if (blockItem == null)
                {
                    blockItem = UIUtils.Instantiate(blockItemPrefab, slot.transform).GetComponent<PlayerSkillBlockItemRenderer>();
                    // The prefab must carry a Collider, because it is enabled or disabled from
                    // enableCollider.
                    blockItem.GetComponent<Collider>().enabled = enableCollider;
                    blockItem.hideBlockName = hideBlockName;
                    blockItem.hideBlockItemCount = hideBlockItemCount;
                    blockItem.hideBlockFrameBG = hideBlockFrameBG;
                    blockItem.blockLocalScale = blockLocalScale;
                }
                return blockItem;
            }
        }

        public override bool Selected
        {
            set
            {
                BlockItem.Selected = value;
            }
        }

        public override bool Grayed
        {
            set
            {
                BlockItem.Grayed = value;
            }
        }

        internal override void OnDataChange(object value)
        {
            // This component draws nothing itself; the value goes to the inner renderer's
            // DataHolder.
            BlockItem.GetComponent<DataHolder>().Data = value;
        }
    }
}
