/*
 * Every LateUpdate, swaps each child sprite whose name is a number for the sprite at that index in
 * the Sprites/ sheet named spriteSheetName.
 */
using UnityEngine;
using System;

public class ReskinAnimation : MonoBehaviour
{
    public string spriteSheetName;

    void LateUpdate()
    {
        // Register sprites from spritesheets
        Sprite[] sprites = Resources.LoadAll<Sprite>("Sprites/" + spriteSheetName);
        if (sprites.Length == 0)
        {
            return;
        }
        foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer>())
        {
            try
            {
                int nb;
                // A sprite named "3" becomes sprites[3]; an out-of-range index keeps the current
                // sprite.
                if (int.TryParse(spriteRenderer.sprite.name, out nb))
                {
                    Sprite newSprite = nb >= 0 && nb < sprites.Length ? sprites[nb] : spriteRenderer.sprite;
                    spriteRenderer.sprite = newSprite;
                }
            }
            catch (Exception)
            {
                // skip
            }
        }
    }
}
