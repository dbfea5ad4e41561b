/*
 * Holds the defensive and offensive Customize components. Start calls UpdateINFO on both, and
 * CustomizeRun applies a setting pair, the first argument to customize_defense and the second to
 * customize_offense.
 */
using UnityEngine;
using Valvador;
using BRIDEREN.Ingame;
using UnityEngine.UI;

public class TestCustomize : MonoBehaviour
{
    [SerializeField] Customize customize_defense;
    [SerializeField] Customize customize_offense;

    public Customize.Setting CustomSetting_Defense { get { return customize_defense.CurrentSetting; } }
    public Customize.Setting CustomSetting_Offense { get { return customize_offense.CurrentSetting; } }

    void Start()
    {
        customize_defense.UpdateINFO();
        customize_offense.UpdateINFO();
    }

    public void CustomizeRun(Customize.Setting defense, Customize.Setting offense)
    {
        customize_defense.SetCustomize(defense);
        customize_offense.SetCustomize(offense);
    }
}
