/*
 * Tracks player progress toward the three quests in the current slots and grants their rewards.
 * GameEvents handlers and public calls raise run counters, and the QuestListener coroutine polls
 * CheckForQuestCompletion for each slot every questCheckInterval seconds. A quest that meets its
 * goal is written into unlockMan.completedQuestSession and saved through GameStorage. Its slot
 * index is then queued in questCompletions, and QuestListener shows one queued card at a time
 * through QuestDisplay, gated by sequencePlaying. Separately, UpdateProgressField queues slots
 * whose displayed count changed, and UpdateFieldCoro shows each one as "current/goal" on
 * updateField for a second.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DarkTonic;
using DragonBones;
using DG.Tweening;
using UnityEngine.UI;
using Boomlagoon.JSON;

public class QuestCompletionListener: MonoBehaviour {
 
   
   /// <summary>
   /// Seconds between polling passes in QuestListener; it is waited with WaitForSeconds, so it
   /// follows Time.timeScale.
   /// </summary>
   public float questCheckInterval = 1f;
   /// <summary>
   /// Seconds of real time the finished quest card stays fully shown before the fade-out tweens
   /// start.
   /// </summary>
   public float questPresentLength = 2f;
   /// <summary>
   /// Keeps the QuestListener loop running; set by StartListener and cleared by HandlePlayerDeath.
   /// </summary>
   private bool checkForQuestCompletion;
   public RandomQuestData rqd;
   public UnlockManager unlockMan;
   public EnemySpawner campSpawner;
   public EndlessSpawner endSpawner;
   public ScoreCalculator score;
   private bool bItemBought;
   internal bool healthPotionUsed;
   internal bool invulnQuestDone;
   internal bool mayhemQuestDone;
   internal bool resQuestDone;
   internal bool comboQuestCampaignDone;
   internal bool comboQuestEndlessDone;
   public int rand1EnemyIndex;
   public int rand2EnemyIndex;
   public int itemUseCount;
   public int[] itemUses;
   /// <summary>
   /// Per-run counters compared against quest goals; HandlegameReset zeroes them.
   /// </summary>
   private int bigHeartPickups;
   private int crystalPickups;
   private int deflections;
   private int trapsKilled;
   public bool lowHealthQuestDone;
   public bool level1Start;
   public bool advancedStart;
   private int advancedLevelNumber;
   private int abilityKills;
   /// <summary>
   /// Raised by RewardItem or RewardRandItem inside the quest switch and consumed right after the
   /// switch in the same CheckForQuestCompletion call.
   /// </summary>
   private bool questCompleted;
   /// <summary>
   /// Queue of slot indices (0-2) whose completion card is still waiting to be shown; QuestListener
   /// takes from the front.
   /// </summary>
   internal List<int> questCompletions;
   public dfSprite questCompleteBanner;
   public dfLabel questHeaderlabel;
   public dfLabel questLineLabel;
   public dfSprite questBackground;
   public dfSprite questCheck;
   public dfSpriteAnimation checkAnim;
   public dfLabel googRewardLabel;
   public int googRewardA;
   public int googRewardB;
   public int googRewardC;
   
   private bool playSound;
   private bool sequencePlaying;
   /// <summary>
   /// Banner width as laid out in the scene, read in Start before any tween shrinks it;
   /// QuestDisplay grows the banner back to this value.
   /// </summary>
   private float bannerWidth;
   public Transform fwPrefab;
   public Transform[] fwPos;
   
   /// <summary>
   /// Real-time deadline for the busy-wait loops in QuestDisplay and Fireworks, which use
   /// Time.realtimeSinceStartup so they keep running when timeScale is 0.
   /// </summary>
   private float endingTime;
   public string googleQuestName;
   public string googleRewardString;
   
   /// <summary>
   /// Progress for each quest slot, indexed 0-2: goal, latest value, and the value last pushed to
   /// updateField, so the field is only refreshed when the number changes.
   /// </summary>
   private int[] goalNums; 
   private int[] currentNums;
   private int[] previousNums;
   bool[] questUpdateComplete;
   
   [SoundGroup]
   public string fireworksSound;
   [SoundGroup]
   public string scrollSound;
   public dfLabel updateField;
   /// <summary>
   /// Slot indices waiting to be shown on updateField; a slot may appear more than once if it
   /// changed several times.
   /// </summary>
   public List<int> questsToUpdate;
   private bool fieldRunning;

   /// <summary>
   /// Kill counters read by SelectEnemyScoreVal and the quest checks; the seven normal-enemy
   /// counters are raised in HandleMonsterScoreNotify.
   /// </summary>
   public int bossSlimeNum, bossKnightNum, bossLichNum, slimeNum, dashNum, shotNum, chargeNum, gargNum, ghostNum, magicNum;
   
   
   Dictionary<int, string> textStrings;
   string retrievedText;
  

   /// <summary>
   /// origTextScale holds a label's scale before any shrink, so TestScale can restore it before
   /// measuring new text instead of shrinking an already shrunk size.
   /// </summary>
   private float textScale;
   private float origTextScale;
   private dfLabel lastLabel;
	
   /// <summary>
   /// playerResEvent gets two handlers, so a single res marks the res quest done and also counts as
   /// an item use.
   /// </summary>
   private void OnEnable()
   {
	   	GameEvents.itemBought += HandleitemBought;
		GameEvents.gameReset += HandlegameReset;
   		GameEvents.playerResEvent += HandleplayerResEvent;
   		GameEvents.itemUsedEvent += HandleItemUsed;
   		GameEvents.playerResEvent += HandleRes;
   		GameEvents.pickupBigHeart += HandlepickupBigHeart;
   		GameEvents.trophyGainedEvent += HandletrophyGainedEvent;
   		GameEvents.trapKilledEvent += HandletrapKilledEvent;
   		GameEvents.gameStart += HandlegameStart;
   	    GameEvents.abilityKill += HandleabilityKill;
   	   GameEvents.monsterScore += HandleMonsterScoreNotify;
   	GameEvents.changedLanguage += GetStrings;
   		GameEvents.playerDead += HandlePlayerDeath;
   }

   /// <summary>
   /// Maps a monster score id 1-7 to its kill counter; other ids are ignored, and nothing is
   /// counted while Tutorial.inTutorial is set.
   /// </summary>
   void HandleMonsterScoreNotify (int num, Vector3 pos)
   {
	if(!Tutorial.inTutorial) {
	
		DLog.Log("Kill notified for id: " + num);
		switch (num) {
	   		case 1: 
			slimeNum++;
			break;

			case 2: 
			chargeNum++;
			break;

			case 3: 
			gargNum++;
			break;

			case 4: 
			ghostNum++;
			break;

			case 5: 
			dashNum++;
			break;

			case 6: 
			shotNum++;
			break;

			case 7: 
			magicNum++;
			break;
			
			}
	}
   }
	/// <summary>
	/// Removes exactly the handlers added in OnEnable, so a disabled listener keeps no counters
	/// running.
	/// </summary>
	private void OnDisable()
   	{
	   GameEvents.itemBought -= HandleitemBought;
		GameEvents.gameReset -= HandlegameReset;
   		GameEvents.playerResEvent -= HandleplayerResEvent;
   		GameEvents.itemUsedEvent -= HandleItemUsed;
   		GameEvents.playerResEvent -= HandleRes;
   		GameEvents.pickupBigHeart -= HandlepickupBigHeart;
   		GameEvents.trophyGainedEvent -= HandletrophyGainedEvent;
   		GameEvents.trapKilledEvent -= HandletrapKilledEvent;
   		GameEvents.gameStart -= HandlegameStart;
		GameEvents.abilityKill -= HandleabilityKill;
   		GameEvents.monsterScore -= HandleMonsterScoreNotify;
   GameEvents.changedLanguage -= GetStrings;
   		GameEvents.playerDead -= HandlePlayerDeath;
	}

/// <summary>
/// Ends the QuestListener loop; the coroutine exits after its current wait finishes, without
/// running another check pass.
/// </summary>
void HandlePlayerDeath()
{
	checkForQuestCompletion = false;
}
	
	void HandleabilityKill ()
	{
	 	abilityKills++;   
	}

	/// <summary>
	/// Level 0 or 1 marks a run started from the beginning, which quests 98 and 99 require.
	/// Otherwise, in mode 3 endless, the current endless level is saved as the baseline for quest
	/// 100, which counts only levels cleared after it.
	/// </summary>
	void HandlegameStart(int level)
	{
		DLog.Log("Game start event received with level: " + level);
		if(level == 0 || level == 1)
		{
		    level1Start = true;
		}
		else if (AppOptions.mode == 3 && AppOptions.endless)
		{
		 advancedStart = true;
		 advancedLevelNumber = endSpawner.levelNumber; 
		}
	}
	
	void HandletrapKilledEvent (int id, Vector3 pos)
	{
	 	trapsKilled++;   
	}

	void HandletrophyGainedEvent (Vector3 pos)
	{
	 	crystalPickups++;   
	}

	void HandlepickupBigHeart (int num)
	{
		bigHeartPickups++;		
	}

	/// <summary>
	/// Raised on playerResEvent together with HandleRes; it satisfies quest 16 for the rest of the
	/// session, and HandlegameReset does not clear it.
	/// </summary>
	void HandleplayerResEvent ()
	{
	 	resQuestDone = true;   
	}
	
	/// <summary>
	/// Restarts per-run state: the progress queues and arrays, the run counters, and the item-use
	/// slots. Enemy kill counters, level1Start, advancedStart and the quest-done flags other than
	/// lowHealthQuestDone keep their values.
	/// </summary>
	void HandlegameReset()
	{
	 	fieldRunning = false;
		questsToUpdate = new List<int>();
		sequencePlaying = false;
		healthPotionUsed = false;
		bItemBought = false;
		itemUseCount = 0;
		bigHeartPickups = 0;
		crystalPickups = 0;
		lowHealthQuestDone = false;
		deflections = 0;
		trapsKilled = 0;
		abilityKills = 0;
	
	goalNums = new int[3]; 
	previousNums = new int[3];
	 currentNums = new int[3];
	 questUpdateComplete = new bool[3];
	questsToUpdate.Clear();
		questCompletions.Clear();
	updateField.Text = string.Empty;
	updateField.IsVisible = false;
	   // Zeroes each slot in place, so the six-entry array made in Start keeps its length.
	   for(int i=0; i < itemUses.Length; i++)
	   {
	    itemUses[i] = 0;
	   }
	}
	
	void HandleitemBought ()
	{
		DLog.Log("Item was bought", Color.magenta);
		bItemBought = true;
	}
    
    void HandleItemUsed (int i)
    {
	    itemUseCount++;
   	}
   	
   	/// <summary>
   	/// Counts a res as an item use and as a use of item slot 1.
   	/// </summary>
   	void HandleRes()
   	{
	    itemUseCount++;
    	itemUses[1]++;
   	}
   	
	/// <summary>
	/// Public counter for quest 96; called from outside this class each time a projectile is
	/// deflected.
	/// </summary>
	public void DeflectedProjectile()
	{
	 	deflections++;   
	}
    
    /// <summary>
    /// Index must lie within the six slots allocated in Start (0-5).
    /// </summary>
    public void TrackItemCount(int index)
    {
	    itemUses[index]++;
    }
	
	/// <summary>
	/// Initial setup; the collections must exist before any event handler or
	/// CheckForQuestCompletion uses them, and all quest card pieces start hidden until QuestDisplay
	/// shows them.
	/// </summary>
	void Start()
	{
	 	questsToUpdate = new List<int>();
	      // Captured before the first QuestDisplay, which sets the width to 50 and tweens it back
	      // to this value.
	      bannerWidth = questCompleteBanner.Width;
	      googRewardLabel.IsVisible = false;
	      GetStrings();
    itemUses = new int[6];
	   
	    questCompletions = new List<int>();
		questCompleteBanner.IsVisible = false;
		questHeaderlabel.IsVisible = false;
		questLineLabel.IsVisible = false;
		questBackground.IsVisible = false;
		questCheck.IsVisible = false;
		goalNums = new int[3]; 
		previousNums = new int[3];
	 currentNums = new int[3];
	 questUpdateComplete = new bool[3];
	 updateField.IsVisible = false;
	}

       /// <summary>
       /// Loads the localized string table from the object tagged "Dict" and sets the card header
       /// to entry 3605. It runs again on changedLanguage; if the key is missing, TryGetValue
       /// leaves retrievedText null.
       /// </summary>
       void GetStrings() {
	       textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;
	       textStrings.TryGetValue(3605, out retrievedText);
	       questHeaderlabel.Text = retrievedText;
       }
	
	public void Level1Start()
	{
	 	level1Start = true;   
	}
	
	/// <summary>
	/// Queues a slot and starts the display coroutine only if none is running; an already running
	/// coroutine picks up the new entry from the shared list.
	/// </summary>
	private void UpdateProgressField(int index)
	{
		DLog.Log("UpdateProgressField() index: " + index);
		questsToUpdate.Add(index);
		if(!fieldRunning)
		StartCoroutine(UpdateFieldCoro());
	}
	
	/// <summary>
	/// fieldRunning becomes true before the first yield, so calls made in the same frame do not
	/// start a second copy.
	/// </summary>
	IEnumerator UpdateFieldCoro()
	{
	   while(questsToUpdate.Count > 0)
	   {
		   fieldRunning = true;
		   // Shows each queued slot for one second, always reading the live current/goal numbers,
		   // so a slot queued twice shows its latest value both times.
		   while(questsToUpdate.Count > 0)
		   {
		   DLog.Log("Updating quest index: " + questsToUpdate[0], Color.yellow);
		   updateField.IsVisible = true;
		   updateField.Text = currentNums[questsToUpdate[0]] + "/" + goalNums[questsToUpdate[0]];
		   updateField.Opacity = 1f;
		   // List.Remove deletes the first equal entry, which here is the front item just shown.
		   questsToUpdate.Remove(questsToUpdate[0]);
		   yield return new WaitForSeconds(1f);
	   }
	   // Fades the field out over 0.15 s once the queue is empty; the outer loop then runs again
	   // if new slots were queued during the fade.
	   DOTween.To(()=> updateField.Opacity, x=> updateField.Opacity = x, 0, 0.15f);
	   yield return new WaitForSeconds(0.15f);
	   updateField.Text = string.Empty;
	   updateField.IsVisible = false;
	 }
	   fieldRunning = false;
	}
	

	/// <summary>
	/// Checks one quest in slot questIndex (0-2) against its goal for questID. Fixed quests use ids
	/// 0-18 and call RewardItem; random quests use 90-101 and call RewardRandItem. inGameCheck
	/// decides whether a completion is queued for the on-screen card.
	/// </summary>
	public void CheckForQuestCompletion(int questID, int questIndex, bool inGameCheck = false)
	{
		bool bypassCheck = false;
		// Locked slots and quest ids already stored in any completedQuestSession entry are
		// skipped, so a finished quest is not rewarded twice in a session.
		if(unlockMan.availableQuests[questIndex].locked)
		{
			bypassCheck = true;
		}
		for(int i =0; i < unlockMan.completedQuestSession.Length; i++)
			{
				if (unlockMan.completedQuestSession[i] == questID)
				{
					bypassCheck = true;
				}
			}
		
		// Nothing is checked or rewarded in demo mode.
		if(!bypassCheck && !AppOptions.demoMode)
		{
	      switch (questID) {
		  	  case 0: 
		  	  // Shows the campaign level as one-based. Example: levelNumber 1 gives "2/3"; the
		  	  // quest completes at levelNumber 2, shown as 3/3, and questUpdateComplete then stops
		  	  // further updates for this slot.
		  	  currentNums[questIndex] = campSpawner.levelNumber + 1;
			      goalNums[questIndex] = 3;
		  	  if(currentNums[questIndex] != previousNums[questIndex] && !questUpdateComplete[questIndex])
		  	  {
			  	  UpdateProgressField(questIndex);
			  	  previousNums[questIndex] = currentNums[questIndex];
			      if(currentNums[questIndex] >= goalNums[questIndex])
			      {
				      questUpdateComplete[questIndex] = true;
			      }
		  	  }
		  	  // && binds tighter than ||, so cheatAllQuests completes the quest in any mode; the
		  	  // same pattern holds in every case below.
		  	  if(!AppOptions.endless &&  campSpawner.levelNumber >= 2 || unlockMan.cheatAllQuests){
				    DLog.Log("Quest 0 complete");
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedQuest", 1);
					RewardItem(questID);				    
					}
					 break;
	          case 1: 
	          if(bItemBought || unlockMan.cheatAllQuests){
			    DLog.Log("Quest 1 complete");
			    unlockMan.completedQuestSession[questIndex] = questID;
			    GameStorage.SetValue("CompletedQuest", 1);
				RewardItem(questID);		    
			    }
	          break;
		      case 2: 
		      // Typical counter quest: refresh the progress field only when the value changed
		      // since the last push, then complete once the goal is reached.
		      currentNums[questIndex] = slimeNum;
		      goalNums[questIndex] = 20;
		      if(currentNums[questIndex] != previousNums[questIndex])
		      {
			      UpdateProgressField(questIndex);
			      previousNums[questIndex] = currentNums[questIndex];

		      }
			  if(slimeNum >= 20 || unlockMan.cheatAllQuests)
			  {
			   	DLog.Log("Quest 2 complete");
			    unlockMan.completedQuestSession[questIndex] = questID;
			    GameStorage.SetValue("CompletedQuest", 1);
				RewardItem(questID);			   
			   }
		      break;
		      
		      case 3: 
			      currentNums[questIndex] = ScoreCalculator.scoreHolder;
			      goalNums[questIndex] = 10000;
		      // Score is pushed only after it rises at least 500 over the last pushed value.
		      // Example: last 0, score 480 gives no update; score 520 updates and the next update
		      // needs 1020 or more.
		      if(currentNums[questIndex] - previousNums[questIndex] >= 500)
		      {
			      UpdateProgressField(questIndex);
			      previousNums[questIndex] = currentNums[questIndex];

		      }
				if(ScoreCalculator.scoreHolder >= 10000 || unlockMan.cheatAllQuests){
				    DLog.Log("Quest 3 complete");
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedQuest", 1);
					RewardItem(questID);		    
				    }
		      break;
		      
		      case 4: 
				if(healthPotionUsed || unlockMan.cheatAllQuests){
				    DLog.Log("Quest 4 complete");
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedQuest", 1);
					RewardItem(questID);		    
				    }
		      break;
		      
		      case 5: 
		      // Endless level quest; the displayed value updates in any mode, but completion needs
		      // AppOptions.endless.
		      currentNums[questIndex] = endSpawner.levelNumber;
			      goalNums[questIndex] = 5;
		      if(currentNums[questIndex] != previousNums[questIndex])
		      {
			      UpdateProgressField(questIndex);
			      previousNums[questIndex] = currentNums[questIndex];
		      }
				if((AppOptions.endless && endSpawner.levelNumber >= 5) || unlockMan.cheatAllQuests){
				    DLog.Log("Quest 5 complete");
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedQuest", 1);
					RewardItem(questID);		    
				    }
		      break;
		      
		      case 6: 
				      currentNums[questIndex] = chargeNum;
			      goalNums[questIndex] = 5;
		      if(currentNums[questIndex] != previousNums[questIndex])
		      {
			      UpdateProgressField(questIndex);
			      previousNums[questIndex] = currentNums[questIndex];
		      }
				if(chargeNum >= 5 || unlockMan.cheatAllQuests){
				    DLog.Log("Quest 6 complete");
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedQuest", 1);
					RewardItem(questID);
				    }
		      break;
		      
		      case 7: 
		      	currentNums[questIndex] = score.objectBreaks;
			      goalNums[questIndex] = 5;
		      if(currentNums[questIndex] != previousNums[questIndex])
		      {
			      UpdateProgressField(questIndex);
			      previousNums[questIndex] = currentNums[questIndex];
		      }
		      	DLog.Log("Object breaks: " + score.objectBreaks, Color.magenta);
				if(score.objectBreaks >= 5 || unlockMan.cheatAllQuests){
				    DLog.Log("Quest 7 complete");
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedQuest", 1);
					RewardItem(questID);
				    }
		      break;
		      
		      case 8: 
				if(bossSlimeNum > 0 || unlockMan.cheatAllQuests){
				    DLog.Log("Quest 8 complete");
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedQuest", 1);
					RewardItem(questID);
				    
				    }
		      break;
		      
		      case 9: 
				if(score.trapKills > 0 || unlockMan.cheatAllQuests){
				    DLog.Log("Quest 9 complete");
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedQuest", 1);
					RewardItem(questID);
				    
				    }
		      break;
		      
		      case 10: 
		      currentNums[questIndex] = ScoreCalculator.scoreHolder;
			  goalNums[questIndex] = 10000;
		      if(currentNums[questIndex] - previousNums[questIndex] >= 500)
		      {
			      UpdateProgressField(questIndex);
			      previousNums[questIndex] = currentNums[questIndex];
		      }
				if(score.finalScore >= 25000 || unlockMan.cheatAllQuests){
				    DLog.Log("Quest 10 complete");
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedQuest", 1);
					RewardItem(questID);
				    }
		      break;
		      
		      case 11: 
				if(invulnQuestDone || unlockMan.cheatAllQuests){
				    DLog.Log("Quest 11 complete");
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedQuest", 1);
					RewardItem(questID);
				    }
		      break;
		      
		      case 12: 
				if(ghostNum > 0 || unlockMan.cheatAllQuests){
				    DLog.Log("Quest 12 complete");
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedQuest", 1);
					RewardItem(questID);
				    }
		      break;
		      
		      case 13: 
				if(comboQuestCampaignDone || unlockMan.cheatAllQuests){
				    DLog.Log("Quest 13 complete");
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedQuest", 1);
					RewardItem(questID);
				    }		      
				break;
		      
		      case 14: 
				if(mayhemQuestDone || unlockMan.cheatAllQuests){
				    DLog.Log("Quest 14 complete");
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedQuest", 1);
					RewardItem(questID);
				    }
		      break;
		      
		      case 15: 
		      currentNums[questIndex] = endSpawner.levelNumber;
		      goalNums[questIndex] = 10;
		      if(currentNums[questIndex] != previousNums[questIndex])
		      {
			      UpdateProgressField(questIndex);
			      previousNums[questIndex] = currentNums[questIndex];
		      }
				if((AppOptions.endless && endSpawner.levelNumber >= 10) || unlockMan.cheatAllQuests){
				    DLog.Log("Quest 15 complete");
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedQuest", 1);
					RewardItem(questID);
				    }
		      break;
		      
		      case 16: 
				if(resQuestDone || unlockMan.cheatAllQuests){
				    DLog.Log("Quest 16 complete");
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedQuest", 1);
					RewardItem(questID);
				    }
		      break;
		      
		      case 17: 
				if(comboQuestEndlessDone || unlockMan.cheatAllQuests){
				    DLog.Log("Quest 17 complete");
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedQuest", 1);
					RewardItem(questID);
				    }
		      break;
		      
		      case 18: 
				if(bossLichNum > 0 || unlockMan.cheatAllQuests){
				    DLog.Log("Quest 18 complete");
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedQuest", 1);
					RewardItem(questID);
				    }
		      break;
		      
		      case 90: 
		      // Random kill quest: killIndex selects the enemy counter through
		      // SelectEnemyScoreVal, and killGoal comes from the quest data in this slot.
		      currentNums[questIndex] = SelectEnemyScoreVal(unlockMan.availableQuests[questIndex].killIndex);
		      goalNums[questIndex] = unlockMan.availableQuests[questIndex].killGoal;
		      if(currentNums[questIndex] != previousNums[questIndex])
		      {
			      UpdateProgressField(questIndex);
			      previousNums[questIndex] = currentNums[questIndex];
		      }
				if(SelectEnemyScoreVal(unlockMan.availableQuests[questIndex].killIndex) >= unlockMan.availableQuests[questIndex].killGoal || unlockMan.cheatAllQuests)
				{
				    DLog.Log("Kill goal achieved", Color.green);
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedRandQuest", 1);
				    DLog.Log("RQD GO name: " + rqd.gameObject.name);
				    DLog.Log("QC length: " + rqd.questCompletions.Length);
				    // Each random quest id adds to its own rqd.questCompletions entry: 90 uses
				    // entry 0, and so on up to 101 using entry 11.
				    rqd.questCompletions[0] += 1;
					RewardRandItem(questID);				
				    }
		      break;
		      
		      case 91: 
		      	currentNums[questIndex] = SelectEnemyScoreVal(unlockMan.availableQuests[questIndex].killIndex);
		      goalNums[questIndex] = unlockMan.availableQuests[questIndex].killGoal;
		      if(currentNums[questIndex] != previousNums[questIndex])
		      {
			      UpdateProgressField(questIndex);
			      previousNums[questIndex] = currentNums[questIndex];
		      }
		      DLog.Log("Kill goal is: " + unlockMan.availableQuests[questIndex].killGoal + " You killed: " + SelectEnemyScoreVal(unlockMan.availableQuests[questIndex].killIndex), Color.cyan);
				if(SelectEnemyScoreVal(unlockMan.availableQuests[questIndex].killIndex) >= unlockMan.availableQuests[questIndex].killGoal || unlockMan.cheatAllQuests)
				{
				    DLog.Log("Kill goal achieved", Color.green);
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedRandQuest", 1);
				    DLog.Log("RQD GO name: " + rqd.gameObject.name);
				    DLog.Log("QC length: " + rqd.questCompletions.Length);
				    rqd.questCompletions[1] += 1;
					RewardRandItem(questID);
				    }
		      break;
		      
		      case 92: 
		      currentNums[questIndex] = crystalPickups;
		      goalNums[questIndex] = unlockMan.availableQuests[questIndex].scoreGoal;
		      if(currentNums[questIndex] != previousNums[questIndex])
		      {
			      UpdateProgressField(questIndex);
			      previousNums[questIndex] = currentNums[questIndex];
		      }
		      DLog.Log("Crystal pickups: " + crystalPickups + " and goal: " + unlockMan.availableQuests[questIndex].scoreGoal, Color.cyan);
				if(crystalPickups >= unlockMan.availableQuests[questIndex].scoreGoal || unlockMan.cheatAllQuests)
				{
				    DLog.Log("Kill goal achieved", Color.green);
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedRandQuest", 1);
				    DLog.Log("RQD GO name: " + rqd.gameObject.name);
				    DLog.Log("QC length: " + rqd.questCompletions.Length);
				    rqd.questCompletions[2] += 1;
					RewardRandItem(questID);
				    }
		      break;
		      
		      case 93: 
		      currentNums[questIndex] = bigHeartPickups;
		      goalNums[questIndex] = unlockMan.availableQuests[questIndex].scoreGoal;
		      if(currentNums[questIndex] != previousNums[questIndex])
		      {
			      UpdateProgressField(questIndex);
			      previousNums[questIndex] = currentNums[questIndex];
		      }
		      DLog.Log("Big heart pickups: " + bigHeartPickups + " and goal: " + unlockMan.availableQuests[questIndex].scoreGoal, Color.cyan);
				if(bigHeartPickups >= unlockMan.availableQuests[questIndex].scoreGoal || unlockMan.cheatAllQuests)
				{
				    DLog.Log("Kill goal achieved", Color.green);
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedRandQuest", 1);
				    DLog.Log("RQD GO name: " + rqd.gameObject.name);
				    DLog.Log("QC length: " + rqd.questCompletions.Length);
				    rqd.questCompletions[3] += 1;
					RewardRandItem(questID);
				    }
		      break;
		      
		      case 94: 
		      currentNums[questIndex] = itemUseCount;
		      goalNums[questIndex] = unlockMan.availableQuests[questIndex].itemGoal;
		      if(currentNums[questIndex] != previousNums[questIndex])
		      {
			      UpdateProgressField(questIndex);
			      previousNums[questIndex] = currentNums[questIndex];
		      }
		      DLog.Log("Item use count: " + itemUseCount + " and goal: " + unlockMan.availableQuests[questIndex].itemGoal, Color.cyan);
				if(itemUseCount >= unlockMan.availableQuests[questIndex].itemGoal || unlockMan.cheatAllQuests)
				{
				    DLog.Log("Kill goal achieved", Color.green);
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedRandQuest", 1);
				    DLog.Log("RQD GO name: " + rqd.gameObject.name);
				    DLog.Log("QC length: " + rqd.questCompletions.Length);
				    rqd.questCompletions[4] += 1;
					RewardRandItem(questID);
				    }
		      break;
		      
		      case 95: 
				if(lowHealthQuestDone || unlockMan.cheatAllQuests)
				{
				    DLog.Log("Kill goal achieved", Color.green);
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedRandQuest", 1);
				    // The low-health flag is cleared after being used, so a later quest 95 needs a
				    // new low-health event.
				    lowHealthQuestDone = false;
				    DLog.Log("RQD GO name: " + rqd.gameObject.name);
				    DLog.Log("QC length: " + rqd.questCompletions.Length);
				    rqd.questCompletions[5] += 1;
					RewardRandItem(questID);
				    }
		      break;
		      
		      case 96: 
		      currentNums[questIndex] = deflections;
		      goalNums[questIndex] = unlockMan.availableQuests[questIndex].scoreGoal;
		      if(currentNums[questIndex] != previousNums[questIndex])
		      {
			      UpdateProgressField(questIndex);
			      previousNums[questIndex] = currentNums[questIndex];
		      }
				if(deflections >= unlockMan.availableQuests[questIndex].scoreGoal || unlockMan.cheatAllQuests)
				{
				    DLog.Log("Kill goal achieved", Color.green);
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedRandQuest", 1);
				    DLog.Log("RQD GO name: " + rqd.gameObject.name);
				    DLog.Log("QC length: " + rqd.questCompletions.Length);
				    rqd.questCompletions[6] += 1;
					RewardRandItem(questID);
				    }
		      break;
		      
		      case 97: 
		      currentNums[questIndex] = trapsKilled;
		      goalNums[questIndex] = unlockMan.availableQuests[questIndex].scoreGoal;
		      if(currentNums[questIndex] != previousNums[questIndex])
		      {
			      UpdateProgressField(questIndex);
			      previousNums[questIndex] = currentNums[questIndex];
		      }
				if(trapsKilled >= unlockMan.availableQuests[questIndex].scoreGoal || unlockMan.cheatAllQuests)
				{
				    DLog.Log("Kill goal achieved", Color.green);
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedRandQuest", 1);
				    DLog.Log("RQD GO name: " + rqd.gameObject.name);
				    DLog.Log("QC length: " + rqd.questCompletions.Length);
				    rqd.questCompletions[7] += 1;
					RewardRandItem(questID);
				    }
		      break;
		      
		      case 98: 
		      // Progress for the campaign level quest is shown only when the run started at level
		      // 0 or 1; completion needs that too, and it also needs campaign mode.
		      if(level1Start) {
		      currentNums[questIndex] = campSpawner.levelNumber + 1;
		      goalNums[questIndex] = unlockMan.availableQuests[questIndex].levelGoal;
		      if(currentNums[questIndex] != previousNums[questIndex])
		      {
			      UpdateProgressField(questIndex);
			      previousNums[questIndex] = currentNums[questIndex];
		      }
		      }
		      DLog.Log("Checking for level1Start: " + level1Start  + " and level " + campSpawner.levelNumber + " is greater than the goal " + unlockMan.availableQuests[questIndex].levelGoal, Color.cyan);
				if(level1Start && !AppOptions.endless && campSpawner.levelNumber >= unlockMan.availableQuests[questIndex].levelGoal || unlockMan.cheatAllQuests)
				{
				    DLog.Log("Kill goal achieved", Color.green);
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedRandQuest", 1);
				    DLog.Log("RQD GO name: " + rqd.gameObject.name);
				    DLog.Log("QC length: " + rqd.questCompletions.Length);
				    rqd.questCompletions[8] += 1;
					RewardRandItem(questID);
				    }
		      break;
		      
		      case 99: 
		      if(level1Start) {

		      currentNums[questIndex] = endSpawner.levelNumber;
		      goalNums[questIndex] = unlockMan.availableQuests[questIndex].levelGoal;
		      if(currentNums[questIndex] != previousNums[questIndex])
		      {
			      UpdateProgressField(questIndex);
			      previousNums[questIndex] = currentNums[questIndex];
		      }
		      }
		      DLog.Log("Checking for level1Start: " + level1Start  + " and level " + endSpawner.levelNumber + " is greater than the goal " + unlockMan.availableQuests[questIndex].levelGoal, Color.cyan);

				if(level1Start && AppOptions.endless && endSpawner.levelNumber >= unlockMan.availableQuests[questIndex].levelGoal || unlockMan.cheatAllQuests)
				{
				    DLog.Log("Kill goal achieved", Color.green);
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedRandQuest", 1);
				    DLog.Log("RQD GO name: " + rqd.gameObject.name);
				    DLog.Log("QC length: " + rqd.questCompletions.Length);
				    rqd.questCompletions[9] += 1;
					RewardRandItem(questID);
				    }
		      break;
		      
		      case 100: 
		      if(advancedStart) {
		      // Counts endless levels gained since the baseline saved in HandlegameStart. Example:
		      // baseline 4 and current level 7 gives 3.
		      currentNums[questIndex] = endSpawner.levelNumber - advancedLevelNumber;
		      goalNums[questIndex] = unlockMan.availableQuests[questIndex].levelGoal;
		      if(currentNums[questIndex] != previousNums[questIndex])
		      {
			      UpdateProgressField(questIndex);
			      previousNums[questIndex] = currentNums[questIndex];
		      }
		      }
		      if(advancedStart && endSpawner.levelNumber - advancedLevelNumber >= unlockMan.availableQuests[questIndex].levelGoal || unlockMan.cheatAllQuests)
				{
				    DLog.Log("Kill goal achieved", Color.green);
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedRandQuest", 1);
				    DLog.Log("RQD GO name: " + rqd.gameObject.name);
				    DLog.Log("QC length: " + rqd.questCompletions.Length);
				    rqd.questCompletions[10] += 1;
					RewardRandItem(questID);
				    }
		      break;
		      
		      case 101: 
		      currentNums[questIndex] = abilityKills;
		      goalNums[questIndex] = unlockMan.availableQuests[questIndex].killGoal;
		      if(currentNums[questIndex] != previousNums[questIndex])
		      {
			      UpdateProgressField(questIndex);
			      previousNums[questIndex] = currentNums[questIndex];
		      }
				if(abilityKills >= unlockMan.availableQuests[questIndex].killGoal || unlockMan.cheatAllQuests){
				    DLog.Log("Kill goal achieved", Color.green);
				    unlockMan.completedQuestSession[questIndex] = questID;
				    GameStorage.SetValue("CompletedRandQuest", 1);
				    DLog.Log("RQD GO name: " + rqd.gameObject.name);
				    DLog.Log("QC length: " + rqd.questCompletions.Length);
				    rqd.questCompletions[11] += 1;
					RewardRandItem(questID);
				    }
		      break;
		      }
		// Runs only when a reward call in this pass raised questCompleted. It clears the slot in
		// unlockMan, saves the completed list, and queues the card only for polling calls made in
		// game.
		if (questCompleted)
		{
		 	questCompleted = false;
		 	unlockMan.ClearCompletedQuest(questIndex);
		  	unlockMan.StoreCompletedQuests();
		  	if (inGameCheck)
		  	{
		   		questCompletions.Add(questIndex);
		  	}
		}
		// Set whenever the quest was not skipped, whether or not it completed.
		unlockMan.repeatSession = true;
		}
	}
	
	
	/// <summary>
	/// Records a fixed quest as completed for good, keeps LastQuest at the highest id reached,
	/// raises the total completion count and sends the analytics events.
	/// </summary>
	void RewardItem(int questID)
	{
	 unlockMan.allCompletedQuests.Add(questID);
	 if(questID > GameStorage.GetValue("LastQuest",0))
	 {
	  GameStorage.SetValue("LastQuest", questID);
	 }
	 DLog.Log("Rewarding item", Color.magenta);
	 questCompleted = true;
	 UpdateQuestsCompleted();
   
    Analytics.CustomEvent("QuestCompleted", new Dictionary<string, object>
   {
     { "ID", questID} 
   });
   	   Firebase.Analytics.FirebaseAnalytics.LogEvent("QuestCompleted","questID", questID);
   	// Sets the reward flag for this quest; rewardStorageKeys is indexed by quest id, so it needs
   	// an entry for every fixed id 0-18.
   	GameStorage.SetValue(unlockMan.rewardStorageKeys[questID], 1);
	}
	
	/// <summary>
	/// Saves the random quest counters; the questCompletions entry was already raised by the caller
	/// before this runs.
	/// </summary>
	void RewardRandItem(int questID)
	{
	 rqd.SaveQuestCompletions();
	 questCompleted = true;
	 UpdateQuestsCompleted();
   
    Analytics.CustomEvent("QuestCompleted", new Dictionary<string, object>
   {
     { "ID", questID} 
   });
	UnlockManager.SetIntArray("RandQuestCompletions", rqd.questCompletions);
	}
	
	/// <summary>
	/// Raises the total completion count and saves it right away, so it is kept even if the session
	/// ends before another save.
	/// </summary>
	void UpdateQuestsCompleted()
	{
	 unlockMan.questsCompleted++;
	 GameStorage.SetValue("QuestsCompleted", unlockMan.questsCompleted);
	}
	
	/// <summary>
	/// Writes questID into the first of three LatestUnlock slots that reads 0; when all three are
	/// filled it overwrites slot 1. A stored id of 0 reads as an empty slot.
	/// </summary>
	void LatestUnlock(int questID)
	{
	 if(GameStorage.GetValue("LatestUnlock1", 0) == 0)
	 {
	  GameStorage.SetValue("LatestUnlock1", questID);
	 }
	 else if(GameStorage.GetValue("LatestUnlock2", 0) == 0)
	 {
	  GameStorage.SetValue("LatestUnlock2", questID);
	 }	  
	 else if(GameStorage.GetValue("LatestUnlock3", 0) == 0)
	 {
	  GameStorage.SetValue("LatestUnlock3", questID);
	 }
	 else
	 {
	  GameStorage.SetValue("LatestUnlock1", questID);
	 }
	}
	
	/// <summary>
	/// Maps a quest killIndex 0-6 to a kill counter; any other index returns 0.
	/// </summary>
	public int SelectEnemyScoreVal(int index)
	{
	 int returnVal = 0;
      switch (index) {
	   	  case 0: 
		  returnVal = slimeNum;
		  break;

          case 1: 
          returnVal = chargeNum;
          break;

	      case 2: 
	      returnVal = dashNum;
	      break;

	      case 3: 
	      	DLog.Log("Checking shot number");
	       	returnVal = shotNum;
	      break;

	      case 4: 
	       returnVal = gargNum;
	      break;

	      case 5: 
	       returnVal = ghostNum;
	      break;

	      case 6: 
	       returnVal = magicNum;
	      break;

     }
     return returnVal;
	}
    /// <summary>
    /// Same counters keyed 1-7 in the order of the ids in HandleMonsterScoreNotify; any other index
    /// returns 0.
    /// </summary>
    public int SelectItemVal(int index)
    {
	 int returnVal = 0;
      switch (index) {
	   	  case 1: 
		  returnVal = slimeNum;
		  break;
          case 2: 
          returnVal = chargeNum;
          break;

	      case 3: 
	      returnVal = gargNum;
	      break;

	      case 4: 
	       returnVal = ghostNum;
	      break;

	      case 5: 
	      returnVal = dashNum;
	      break;

	      case 6: 
	       returnVal = shotNum;
	      break;

	      case 7: 
	       returnVal = magicNum;
	      break;

     }
     return returnVal;
    }
    
	/// <summary>
	/// Each call starts another QuestListener coroutine, so calling it twice while the first loop
	/// is running doubles the polling.
	/// </summary>
	public void StartListener()
	{
	 checkForQuestCompletion = true;
	  StartCoroutine(QuestListener());
	}
	 
	/// <summary>
	/// Waits first, then checks all three slots in order, then starts at most one queued card per
	/// pass, and only when no card is playing.
	/// </summary>
	IEnumerator QuestListener()
	{
	   
		while(checkForQuestCompletion)
		{
		  yield return new WaitForSeconds(questCheckInterval);
		  CheckForQuestCompletion(unlockMan.availableQuests[0].questID, 0, true);
		  CheckForQuestCompletion(unlockMan.availableQuests[1].questID, 1, true);
		  CheckForQuestCompletion(unlockMan.availableQuests[2].questID, 2, true);
		 
		  // A queued card stays queued until the current sequence ends, so the next one appears on
		  // a later pass.
		  if(questCompletions.Count > 0)
		  {
		   if(!sequencePlaying)
		   {
		    DisplayCompletedQuest(questCompletions[0]);
		    questCompletions.Remove(questCompletions[0]);
		   }
		  }
		}
	 
	}

	 

	
	  /// <summary>
	  /// sequencePlaying is set here and cleared by ResetQuestDisplay when the closing tween ends,
	  /// which spaces out cards.
	  /// </summary>
	  public void DisplayCompletedQuest(int index)
	  {
	   sequencePlaying = true;
	   StartCoroutine(QuestDisplay(index));
	   
	  }

	     /// <summary>
	     /// Shows a completion card: the banner grows and fades in, fireworks fire when it reaches
	     /// full width, and the header and background fade in. The quest line is typed out, the
	     /// check mark plays, and after questPresentLength all pieces fade and reset. Index 0-2 is
	     /// a quest slot; any higher index shows the googleQuestName card with a coin reward.
	     /// </summary>
	     IEnumerator QuestDisplay(int index)
	     {
	       //banner anim
	       questCompleteBanner.Width = 50;
	       questCompleteBanner.Opacity = 0;
	       questCompleteBanner.IsVisible = true;
	       MasterAudio.PlaySoundAndForget(scrollSound);
	       // The OnComplete hook starts the fireworks once the banner reaches its full width after
	       // 0.3 s.
	       DOTween.To(()=> questCompleteBanner.Width, x=> questCompleteBanner.Width = x, bannerWidth, 0.3f).OnComplete(FW);
	        DOTween.To(()=> questCompleteBanner.Opacity, x=> questCompleteBanner.Opacity = x, 1, 0.4f);
	       // Waits 0.15 s of real time before the header fades in, partway through the banner
	       // growth.
	       endingTime = Time.realtimeSinceStartup + 0.15f;
			while(Time.realtimeSinceStartup < endingTime)
			yield return null;
	        questHeaderlabel.Opacity = 0;
	        questHeaderlabel.IsVisible = true;
	        DOTween.To(()=> questHeaderlabel.Opacity, x=> questHeaderlabel.Opacity = x, 1, 0.5f);
	       //set background color
	        if(index < 3)
	        {
	        // Background sprite depends on the slot's quest type; a type not listed keeps the
	        // previous sprite.
	        switch (unlockMan.availableQuests[index].type) {
		  	  case questType.item: 
		  	  questBackground.SpriteName = unlockMan.itemFill;
		  	  break;

			  case questType.kill: 
			  questBackground.SpriteName = unlockMan.killFill;
			  break;

			  case questType.level: 
			  questBackground.SpriteName = unlockMan.goalFill;
			  break;

			  case questType.score: 
			  questBackground.SpriteName = unlockMan.scoreFill;
			  break;
		      }
	        }
	        else
	        {
	         // Cards beyond the three slots always use the kill background.
	         questBackground.SpriteName = unlockMan.killFill;
	        }
	        questBackground.Opacity = 0;
	       questBackground.IsVisible = true;
	        DOTween.To(()=> questBackground.Opacity, x=> questBackground.Opacity = x, 1, 0.5f);
	         
	     questLineLabel.IsVisible = true;
	     questLineLabel.Text = string.Empty;

	         //typewriter      
	         if(index < 3)
	         {
		                    // Waits for the whole line to finish typing before the check mark
		                    // appears.
		                    yield return StartCoroutine(Typewriter(questLineLabel, unlockMan.questStrings[index]));
	         
	         }
	         else
	         {
	          // Line text is localized entry 7600 followed by googleQuestName.
	          textStrings.TryGetValue(7600, out retrievedText);
		          string gpq = retrievedText;
		          yield return StartCoroutine(Typewriter(questLineLabel, gpq + googleQuestName));
	          googRewardLabel.IsVisible = true;
	          googRewardLabel.Opacity = 0;
	          textStrings.TryGetValue(3070, out retrievedText);
		          string coinsTxt = retrievedText;
		          int coinsAmt = 0;
		          // googleRewardString picks one of the three reward amounts; any other value
		          // gives 0 coins.
		          switch(googleRewardString)
		          {
			          case "A": coinsAmt = googRewardA;
			          break;
			          
			         case "B": coinsAmt = googRewardB;
			          break;
			          
			         case "C": coinsAmt = googRewardC;
			          break; 
		          }
		          // Adds the coins directly to the stored balance, then tells GameEvents the
		          // currency changed.
		          SPrefs.SetInt("dk_coins", SPrefs.GetInt("dk_coins") + coinsAmt);
		          GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>().CurrencyChangedNoUpdate();
		          googRewardLabel.Text = "+" + coinsAmt.ToString() + " " + coinsTxt;
		          DOTween.To(()=> googRewardLabel.Opacity, x=> googRewardLabel.Opacity = x, 0, 0.4f);
		          Firebase.Analytics.FirebaseAnalytics.LogEvent(
			       Firebase.Analytics.FirebaseAnalytics.EventEarnVirtualCurrency,
			       new Firebase.Analytics.Parameter[]
			       {
				       new Firebase.Analytics.Parameter(
				       		     Firebase.Analytics.FirebaseAnalytics.ParameterVirtualCurrencyName, "coins"),
				       new Firebase.Analytics.Parameter(
				       		     Firebase.Analytics.FirebaseAnalytics.ParameterValue, (long)coinsAmt)
			       });
	         }
	            //check mark
	      questCheck.IsVisible = true;
	         // Check mark shows after typing ends and stays until ResetQuestDisplay hides it.
	         checkAnim.Play();
	      //wait
	       endingTime = Time.realtimeSinceStartup + questPresentLength;
	       while(Time.realtimeSinceStartup < endingTime)
	         yield return null;
	      //hide line text       
	       DOTween.To(()=> questBackground.Opacity, x=> questBackground.Opacity = x, 0, 0.25f);
	       DOTween.To(()=> questHeaderlabel.Opacity, x=> questHeaderlabel.Opacity = x, 0, 0.25f);
	         
	         //anim complete banner      
	       DOTween.To(()=> questCompleteBanner.Opacity, x=> questCompleteBanner.Opacity = x, 0, 0.4f);
	       // Banner shrinks back to 50 over 0.5 s; its OnComplete hides every piece and clears
	       // sequencePlaying.
	       DOTween.To(()=> questCompleteBanner.Width, x=> questCompleteBanner.Width = x, 50, 0.5f).OnComplete(ResetQuestDisplay);
		
	     }
	     
	     /// <summary>
	     /// Hides every card piece and lets QuestListener start the next queued card.
	     /// </summary>
	     void ResetQuestDisplay()
	     {
		  questCheck.IsVisible = false;
		  googRewardLabel.Text = string.Empty;
		 googRewardLabel.IsVisible = false;
		 questCompleteBanner.IsVisible = false;
	       questHeaderlabel.IsVisible = false;
	       questLineLabel.IsVisible = false;
	       questBackground.IsVisible = false;
	       sequencePlaying = false;
	     }
	     
	     /// <summary>
	     /// Adapter so the tween's OnComplete callback can start the Fireworks coroutine.
	     /// </summary>
	     void FW()
	     {
		  StartCoroutine(Fireworks());
	     }
	     
	     IEnumerator Fireworks()
	     {
	      // Range(0,2) with ints gives 0 or 1, which picks which of the two positions fires first;
	      // the second follows 0.3 s of real time later.
	      int rand = UnityEngine.Random.Range(0,2); 
	      if (rand == 0)
	      {
	       PoolBoss.SpawnInPool(fwPrefab, fwPos[0].position, Quaternion.identity);
	      MasterAudio.PlaySoundAndForget(fireworksSound);
	         endingTime = Time.realtimeSinceStartup + 0.3f;
	       while(Time.realtimeSinceStartup < endingTime)
	         yield return null;
	       PoolBoss.SpawnInPool(fwPrefab, fwPos[1].position, Quaternion.identity);
	       MasterAudio.PlaySoundAndForget(fireworksSound);
	      }
	      else
	      {
	       PoolBoss.SpawnInPool(fwPrefab, fwPos[1].position, Quaternion.identity);
	       MasterAudio.PlaySoundAndForget(fireworksSound);
	       endingTime = Time.realtimeSinceStartup + 0.3f;
	       while(Time.realtimeSinceStartup < endingTime)
	       yield return null;
	       PoolBoss.SpawnInPool(fwPrefab, fwPos[0].position, Quaternion.identity);
	        MasterAudio.PlaySoundAndForget(fireworksSound);
	     }
	     
	     }
//Functions for Dialog Label//
	     
	     
	     //run this once on new dialog call
	     //set for text and label
      
      public IEnumerator TestScale(string text, dfLabel dialog) {
       
       // Saves the label's scale the first time or for a different label, and otherwise restores
       // it, so each new line is measured at the original size.
       if (this.origTextScale == 0 || dialog != this.lastLabel) {
            this.origTextScale = dialog.TextScale;
        } else {
            dialog.TextScale = this.origTextScale;
        }
        
        dialog.IsVisible = false;
        dialog.Text = text;

        // The text is measured in the label's own renderer, and the resulting size is compared
        // with the label's box.
        using (var renderer = dialog.obtainRenderer()) {
            var size = renderer.MeasureString(text).RoundToInt();
            var sizeVector = new Vector2((float)size.x, (float)size.y);

            // Adjust the font size if the resulting text could not all fit in the available space
            var scaleMul = 0f;
	
            // Shrink ratio from whichever side overflows; when the height overflows, its ratio
            // replaces the width ratio.
            if (sizeVector.x > dialog.Size.x)
                scaleMul = dialog.Size.x / sizeVector.x;

            if (sizeVector.y > dialog.Size.y)
                scaleMul = dialog.Size.y / sizeVector.y;
            
            // scaleMul stays 0 when the text fits, and the scale is then left unchanged.
            if (scaleMul != 0)
			{
				// Rounds the shrunk size down to a whole font size. Example: FontSize 20,
				// TextScale 1, ratio 0.73 gives floor(14.6) = 14, so scaleMul is 0.7 and TextScale
				// becomes 0.7.
				int ajusted = Mathf.FloorToInt(dialog.Font.FontSize * dialog.TextScale * scaleMul);
				scaleMul  = ajusted / (dialog.Font.FontSize * dialog.TextScale);
                
                dialog.TextScale = dialog.TextScale * scaleMul;
            }
        }
        
            DLog.Log("Final text scale: " + dialog.TextScale);
		
		// Clears the text so Typewriter can add characters from empty, and sets TextScaleMode to
		// None so the fitted scale is kept.
		textScale = dialog.TextScale;
		dialog.Text = string.Empty;
		dialog.TextScaleMode = dfTextScaleMode.None;
		dialog.IsVisible = true;
		dialog.TextScale = textScale;

        yield return null;
    }
    
    
    


     /// <summary>
     /// Fits the label to the full text first, then adds one character every typewriterFrames
     /// frames with a looping typing sound that pauses at spaces.
     /// </summary>
     IEnumerator Typewriter(dfLabel label, string text)
     { 
       yield return StartCoroutine(TestScale(text, label));
       // Started by name so StopCoroutine("DialogSound") can stop this exact loop when typing
       // ends.
       StartCoroutine("DialogSound");
     
       // Each character waits the same frame count, so typing speed follows frame rate, not time.
       foreach (char c in text) {
       	if(c == ' ')
       	{
	   	// Stops the sound at a space and allows it to restart after twice the per-character frame
	   	// delay.
	   	StartCoroutine(SoundPause());
       	}
          label.Text += c;
          yield return StartCoroutine(WaitForFrames(unlockMan.typewriterFrames));
       }
       // Stops the sound loop and any clip still playing once the last character is written.
       StopCoroutine("DialogSound");
       MasterAudio.StopAllOfSound(unlockMan.sounds.typewriterSound);
       yield return null;
     }   

     /// <summary>
     /// Starts the typing clip whenever playSound is false, then sets the flag so it is not started
     /// again every frame.
     /// </summary>
     IEnumerator DialogSound(){
       while(true)
       {
		   if(!playSound)
		   {
         	MasterAudio.PlaySoundAndForget(unlockMan.sounds.typewriterSound);
         	playSound = true;
		   }
         yield return null;
       }
     }

  	/// <summary>
  	/// Clearing playSound at the end lets DialogSound start the clip again on its next frame.
  	/// </summary>
  	IEnumerator SoundPause(){
       MasterAudio.StopAllOfSound(unlockMan.sounds.typewriterSound);
       yield return StartCoroutine(WaitForFrames(unlockMan.typewriterFrames*2));
       playSound = false;
    }
   
     /// <summary>
     /// Yields once per frame frameCount times; zero or a negative count returns at once.
     /// </summary>
     IEnumerator WaitForFrames(int frameCount)
     {
       while (frameCount > 0)
       {
         frameCount--;
         yield return null;
       }
     }
     
}
