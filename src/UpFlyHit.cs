/*
 * After each StartPanel, sets the notification image to a randomly chosen sprite and sizes the
 * image to that sprite's rect.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UpFlyHit : UpFly
{

    public List<Sprite> sprites;
    public Sprite rainDropBossHit;
    public Image notificationimage;


    public override void AfterInit()
    {
        // The int overload of Random.Range excludes its upper bound, so i is always a valid index,
        // but sprites must hold at least one entry.
        int i = Random.Range(0, sprites.Count);
        notificationimage.rectTransform.sizeDelta = new Vector2(sprites[i].rect.width, sprites[i].rect.height);
        notificationimage.sprite = sprites[i];
    }
    
}
