/*
 * Holds the names of the MasterAudio sound groups an enemy or boss can use, set per prefab in the
 * inspector; SoundGroupAttribute marks each string as a sound group name. The class has no methods
 * and plays nothing itself, so whichever component reads a field decides when that sound plays.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class EnemySounds : MonoBehaviour {

    [SoundGroupAttribute]
    public string damageSound;
    [SoundGroupAttribute]
    public string deathSound;
    [SoundGroupAttribute]
    public string spawnSound;
    [SoundGroupAttribute]
    public string dashSound;
    [SoundGroupAttribute]
    public string alertSound;
    [SoundGroupAttribute]
    public string alertSound2;
    [SoundGroupAttribute]
    public string shieldHitSound;
    [SoundGroupAttribute]
    public string fireProjSound;
    [SoundGroupAttribute]
    public string fireProjSound2;
    [SoundGroupAttribute]
    public string jumpSound;
    [SoundGroupAttribute]
    public string landSound;
    [SoundGroupAttribute]
    public string slimeMoveSound;
    [SoundGroupAttribute]
    public string gargMoveSound;
    [SoundGroupAttribute]
    public string gargSwoopSound;
    [SoundGroupAttribute]
    public string ghostAmbientSound;
    [SoundGroupAttribute]
    public string teleportOutSound;
    [SoundGroupAttribute]
    public string teleportInSound;

    // Boss sounds
    [SoundGroupAttribute]
    public string bossAlarmSound;
    [SoundGroupAttribute]
    public string bossDropSound;
    [SoundGroupAttribute]
    public string bossTeleportInSound;
    [SoundGroupAttribute]
    public string bossTeleportOutSound;
    [SoundGroupAttribute]
    public string bossTeleportSweet;
    [SoundGroupAttribute]
    public string bossTeleportSweet2;
    [SoundGroupAttribute]
    public string subSpawnSound;
    [SoundGroupAttribute]
    public string warnSound;
    [SoundGroupAttribute]
    public string bossLandSound;
    [SoundGroupAttribute]
    public string bossExplodeSound;

    /// <summary>
    /// Sound names for the knight boss.
    /// </summary>
    [SoundGroupAttribute]
    public string bossKnightThudSound;
    [SoundGroupAttribute]
    public string bossKnightDizzySound;
    [SoundGroupAttribute]
    public string bossKnightVoice;

    /// <summary>
    /// Sound names for the lich boss.
    /// </summary>
    [SoundGroupAttribute]
    public string bossLichFireSound;
    [SoundGroupAttribute]
    public string bossLichFireballWarn;
    [SoundGroupAttribute]
    public string bossLichVoice;

    /// <summary>
    /// Typewriter and boss announcement sound names.
    /// </summary>
    [SoundGroupAttribute]
    public string typewriterSound;
    [SoundGroupAttribute]
    public string bossAnnounceSound;
    
    /// <summary>
    /// Two separate boss dash sounds, so a caller can pick either.
    /// </summary>
    [SoundGroupAttribute]
    public string bossDash1;
    [SoundGroupAttribute]
    public string bossDash2;

    /// <summary>
    /// finalAlarm is separate from bossAlarmSound and may name a different group.
    /// </summary>
    [SoundGroupAttribute]
    public string finalAlarm;
}
