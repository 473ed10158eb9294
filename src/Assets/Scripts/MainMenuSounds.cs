/*
 * Holds only MasterAudio sound group names for button clicks, menu tweens, logo, unlock,
 * typewriter and quest sounds, filled in the inspector; the SoundGroup attribute marks each string
 * as a group name, and nothing here plays them.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class MainMenuSounds : MonoBehaviour {

	[SoundGroup]public string soundButtonClickMinor;
	[SoundGroup]public string soundButtonClickMajor;
	[SoundGroup]public string soundButtonClickPlay;
	[SoundGroup]public string soundButtonClickFasterPlay;
	[SoundGroup]public string soundMenuConfirm;
	[SoundGroup]public string soundMenuBack;
	[SoundGroup]public string soundMenuTweenUp;
	[SoundGroup]public string soundMenuTweenDown;
	[SoundGroup]public string soundGameStart;
	[SoundGroup]public string logoIn;
	[SoundGroup]public string logoFlash;
	[SoundGroup]public string controllerSound;
	[SoundGroup]public string mainLogoBackSound;
	[SoundGroup]public string woodHitSound;
	[SoundGroup]public string woodDestroy;
	[SoundGroup]public string startUnlockIn;
	[SoundGroup]public string startUnlockOut;
	[SoundGroup]public string typewriterSound;
	[SoundGroup]public string questIn;
}
