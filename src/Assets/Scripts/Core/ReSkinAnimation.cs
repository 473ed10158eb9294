using UnityEngine;

public class ReSkinAnimation : MonoBehaviour
{
	public string spriteSheetName;
	public SpriteRenderer sRenderer;

	private Sprite[] subSprites;
	string spriteName;

	private Sprite newSprite;

	// Use this for initialization
	void Start()
	{
		// Loaded once; later changes to spriteSheetName are not picked up.
		subSprites = Resources.LoadAll<Sprite>("Characters/" + spriteSheetName);
	}

	// Update is called once per frame
	void LateUpdate()
	{
		
	}
}
