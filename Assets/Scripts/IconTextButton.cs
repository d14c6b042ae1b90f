/*
 * Fills in a button's icon, localized label, font size and click handler; any argument left null,
 * empty or zero keeps the button's current value.
 */
using TORVILOR;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using System;
using ContainerCoreMain;

public class IconTextButton : MonoBehaviour
{
    public Text       btnName;
    public Image      icon;

    public void Set(Sprite iconSprite = null, string nameKey = null, Action onClick = null, int fontSize = 0)
    {
        if (iconSprite)
        {
            icon.sprite = iconSprite;
        }
        if (!string.IsNullOrEmpty(nameKey))
        {
            btnName.text = I18N.Get(nameKey);
            btnName.font = I18N.Font(true);

            if (fontSize != 0)
                btnName.fontSize = fontSize;
        }
        // The handler is registered through OnUpClick and ignores the game object and event data
        // it receives.
        if (onClick != null)
            gameObject.OnUpClick((go, eventData)=>onClick(),true);
    }
}
