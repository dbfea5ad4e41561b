/*
 * Plays a SoundManager sound by key, with its own volume and pitch, when the chosen trigger fires
 * from UI event callbacks. Hover, press, click and select sounds are suppressed while the
 * component or a UIButton on the same object is disabled. OnEnable and OnDisable sounds ignore
 * that check, and the Custom trigger plays only when Play is called directly.
 */
using Valvador;
using System;
using UnityEngine;

/// <summary>
/// 인게임에서 바로 사용되어지는 사운드 재생 class
/// </summary>
/// <date>2017-05-02</date>
public class CustomPlaySound : MonoBehaviour
{
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        Custom,
        OnEnable,
        OnDisable,
    }

    public string key;

    public Trigger trigger = Trigger.OnClick;

    // 사운드 볼륨
    [Range(0f, 1f)] public float volume = 1f;
    [Range(0f, 2f)] public float pitch = 1f;

    /// <summary>
    /// Shared by hover and press tracking to ignore repeated events that report the same state.
    /// </summary>
    [System.NonSerialized] private bool mIsOver = false;

    /// <summary>
    /// 플레이 가능여부
    /// </summary>
    bool canPlay
    {
        get
        {
            // False when this component is disabled or when a UIButton on the object is disabled.
            if (!base.enabled)
                return false;
            UIButton btn = base.GetComponent<UIButton>();
            return ((btn == null) || btn.isEnabled);
        }
    }

    void OnEnable()
    {
        if (trigger == Trigger.OnEnable)
            Play();
    }

    void OnDisable()
    {
        if (trigger == Trigger.OnDisable)
            Play();
    }
    void OnHover(bool isOver)
    {
        if (trigger == Trigger.OnMouseOver)
        {
            // Only the OnMouseOver trigger filters duplicates; OnMouseOut plays on every exit
            // event.
            if (mIsOver == isOver) return;
            mIsOver = isOver;
        }

        if (canPlay)
        {
            if ((isOver && (trigger == Trigger.OnMouseOver)) ||
                (!isOver && (trigger == Trigger.OnMouseOut)))
            {
                Play();
            }
        }
    }

    void OnPress(bool isPressed)
    {
        if (trigger == Trigger.OnPress)
        {
            // Only the OnPress trigger ignores duplicate states; OnRelease plays on every release.
            if (mIsOver == isPressed) return;
            mIsOver = isPressed;
        }

        if (canPlay)
        {
            if ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))
                Play();
        }
    }

    void OnClick()
    {
        if (canPlay && trigger == Trigger.OnClick) Play();
    }

    void OnSelect(bool isSelected)
    {
        // Losing selection always counts as a hover exit, but gaining it counts as hovering only
        // under the controller scheme.
        if (canPlay && (!isSelected || UICamera.currentScheme == UICamera.ControlScheme.Controller))
            OnHover(isSelected);
    }

    /// <summary>
    /// Play the specified sound.
    /// </summary>
    public void Play()
    {
        SoundManager.Instance.PlaySoundByKey(key, this.volume, this.pitch, false);
    }
}
