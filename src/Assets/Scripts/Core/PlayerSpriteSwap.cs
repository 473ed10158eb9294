/*
 * Outside gameplay, each LateUpdate replaces the renderer's sprite with the same-named sprite from
 * subSprites, which LoadSprites fills from the Characters resource folder.
 */
using UnityEngine;

public class PlayerSpriteSwap : MonoBehaviour
{
    public SpriteRenderer sr;
    public Sprite[] subSprites;
    public string spriteSheetName;

    // Update is called once per frame
    void LateUpdate()
    {

        if (sr != null && !GameplayManager.inGame)
        {
            var spriteName = sr.sprite.name;
            // Matching is by exact name; no match leaves the current sprite as is.
            Sprite newSprite = System.Array.Find(subSprites, item => item.name == spriteName);

            if (newSprite)
            {
                sr.sprite = newSprite;
            }
        }
    }

    public void LoadSprites(string sheetName)
    {
        subSprites = Resources.LoadAll<Sprite>("Characters/" + sheetName);
        DLog.Log("Loading sprites from sheet: " + sheetName);
    }
}
