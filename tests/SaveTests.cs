/*
 * Tests DataSave on its own: the first-run default, the record kept in PlayerPrefs, the upgrade
 * lookups, buying, and the best distance. Restart simulates a new program start between steps, so
 * each check reads what was written rather than what is in memory. Buy purchases the next upgrade
 * of a type the given number of times.
 */
using UnityEngine;
using Xunit;
using T = DataSave.upgradeType;

/// <summary>DataSave: its record in PlayerPrefs, the upgrade lookups, buying and the best distance.</summary>
public class SaveTests : GameTest
{
	/// <summary>A new start of the program: PlayerPrefs read again from its file and DataSave not loaded yet.</summary>
	static void Restart()
	{
		PlayerPrefs.FilePath = PlayerPrefs.FilePath;
		DataSave.loaded = false;
		// Clearing data as well stops LoadData from keeping the record in memory.
		DataSave.data = null;
		DataSave.LoadData();
	}

	static void Buy(T type, int times)
	{
		for (int i = 0; i < times; i++) DataSave.BuyUpgrade(DataSave.getNextUpgrade(type));
	}

	[Fact]
	public void SaveRecord_FirstRunIsTheDefault_AndSurvivesARestart()
	{
		Assert.True(DataSave.isFirstPlay());
		Assert.Equal(0, DataSave.GetMoney());
		Assert.Equal(new[] { 0, 0, 0, 0 }, DataSave.data.upgrades);
		// On a first run the record is already stored under the key "dataTest".
		Assert.Contains("<maxCompletedLevel>0</maxCompletedLevel>", PlayerPrefs.GetString("dataTest"));
		DataSave.AddMoney(30);
		Buy(T.health, 1);
		DataSave.SetLevelFinished(1);
		DataSave.SaveMaxDistance(250);
		Restart();
		Assert.False(DataSave.isFirstPlay());
		Assert.Equal(1, DataSave.GetLevelFinished());
		// The first health grade costs 10, so 20 of the 30 nuts remain, and health is at index 2
		// of upgrades.
		Assert.Equal(20, DataSave.GetMoney());
		Assert.Equal(new[] { 0, 0, 1, 0 }, DataSave.data.upgrades);
		Assert.Equal(250, DataSave.GetMaxDistance());
	}

	[Fact]
	public void UpgradeLookups_GiveTheBaseValueUntilBought_ThenTheLastBoughtLevelsStats()
	{
		DataSave.LoadData();
		DataSave.AddMoney(200);
		// With nothing bought, the base value passed in, 7, is returned.
		Assert.Equal(7f, DataSave.getCurrentUpgrade(7f, T.fuel));
		Buy(T.fuel, 2);
		// With two fuel grades bought, stats 0 and 1 of that grade are 90 and 20; stat 2 falls
		// back to the base value, 7.
		Assert.Equal(90f, DataSave.getCurrentUpgrade(7f, T.fuel, 0));
		Assert.Equal(20f, DataSave.getCurrentUpgrade(7f, T.fuel, 1));
		Assert.Equal(7f, DataSave.getCurrentUpgrade(7f, T.fuel, 2));
		Buy(T.speed, 1);
		Assert.Equal(45000f, DataSave.getCurrentUpgrade(7f, T.speed, 1));
		Buy(T.weapon, 5);
		Assert.Equal(50f, DataSave.getCurrentUpgrade(7f, T.weapon, 1));
		Assert.Equal(4f, DataSave.getCurrentUpgrade(7f, T.weapon, 0));
		Assert.Equal(2, DataSave.currentUpgradeId(T.fuel));
		var next = DataSave.getNextUpgrade(T.fuel);
		// After two fuel grades the next one is id 2 and costs 20.
		Assert.Equal(20, next.coast);
		Assert.Equal(2, next.inId);
		Assert.Equal(0, next.tIndex);
		var top = DataSave.getNextUpgrade(T.weapon);
		// At the top weapon grade, the next upgrade returned is id 5 at a cost of 0.
		Assert.Equal(5, top.inId);
		Assert.Equal(0, top.coast);
	}

	[Fact]
	public void BuyUpgrade_NeedsTheFullPrice_TakesIt_SavesAndTellsTheListeners()
	{
		DataSave.LoadData();
		DataSave.AddMoney(25);
		int told = 0;
		System.Action listener = () => told++;
		DataSave.SpendMoney += listener;
		try
		{
			Buy(T.speed, 1);
			// The two speed grades use up all 25 nuts, so a third cannot be bought; each purchase
			// raises SpendMoney once.
			Assert.True(DataSave.canBuyUpgrade(DataSave.getNextUpgrade(T.speed)));
			Buy(T.speed, 1);
			Assert.False(DataSave.canBuyUpgrade(DataSave.getNextUpgrade(T.speed)));
			Assert.Equal(2, told);
		}
		finally { DataSave.SpendMoney -= listener; }
		Restart();
		Assert.Equal(0, DataSave.GetMoney());
		Assert.Equal(2, DataSave.currentUpgradeId(T.speed));
	}

	[Fact]
	public void BestDistance_KeepsTheHighest_AndANewGameClearsIt()
	{
		DataSave.LoadData();
		DataSave.SaveMaxDistance(120);
		DataSave.data.money = 9; // not saved yet: the next SaveMaxDistance writes it
		// 80 does not replace the best of 120, but the record is still saved, money included.
		DataSave.SaveMaxDistance(80);
		Restart();
		Assert.Equal(120, DataSave.GetMaxDistance());
		Assert.Equal(9, DataSave.GetMoney());
		// SaveDataNull resets the record, bringing the best distance back to 0.
		DataSave.SaveDataNull();
		Restart();
		Assert.Equal(0, DataSave.GetMaxDistance());
	}
}
