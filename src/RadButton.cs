/*
 * A Toggle whose image colour follows its state after each click: the pressed colour while on, the
 * normal colour while off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RadButton : Toggle
{
    public override void OnPointerClick(PointerEventData eventData)
    {
        // The base call flips the toggle first, so isOn below is already the new state.
        base.OnPointerClick(eventData);

        if (isOn)
        {
            image.color = colors.pressedColor;
        }
        else
        {
            image.color = colors.normalColor;
        }
    }
}
