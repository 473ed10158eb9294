using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Names of Master Audio sound groups set in the inspector. SoundGroupAttribute shows a group
/// picker, so each field holds a group name rather than an audio clip.
/// </summary>
public class ScoreSounds : MonoBehaviour
{

    [SoundGroupAttribute]
    public string soundButtonClickMinor; //minor toggle and scroll sounds

    [SoundGroupAttribute]
    public string soundButtonClickMajor; //major buttons, square buttons, etc

    [SoundGroupAttribute]
    public string soundScoreInitial; //score needle hitting initial score

    [SoundGroupAttribute]
    public string soundScoreMoveUp; //needle moving up to final score

    [SoundGroupAttribute]
    public string soundScoreAdd; //counter next to needle multiplier tick

    [SoundGroupAttribute]
    public string soundScoreNewHigh; //new high score is achieved

    [SoundGroupAttribute]
    public string soundBackToMain; //back to main menu button

    [SoundGroupAttribute]
    public string soundRetry; //retry button on post game screen

    [SoundGroupAttribute]
    public string soundFinalScore; //counter next to needle hits final score

    [SoundGroupAttribute]
    public string awardHit; //the counter next to tally for secret blue lives etc
}
