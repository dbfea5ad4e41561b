/*
 * Lazily builds a training info panel from a prefab and forwards data and training results to it.
 * `Initialize` creates the panel at most once, under `pos` or this object's own transform. `Card`,
 * `InfoRenderer`, `Awake` and `OnDataChange` all call it first, so they work even before `Awake`
 * has run. It also decides which of two box colliders receives touches: this object's own, or the
 * panel card's.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class PlayerDetail_Training : DataRenderer
    {
        [SerializeField]
        private GameObject playerInfoPrefab;

        [SerializeField]
        private Transform pos;

        /// <summary>
        /// Created by `Initialize` from `playerInfoPrefab`; it stays null until the first call.
        /// </summary>
        private PlayerInfo_Training infoRenderer;

        /// <summary>
        /// When this object has its own BoxCollider, this chooses whether that collider or the
        /// card's collider is enabled. Exactly one of the two is enabled.
        /// </summary>
        [SerializeField]
        private bool enableCollider = true;

        public PlayerRenderer Card
        {
            get
            {
                Initialize();
                return infoRenderer.Card;
            }
        }

        public PlayerInfo_Training InfoRenderer
        {
            get
            {
                Initialize();
                return infoRenderer;
            }
        }

        void Awake()
        {
            Initialize();
        }

        private void Initialize()
        {
            // The null check makes repeated calls cheap and keeps a second prefab instance from
            // being created.
            if (infoRenderer == null)
            {
                if (pos == null)
                {
                    pos = this.transform;
                }
                
                infoRenderer = UIUtils.Instantiate(playerInfoPrefab, pos).GetComponent<PlayerInfo_Training>();
                BoxCollider coll = GetComponent<BoxCollider>();
                if (coll != null)
                {
                    coll.enabled = enableCollider;
                    // The card's collider always takes the opposite state. With `enableCollider`
                    // true, touches hit this object and the card ignores them; with it false, the
                    // card receives them.
                    infoRenderer.Card.GetComponent<BoxCollider>().enabled = !enableCollider;
                }
                else
                {
                    // Without a collider of its own, this object cannot take touches, so the
                    // card's collider is always turned on.
                    infoRenderer.Card.GetComponent<BoxCollider>().enabled = true;
                }
            }
        }

        internal override void OnDataChange (object value)
        {
            Initialize();

            // The instantiated panel gets its data through its DataHolder, which in turn triggers
            // `PlayerInfo_Training.OnDataChange`.
            infoRenderer.GetComponent<DataHolder>().Data = value;
        }

        public void ShowTrainingResult(TrainingResult result)
        {
            InfoRenderer.ShowTrainingResult(result);
        }
    }
}
