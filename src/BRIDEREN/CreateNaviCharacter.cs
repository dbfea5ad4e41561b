/*
 * Spawns a navigation character's Spine model under a chosen transform when the component wakes.
 * It picks the prefab name from the serialized tutorialMentType, loads it from the "2dmodel"
 * bundle, and raises the model's renderer sorting order above its enclosing UIPanel.
 */
using UnityEngine;
using Spine.Unity;

using Valvador;
using Valvador.BasicAttribute;
using BRIDEREN;
using UnityEngine.Video;

namespace BRIDEREN
{
	/// <summary>
	/// 내비게이션 캐릭터 생성.
	/// </summary>
	public class CreateNaviCharacter : MonoBehaviour
	{
		[SerializeField]
		Transform posTransform;

		[SerializeField]
		private TutorialMentType tutorialMentType;

		[SerializeField]
		private int addSortOrder;

		/// <summary>
		/// Holds the animation of the most recently spawned model; each new creation replaces it
		/// without destroying earlier models.
		/// </summary>
		public SkeletonAnimation Spine { get; private set; }

		void Awake()
		{
			CreateFromAssetBundle();
		}

		void Update()
		{
			if(Input.GetKeyDown(KeyCode.A))
			{
				CreateFromAssetBundle();
			}
		}

		void CreateFromAssetBundle()
		{
			string assetName = string.Empty;

			switch (tutorialMentType)
			{
				case TutorialMentType.Type_A:
					assetName = "Navi_TypeA";
					break;
				case TutorialMentType.Type_B:
					assetName = "Navi_TypeB";
					break;
				case TutorialMentType.Type_C:
					assetName = "Navi_TypeC";
					break;
			}

			// Falls back to this object's own transform, so the model is parented here when no
			// slot is assigned.
			if(null == posTransform)
				posTransform = transform;

			GameObject spineObject = Instantiate(
				ResourceLoader.Instance.LoadFrom<GameObject>(
					"2dmodel",
					assetName),
				posTransform);
			Spine = spineObject.GetComponent<SkeletonAnimation>();

			spineObject.AddComponent<ShaderFix>();

			var order = spineObject.GetComponentInParent<UIPanel>().sortingOrder;
			order += addSortOrder;

			// Uses the panel order plus the offset, kept at least 1: a panel order of 3 with an
			// offset of -5 gives -2, so 1 is used.
			spineObject.GetComponentInChildren<Renderer>().sortingOrder = 
				order > 0 ? order : 1;
		}
	}
}
