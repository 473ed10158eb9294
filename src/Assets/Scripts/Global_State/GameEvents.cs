// The game's event hub (on the Scripts2 object): each method a caller calls raises the static event its listeners subscribe to.
using System;
using System.Reflection;
using UnityEngine;

public class GameEvents : MonoBehaviour
{
	public delegate void ClosePopup(ActiveMenu menu);
	public delegate void PremiumBought();

	public static event Action<int> monsterKilled;
	public static event Action<int, Vector3> monsterScore;
	public static event Action<int, Vector3> bossKillEvent;
	public static event Action abilityKill;
	public static event Action<int, Vector3> trapKilledEvent;
	public static event Action<int, Vector3> objBroken;
	public static event Action<Vector3> trophyGainedEvent;
	public static event Action<int> pickupHeart;
	public static event Action<int> pickupBigHeart;
	public static event Action heartGainEvent;
	public static event Action<int> itemGained;
	public static event Action<int> itemUsedEvent;
	public static event Action<int> mayhemGained;
	public static event Action<int> reachGained;
	public static event Action<int> spinGained;
	public static event Action<int> invulnGained;
	public static event Action<int> healthPotionGained;
	public static event Action<int> resPotionGained;
	public static event Action itemBought;
	public static event PremiumBought boughtPremium;
	public static event Action<int> currencyChanged;
	public static event Action currencyChangedNoUpdate;
	public static event Action<int> scoreChanged;
	public static event Action<int> genderChanged;
	public static event Action<int> abilityChangeEvent;
	public static event Action<int> weaponChangeEvent;
	public static event Action<int> gameStart;
	public static event Action gameReset;
	public static event Action deathEvent;
	public static event Action playerDead;
	public static event Action playerResEvent;
	public static event Action softRes;
	public static event Action pauseTimer;
	public static event Action gameWon;
	public static event ClosePopup popupClosed;
	public static event Action<ActiveMenu> readyButtons;
	public static event Action<ActiveMenu> continueAvailable;
	public static event Action<ActiveMenu> botWasIncremented;
	public static event Action changedLanguage;
	public static event Action storeWasInitialized;
	public static event Action<int> levelChangeTo;
	// Subscribed to, but nothing in the game raises it.
	public static event Action monstersEnabled;

	static GameEvents()
	{
		Engine.Resetting += ClearListeners;
	}

	// Static events outlive a scene; a fresh engine starts with none.
	static void ClearListeners()
	{
		foreach (FieldInfo field in typeof(GameEvents).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (typeof(Delegate).IsAssignableFrom(field.FieldType))
				field.SetValue(null, null);
		}
	}

	public void MonsterKill(int id) => monsterKilled?.Invoke(id);
	public void MonsterScorePop(int id, Vector3 position) => monsterScore?.Invoke(id, position);
	public void BossKilled(int id, Vector3 position) => bossKillEvent?.Invoke(id, position);
	public void AbilityKill() => abilityKill?.Invoke();
	public void TrapKilled(int count, Vector3 position) => trapKilledEvent?.Invoke(count, position);
	public void BrokeObject(int count, Vector3 position) => objBroken?.Invoke(count, position);
	public void TrophyPickedUp(Vector3 position) => trophyGainedEvent?.Invoke(position);
	public void PickedUpHeart(int amount) => pickupHeart?.Invoke(amount);
	public void PickedUpBigHeart(int amount) => pickupBigHeart?.Invoke(amount);
	public void HeartGain() => heartGainEvent?.Invoke();
	public void GainItem(int item) => itemGained?.Invoke(item);
	public void ItemUsed(int count) => itemUsedEvent?.Invoke(count);
	public void MayhemGain(int amount) => mayhemGained?.Invoke(amount);
	public void ReachGain(int amount) => reachGained?.Invoke(amount);
	public void SpinGain(int amount) => spinGained?.Invoke(amount);
	public void InvulnerableGain(int amount) => invulnGained?.Invoke(amount);
	public void GainedHealthPotion(int amount) => healthPotionGained?.Invoke(amount);
	public void GainedResPotion(int amount) => resPotionGained?.Invoke(amount);
	public void BoughtItem() => itemBought?.Invoke();
	public void BoughtPremium() => boughtPremium?.Invoke();
	public void CurrencyChanged(int amount) => currencyChanged?.Invoke(amount);
	public void CurrencyChangedNoUpdate() => currencyChangedNoUpdate?.Invoke();
	public void ScoredChanged(int score) => scoreChanged?.Invoke(score);
	public void GenderChanged(int gender) => genderChanged?.Invoke(gender);
	public void AbilityChanged(int ability) => abilityChangeEvent?.Invoke(ability);
	public void WeaponChanged(int specialAbility) => weaponChangeEvent?.Invoke(specialAbility);
	public void GameStart(int level) => gameStart?.Invoke(level);
	public void ResetGame() => gameReset?.Invoke();
	public void CallDeathEvent() => deathEvent?.Invoke();
	public void PlayerDied() => playerDead?.Invoke();
	public void PlayerResurrected() => playerResEvent?.Invoke();
	public void ResurrectSoft() => softRes?.Invoke();
	public void PauseTimer() => pauseTimer?.Invoke();
	public void GameEndReached() => gameWon?.Invoke();
	public void LevelChangeTo(int world) => levelChangeTo?.Invoke(world);
	public void PopupClose(ActiveMenu menu) => popupClosed?.Invoke(menu);
	public void ReadyButtons(ActiveMenu menu) => readyButtons?.Invoke(menu);
	public void ContinueAvailable(ActiveMenu menu) => continueAvailable?.Invoke(menu);
	public void BotWasIncremented(ActiveMenu menu) => botWasIncremented?.Invoke(menu);
	public void ChangedLanguage() => changedLanguage?.Invoke();
	public void StoreWasInitialized() => storeWasInitialized?.Invoke();
}
