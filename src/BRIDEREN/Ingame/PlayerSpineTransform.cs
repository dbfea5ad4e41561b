/*
 * Measures where a character's "Bip001 Spine" bone sits relative to the character root and works
 * out a glove point that turns with it. Each Update expresses the spine offset and axis in a frame
 * where the root faces world +Z. It then feeds these and the glove point into AverageVector3
 * accumulators. Begin attaches or enables the component with a starting glove position, and Stop
 * disables it. Both Stop and OnEnable clear the accumulators through Reset.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

namespace BRIDEREN.Ingame
{
    public class PlayerSpineTransform : MonoBehaviour
    {
        private Transform spine;

        public Vector3 Position { get { return position.Value; } }
        public Vector3 Forward { get { return forward.Value; } }
        public Vector3 GlovePosition { get { return glovePosition.Value; } }
        public Vector3 GloveOffset { get { return glovePosition.Value - originalGlovePosition; } }

        private AverageVector3 position = new AverageVector3();
        private AverageVector3 forward = new AverageVector3();
        private AverageVector3 glovePosition = new AverageVector3();
        private Vector3 originalGlovePosition = Vector3.zero;

        void Awake()
        {
            // Searches inactive children too. Update uses spine without a null check, so the
            // hierarchy needs a transform with exactly this name.
            spine = Array.Find(GetComponentsInChildren<Transform>(true), e => e.name.Equals("Bip001 Spine"));
        }

        void OnEnable()
        {
            Reset();
        }

        void Update()
        {
            Vector3 originalForward = transform.forward;
            // 回転行列
            Quaternion rotation = Quaternion.FromToRotation(originalForward, Vector3.forward);
            // Rotating by the root's heading makes the spine's up axis and offset independent of
            // which way the character faces.
            Vector3 newForward = rotation * spine.TransformDirection(Vector3.up);
            Vector3 newPosition = rotation * (spine.position - transform.position);

            // 初期値の開き具合から現在の開き具合を求める
            Quaternion spineRotation = Quaternion.FromToRotation(IngameConstants.InitialSpineForward, Forward);
            // Forward and Position are read before this frame's values are added below, so the
            // glove turns with the previous update's spine pose. GloveOffset is this point's shift
            // from the starting glove position.
            Vector3 newGlovePosition = spineRotation * (originalGlovePosition - IngameConstants.InitialSpinePosition) + Position;

            position.Update(newPosition);
            forward.Update(newForward);
            glovePosition.Update(newGlovePosition);
        }

        public static void Begin(Player player, Vector3 glovePosition)
        {
            var spineTransform = player.GetComponent<PlayerSpineTransform>();
            if (spineTransform == null) spineTransform = player.gameObject.AddComponent<PlayerSpineTransform>();
            // Set before enabling. A disabled component runs OnEnable and Reset when it is
            // enabled, but one that is already enabled keeps its accumulated values.
            spineTransform.originalGlovePosition = glovePosition;
            spineTransform.enabled = true;
        }

        public static void Stop(Player player)
        {
            var spineTransform = player.GetComponent<PlayerSpineTransform>();
            if (spineTransform != null)
            {
                spineTransform.enabled = false;
                spineTransform.Reset();
            }
        }

        public void Reset()
        {
            position.Reset();
            forward.Reset();
            glovePosition.Reset();
            // The accumulators' MaxCount follows Application.targetFrameRate each time they are
            // reset.
            position.MaxCount = forward.MaxCount = glovePosition.MaxCount = Application.targetFrameRate;
        }
    }
}
