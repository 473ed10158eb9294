/*
 * Tracks and reports game achievements to two services: Google Play Games through Unity's Social
 * API and Game Center through GameCenterManager. On enable it subscribes to GameEvents for monster
 * kills, trap kills, resurrections and wins, and to Game Center's load callback; game code also
 * calls the public methods such as ForestBeat or EndlessCheevos directly. Static flags record
 * which achievements are already complete. They are only ever set to true, by either load callback
 * or by the combo timer, and each report method checks its flag first. Monster kills feed a
 * coroutine that counts kills in a 5 second and a 10 second window to award the two combo
 * achievements.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AchievementManager : MonoBehaviour {
      /// <summary>
      /// True while the Timer coroutine runs; HandleMonsterKill reads it so only one coroutine
      /// counts kills at a time.
      /// </summary>
      bool timerStarted;
      /// <summary>
      /// Kills counted in the current 5 second window; Timer clears it each time shortTimer runs
      /// out.
      /// </summary>
      int shortMonsterKills;
      /// <summary>
      /// Kills counted over the whole 10 second run of Timer; it is cleared only when the coroutine
      /// ends.
      /// </summary>
      int longMonsterKills;
      /// <summary>
      /// Seconds left in the current short window; Timer subtracts Time.deltaTime each frame and
      /// sets it back to 5 when it runs out.
      /// </summary>
      float shortTimer = 5f;
      /// <summary>
      /// Seconds left in the whole Timer run; when it drops below 0 the coroutine ends and resets
      /// all four counting fields.
      /// </summary>
      float longTimer = 10f;

      /// <summary>
      /// Completion flags are static, so every instance shares them and they keep their values
      /// across scene loads; code here only ever sets them to true.
      /// </summary>
      static bool achievedShort;
      static bool achievedLong;
      /// <summary>
      /// Set once both combo flags are true; HandleMonsterKill then stops starting the Timer
      /// coroutine.
      /// </summary>
      static bool skipChecks;
      static bool achievedGameWon;
      static bool achievedGameWonSword;
      static bool beatForest;
      static bool beatTown;
      static bool beatDungeon;
      static bool highScore;
      static bool achievedResurrect;
      static bool achievedTrapKill;
      static bool achievedFullHearts;
      static bool achievedEndless1;
      static bool achievedEndless2;
      static bool achievedEndless3;


      /// <summary>
      /// Ids matched against the Social.LoadAchievements results in LoadGoogleAchievements.
      /// </summary>
      const string achievementCompletionist         = "ACHIEVEMENT_ID_COMPLETIONIST";
      const string achievementYouAreTheDizzyKnight  = "ACHIEVEMENT_ID_DIZZY_KNIGHT";
      const string achievementComboKiller           = "ACHIEVEMENT_ID_COMBO_KILLER"; 
      const string achievementComboManiac           = "ACHIEVEMENT_ID_COMBO_MANIAC";    
      const string achievementExplorer              = "ACHIEVEMENT_ID_EXPLORER";
      const string achievementProspector            = "ACHIEVEMENT_ID_PROSPECTOR";
      const string achievementSpelunker             = "ACHIEVEMENT_ID_SPELUNKER";
      const string achievementHundredthousandaire   = "ACHIEVEMENT_ID_HUNDREDTHOUSANDAIRE";      
      const string achievementResurrection          = "ACHIEVEMENT_ID_RESURRECTION";
      const string achievementEntrapment            = "ACHIEVEMENT_ID_ENTRAPMENT";
      const string achievementHealthy               = "ACHIEVEMENT_ID_HEALTHY";
      const string achievementEndless               = "ACHIEVEMENT_ID_ENDLESS";
      const string achievementAdvancedEndless       = "ACHIEVEMENT_ID_ADVANCED_ENDLESS";
      const string achievementUltimateEndless       = "ACHIEVEMENT_ID_ULTIMATE_ENDLESS";

      /// <summary>
      /// Ids passed to Social.ReportProgress by the report methods below.
      /// </summary>
      const string reportCompletionist              = "REPORT_ID_COMPLETIONIST";
      const string reportYouAreTheDizzyKnight       = "REPORT_ID_DIZZY_KNIGHT";
      const string reportComboKiller                = "REPORT_ID_COMBO_KILLER";
      const string reportComboManiac                = "REPORT_ID_COMBO_MANIAC";
      const string reportExplorer                   = "REPORT_ID_EXPLORER";
      const string reportProspector                 = "REPORT_ID_PROSPECTOR";
      const string reportSpelunker                  = "REPORT_ID_SPELUNKER";
      const string reportHundredthousandaire        = "REPORT_ID_HUNDREDTHOUSANDAIRE";
      const string reportResurrection               = "REPORT_ID_RESURRECTION";
      const string reportEntrapment                 = "REPORT_ID_ENTRAPMENT";
      const string reportHealthy                    = "REPORT_ID_HEALTHY";
      const string reportEndless                    = "REPORT_ID_ENDLESS";
      const string reportAdvancedEndless            = "REPORT_ID_ADVANCED_ENDLESS";
      const string reportUltimateEndless            = "REPORT_ID_ULTIMATE_ENDLESS";
      

	void Start () 
      { 
            timerStarted = false;
            shortMonsterKills = 0;
            longMonsterKills = 0;
	}

      /// <summary>
      /// Subscribes each handler; OnDisable removes the same five, so a disabled manager stops
      /// reacting and the static events keep no reference to it.
      /// </summary>
      void OnEnable()
      {
            GameEvents.monsterKilled += HandleMonsterKill;
            GameEvents.trapKilledEvent += HandleTrapKill;
            GameEvents.playerResEvent += HandleResurrection;
            GameEvents.gameWon += HandleGameWon;
            GameCenterManager.OnAchievementsLoaded += OnAchievementsLoaded;
      }
      void OnDisable()
      {
            GameEvents.monsterKilled -= HandleMonsterKill;
            GameEvents.trapKilledEvent -= HandleTrapKill;
            GameEvents.playerResEvent -= HandleResurrection;
            GameEvents.gameWon -= HandleGameWon;
            GameCenterManager.OnAchievementsLoaded -= OnAchievementsLoaded;
      }

      /// <summary>
      /// Asks Social for the player's achievement list. The callback runs later, when the service
      /// answers, and sets the matching static flag for each achievement reported at 100 percent.
      /// </summary>
      public void LoadGoogleAchievements()
      {
            Social.LoadAchievements(achievements =>
            {
                  // An empty result only logs; no flag changes.
                  if (achievements.Length > 0)
                  {
                        Debug.Log("Got " + achievements.Length + " achievement instances");
                        string myAchievements = "My achievements:\n";
                        foreach (IAchievement achievement in achievements)
                        {
                              // Builds one log line per achievement: id, percent, completed flag
                              // and last report date.
                              myAchievements += string.Format("\t{0} {1} {2} {3}\n",
                                                          achievement.id,
                                                          achievement.percentCompleted,
                                                          achievement.completed, achievement.lastReportedDate);
                              // Each case sets its flag only when percentCompleted equals exactly
                              // 100, so partial progress leaves the flag unchanged; ids that match
                              // no case have no effect.
                              switch (achievement.id)
                              {
                                    case achievementComboKiller:
                                          if (achievement.percentCompleted == 100)
                                          {
                                                achievedShort = true;
                                          }
                                          break;
                                    case achievementComboManiac:
                                          if (achievement.percentCompleted == 100)
                                          {
                                                achievedLong = true;
                                          }
                                          break;
                                    case achievementCompletionist:
                                          if (achievement.percentCompleted == 100)
                                          {
                                                achievedGameWon = true;
                                          }
                                          break;
                                    case achievementYouAreTheDizzyKnight:
                                          if (achievement.percentCompleted == 100)
                                          {
                                                achievedGameWonSword = true;
                                          }
                                          break;
                                    case achievementExplorer:
                                          if (achievement.percentCompleted == 100)
                                          {
                                                beatForest = true;
                                          }
                                          break;
                                    case achievementProspector:
                                          if (achievement.percentCompleted == 100)
                                          {
                                                beatTown = true;
                                          }
                                          break;
                                    case achievementSpelunker:
                                          if (achievement.percentCompleted == 100)
                                          {
                                                beatDungeon = true;
                                          }
                                          break;
                                    case achievementHundredthousandaire:
                                          if (achievement.percentCompleted == 100)
                                          {
                                                highScore = true;
                                          }
                                          break;
                                    case achievementResurrection:
                                          if (achievement.percentCompleted == 100)
                                          {
                                                achievedResurrect = true;
                                          }
                                          break;
                                    case achievementEntrapment:
                                          if (achievement.percentCompleted == 100)
                                          {
                                                achievedTrapKill = true;
                                          }
                                          break;
                                    case achievementHealthy:
                                          if (achievement.percentCompleted == 100)
                                          {
                                                achievedFullHearts = true;
                                          }
                                          break;
                                    case achievementEndless:
                                          if (achievement.percentCompleted == 100)
                                          {
                                                achievedEndless1 = true;
                                          }
                                          break;
                                    case achievementAdvancedEndless:
                                          if (achievement.percentCompleted == 100)
                                          {
                                                achievedEndless2 = true;
                                          }
                                          break;
                                    case achievementUltimateEndless:
                                          if (achievement.percentCompleted == 100)
                                          {
                                                achievedEndless3 = true;
                                          }
                                          break;
                              }
                        }
                        // With both combo achievements done, kill counting is no longer needed, so
                        // skipChecks stops HandleMonsterKill from starting the Timer.
                        if(achievedLong && achievedShort)
                        {
                              skipChecks = true;
                        }
                        Debug.Log(myAchievements);
                  }
                  else
                        Debug.Log("No achievements returned");
            });

      }


      /// <summary>
      /// Game Center load callback registered in OnEnable; a failed result changes nothing. It
      /// reads each achievement's progress by its DK id and sets the same flags that
      /// LoadGoogleAchievements sets, so a completion found by either service counts.
      /// </summary>
      void OnAchievementsLoaded(SA.Common.Models.Result result) {
            if(result.IsSucceeded) {
                  DLog.Log("Achievemnts was loaded from IOS Game Center");
                  
                  float shortProgress = GameCenterManager.GetAchievementProgress("DKShortKills");
                  float longProgress = GameCenterManager.GetAchievementProgress("DKLongKills");
                  float gameWon = GameCenterManager.GetAchievementProgress("DKGameWon");
                  float gameWonWSword = GameCenterManager.GetAchievementProgress("DKGameWonSword");
                  float beatForestProg = GameCenterManager.GetAchievementProgress("DKBeatForest");
                  float beatTownProg = GameCenterManager.GetAchievementProgress("DKBeatTown");
                  float beatDungeonProg = GameCenterManager.GetAchievementProgress("DKBeatDungeon");
                  float hsProgress = GameCenterManager.GetAchievementProgress("DKMillionPoints");
                  float resProgress = GameCenterManager.GetAchievementProgress("DKResurrect");
                  float trapProgress = GameCenterManager.GetAchievementProgress("DKTrapKill");
                  float fhProgress = GameCenterManager.GetAchievementProgress("DKFullHearts");
                  float endlessP1 = GameCenterManager.GetAchievementProgress("DKEndless1");
                  float endlessP2 = GameCenterManager.GetAchievementProgress("DKEndless2");
                  float endlessP3 = GameCenterManager.GetAchievementProgress("DKEndless3");
                  

                  // A value below 100, for example 60 for partial progress, leaves the flag as it
                  // was; flags are never cleared here.
                  if(shortProgress == 100) {
                        achievedShort = true;
                  }
                  if(longProgress == 100) {
                        achievedLong = true;
                  }
                  if(gameWon == 100) {
                        achievedGameWon = true;
                  }
                  if(gameWonWSword == 100) {
                        achievedGameWonSword = true;
                  }
                  if(beatForestProg == 100) {
                        beatForest = true;
                  }
                  if(beatTownProg == 100) {
                        beatTown = true;
                  }
                  if(beatDungeonProg == 100) {
                        beatDungeon = true;
                  }
                  if(hsProgress == 100) {
                        highScore = true;
                  }
                  if(resProgress == 100) {
                        achievedResurrect = true;
                  }
                  if(trapProgress == 100) {
                        achievedTrapKill = true;
                  }
                  if(fhProgress == 100) {
                        achievedFullHearts = true;
                  }
                  if(endlessP1 == 100) {
                        achievedEndless1 = true;
                  }
                  if(endlessP2 == 100) {
                        achievedEndless2 = true;
                  }
                  if(endlessP3 == 100) {
                        achievedEndless3 = true;
                  }

                  if(achievedLong && achievedShort) {
                        skipChecks = true;
                  }
            }
      }

      /// <summary>
      /// Submits to Game Center by DK id and to Google by report id, each only while beatForest is
      /// false.
      /// </summary>
      public void ForestBeat() {
            DLog.Log("Forest Beat");
            if(!beatForest) {
                  GameCenterManager.SubmitAchievement(100, "DKBeatForest");
            }
            // Google
            if(!beatForest) {
                  Social.ReportProgress(reportExplorer, 100, (bool success) => {});
            }
      }
      /// <summary>
      /// Reports to Google only. beatTown is set only by the load callbacks, so until a load marks
      /// it complete, every call reports again.
      /// </summary>
      public void TownBeat() {
            DLog.Log("Town Beat");
            if(!beatTown) {
                  // Google
                  Social.ReportProgress(reportProspector, 100, (bool success) => {});
            }
      }
      /// <summary>
      /// Same pattern as TownBeat, guarded by beatDungeon.
      /// </summary>
      public void DungeonBeat() {
            DLog.Log("Dungeon Beat");
            if(!beatDungeon) {
                  // Google
                  Social.ReportProgress(reportSpelunker, 100, (bool success) => {}); 
            }
      }

      /// <summary>
      /// Handler for GameEvents.gameWon; it reports the completion achievement and, checked
      /// separately, the sword achievement.
      /// </summary>
      void HandleGameWon() {
            DLog.Log("GameWon Cheevo");
            if(!achievedGameWon) {
                  // Google
                  Social.ReportProgress(reportCompletionist, 100, (bool success) => {}); 
            }

            // The sword achievement depends on the name of the object found with the Weapon tag;
            // if several objects carry that tag, only the one FindGameObjectWithTag returns is
            // checked.
            if(!achievedGameWonSword) {
                  GameObject hitbox = GameObject.FindGameObjectWithTag("Weapon");
                  if(hitbox.name == "Sword") { 
                        DLog.Log("GameWonSword cheevo");
                        // Google
                        Social.ReportProgress(reportYouAreTheDizzyKnight, 100, (bool success) => {}); 
                  }
            } 
      }
      
      /// <summary>
      /// Handler for GameEvents.playerResEvent, guarded by achievedResurrect.
      /// </summary>
      void HandleResurrection() {
            DLog.Log("Res Achievement");
            if(!achievedResurrect) {
                  // Google
                  Social.ReportProgress(reportResurrection, 100, (bool success) => {}); 
            }
      }
      /// <summary>
      /// Reports the achievement with report id reportHundredthousandaire, guarded by highScore.
      /// </summary>
      public void MillionPoints() {
            DLog.Log("Million points cheevo");
            if(!highScore) {
                  // Google
                  Social.ReportProgress(reportHundredthousandaire, 100, (bool success) => {}); 
            }
      }
      /// <summary>
      /// Handler for GameEvents.monsterKilled; num is not used. StartCoroutine runs Timer up to its
      /// first yield at once, so timerStarted is already true and the loop has run once with the
      /// old counts before this kill is counted. Timer sees the first kill on the next frame.
      /// </summary>
      void HandleMonsterKill(int num) {
      if(!timerStarted && !skipChecks) {
            StartCoroutine("Timer");
      }
      shortMonsterKills++;
      longMonsterKills++;
      }


      /// <summary>
      /// Runs once per frame for about 10 seconds from the first kill. Example: kills at 1s, 2s,
      /// 3s, 4s and 4.5s bring shortMonsterKills to 5 before shortTimer reaches 0, so ComboKiller
      /// is reported. Three kills in the first 5 seconds and three in the next do not, because the
      /// short count is cleared at 5 seconds. Ten kills anywhere in the 10 seconds report
      /// ComboManiac.
      /// </summary>
      IEnumerator Timer() {
            timerStarted = true;

      // Windows are fixed from the start of the coroutine and do not slide: the short window
      // restarts at the 5 second mark whenever the kills happened.
      while(longTimer >= 0) {

            shortTimer -= Time.deltaTime;
            longTimer -= Time.deltaTime;

            // Setting the flag before reporting means each combo is reported at most once while
            // the process runs, even though the loop checks every frame.
            if(shortMonsterKills >= 5 && !achievedShort) {
                  achievedShort = true;
                  DLog.Log("Short MOnster Kill cheevo");
                  // Google
                  Social.ReportProgress(reportComboKiller, 100, (bool success) => {});
            }
            if(longMonsterKills >= 10 && !achievedLong) {
                  achievedLong = true;
                  DLog.Log("Long Monster Kill cheevo");
                  // Google
                  Social.ReportProgress(reportComboManiac, 100, (bool success) => {});
            }
            
            if(shortTimer <= 0) {
                  // Clearing the short count at each 5 second mark makes it a per-window count;
                  // longMonsterKills is left alone, so it keeps the 10 second total.
                  shortMonsterKills = 0;
                  shortTimer = 5f;
            }
            yield return null;
      }
            
            // Resets all counters so the next kill after this run starts a fresh 10 second window.
            // timerStarted is cleared last, after which HandleMonsterKill can start a new
            // coroutine.
            longTimer = 10f;
            shortTimer = 5f;
            shortMonsterKills = 0;
            longMonsterKills = 0;
            timerStarted = false;
   
      }

      /// <summary>
      /// Handler for GameEvents.trapKilledEvent; num and pos are not used.
      /// </summary>
      void HandleTrapKill(int num, Vector3 pos) {
            DLog.Log("Trap kill cheevo");
            if(!achievedTrapKill) {
                  // Google
                  Social.ReportProgress(reportEntrapment, 100, (bool success) => {});
            }
      }
      public void FullHearts() {
            DLog.Log("Fullhearts");
            if(!achievedFullHearts) {
                  // Google
                  Social.ReportProgress(reportHealthy, 100, (bool success) => {});
            }
      }

      /// <summary>
      /// Only the exact levels 9, 24 and 50 report; any other level does nothing. The
      /// achievedEndless flags are not checked, so reaching one of those levels reports again each
      /// time.
      /// </summary>
      public void EndlessCheevos(int level) {
            DLog.Log("CHECKING FOR Endless Cheevo");

            if(level == 9) {
                  // Google
                  Social.ReportProgress(reportEndless, 100, (bool success) => {});
            }
            else if(level == 24) {
                  // Google
                  Social.ReportProgress(reportAdvancedEndless, 100, (bool success) => {});
            }
            else if(level == 50) {
                  // Google
                  Social.ReportProgress(reportUltimateEndless, 100, (bool success) => {});
            } 
      }



}
