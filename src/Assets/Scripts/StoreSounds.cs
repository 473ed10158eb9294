// The store's sound-group names (Master Audio), set in the inspector.
using UnityEngine;
using DarkTonic.MasterAudio;

public class StoreSounds : MonoBehaviour
{
	[SoundGroupAttribute]
	public string soundButtonClickMinor; //minor toggle and scroll sounds

	[SoundGroupAttribute]
	public string soundButtonClickMajor; //major buttons

	[SoundGroupAttribute]
	public string soundStoreEnter; //store opens

	[SoundGroupAttribute]
	public string soundStoreExit; //store closes

	[SoundGroupAttribute]
	public string soundBuySuccess; //purchase went through

	[SoundGroupAttribute]
	public string soundBuyFail; //not enough coins or purchase failed
}
