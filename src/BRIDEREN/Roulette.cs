/*
 * Fills the roulette labels with localized ability names for position B1 when the object starts.
 * Pressing R tweens the target's z rotation with iTween so that it spins several full turns and
 * comes to rest inside the band for the selected index.
 */
namespace BRIDEREN
{
    using System;
    using System.Collections;
    using UnityEngine;

    public class Roulette : MonoBehaviour
    {
        [SerializeField]
        private UILabel[] ab_Names;
        [SerializeField]
        private float duration = 1f;
        [SerializeField]
        private iTween.EaseType easeType;
        [SerializeField]
        private int rotCount = 5;
        [SerializeField]
        private int selectedIndex;
        [SerializeField]
        private GameObject target;

        private void SetInfo()
        {
            PlayerAbilityType[] abilities = PlayerAbilityTypeUtils.AllAbilities(Position.B1);
            for (int i = 0; i < this.ab_Names.Length; i++)
            {
                // ab_Names must not be longer than the returned ability array, or this index runs
                // past its end.
                this.ab_Names[i].text = I18nUtils.ToLocalizedString(abilities[i]);
            }
        }

        private void Start()
        {
            this.SetInfo();
        }

        private void StartRoulette()
        {
            // Each index owns a 72-degree band, and the random 2–70 offset keeps the stop inside
            // it. For example, rotCount 5, selectedIndex 2 and a random 36 give -1800 + 144 + 36 =
            // -1620.
            float z = (-360f * this.rotCount) + ((this.selectedIndex * 0x48) + UnityEngine.Random.Range((float) 2f, (float) 70f));
            Hashtable args = new Hashtable();
            args.Add("z", z);
            args.Add("easeType", this.easeType);
            args.Add("time", this.duration);
            iTween.RotateTo(this.target, args);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.R))
            {
                this.StartRoulette();
            }
        }
    }
}
