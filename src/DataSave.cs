/*
 * Keeps the player's save record in a static Data object, stored as an XML string in PlayerPrefs
 * under one key, next to a fixed table of four upgrade tracks. Getters call LoadData, which parses
 * at most once per run. Mutators change data and most of them write it back through SaveData,
 * which swaps in a default record when the saved flag is false. Shop code reads an offer with
 * getNextUpgrade, checks it with canBuyUpgrade and pays with BuyUpgrade, while gameplay reads
 * current stats with getCurrentUpgrade.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataSave : MonoBehaviour
{

    [System.Serializable]
    public class Data
    {
        public List<int> upgrades;
        public int money;
        public int maxCompletedLevel;
        public bool saved;
        public int maxDistanceFreeMode;
    }

    /// <summary>
    /// One level of a track; each stat field only matters for its own track. tIndex and inId are
    /// filled in by getNextUpgrade so BuyUpgrade knows which track to advance.
    /// </summary>
    public class Upgrade
    {
        public int coast;
        public string description;
        public float fuelCount;
        public float drillSpeed;
        public float health;
        public float weaponPower;
        public float fuelBonus;
        public float healthBonus;
        public float rocketCount;

        public int tIndex;
        public int inId;
    }

    public static Data data; 
	/// <summary>
	/// Set at the start of the first LoadData call, before parsing, so a failed parse is not tried
	/// again during the run.
	/// </summary>
	public static bool loaded;
	
	/// <summary>
	/// The values match the outer index of allUpgrades and of data.upgrades.
	/// </summary>
	public enum upgradeType{fuel=0,speed=1,health=2,weapon=3};

    /// <summary>
    /// Raised after each BuyUpgrade. It starts as an empty lambda so it can be invoked with no
    /// subscriber.
    /// </summary>
    public static System.Action SpendMoney=()=> {  };

    /// <summary>
    /// Indexed [track][level]: five buyable levels, then a sixth entry with only a description and
    /// zero coast. getCurrentUpgrade reads entry count-1 and getNextUpgrade reads entry count.
    /// </summary>
    public static List<List<Upgrade>> allUpgrades = new List<List<Upgrade>>()
	 {
		new List<Upgrade>(){new Upgrade(){coast=10,description="More Fuel increases distance you can fly                            Lv.0",fuelCount=70,fuelBonus=15},
				 new Upgrade(){coast=15,description="More Fuel increases distance you can fly                            Lv.1",fuelCount=90,fuelBonus=20},
				 new Upgrade(){coast=20,description="More Fuel increases distance you can fly                            Lv.2",fuelCount=105,fuelBonus=25},
				 new Upgrade(){coast=25,description="More Fuel increases distance you can fly                            Lv.3",fuelCount=118,fuelBonus=30},
				 new Upgrade(){coast=30,description="More Fuel increases distance you can fly                            Lv.4",fuelCount=130,fuelBonus=40},
		new Upgrade(){description="More Fuel increases distance you can fly"}}
		,
		new List<Upgrade>(){new Upgrade(){coast=10,description="Engine upgrade boosts vehicle Agility               Lv.0",drillSpeed=45000},
				 new Upgrade(){coast=15,description="Engine upgrade boosts vehicle Agility               Lv.1",drillSpeed=50000},
				 new Upgrade(){coast=20,description="Engine upgrade boosts vehicle Agility               Lv.2",drillSpeed=60000},
				 new Upgrade(){coast=25,description="Engine upgrade boosts vehicle Agility               Lv.3",drillSpeed=70000},
				 new Upgrade(){coast=30,description="Engine upgrade boosts vehicle Agility               Lv.4",drillSpeed=80000},
		new Upgrade(){description="Engine upgrade boosts vehicle Agility"}}
		,
		new List<Upgrade>(){new Upgrade(){coast=10,description="Better Armor increases vehicle Health                Lv.0",health=150,healthBonus=20},
				 new Upgrade(){coast=15,description="Better Armor increases vehicle Health                Lv.1",health=200,healthBonus=30},
				 new Upgrade(){coast=20,description="Better Armor increases vehicle Health                Lv.2",health=250,healthBonus=40},
				 new Upgrade(){coast=25,description="Better Armor increases vehicle Health                Lv.3",health=300,healthBonus=50},
				 new Upgrade(){coast=30,description="Better Armor increases vehicle Health                Lv.4",health=500,healthBonus=60},
		new Upgrade(){description="Better Armor increases vehicle Health"}}
		,
		new List<Upgrade>(){new Upgrade(){coast=10,description="Better Weapon increases Precision                     Lv.0",weaponPower=1.5f,rocketCount=15},
				 new Upgrade(){coast=15,description="Better Weapon increases Precision                     Lv.1",weaponPower=2f,rocketCount=20},
				 new Upgrade(){coast=20,description="Better Weapon increases Precision                     Lv.2",weaponPower=2.5f,rocketCount=30},
				 new Upgrade(){coast=25,description="Better Weapon increases Precision                     Lv.3",weaponPower=3f,rocketCount=40},
				 new Upgrade(){coast=30,description="Better Weapon increases Precision                     Lv.4",weaponPower=4f,rocketCount=50},
		new Upgrade(){description="Better Weapon increases Precision"}}
	};

	
	string[] Scenes={"CutScene_02", "CutScene_03", "CutScene_04"};

	/// <summary>
	/// Writes the record only when it is marked saved. Otherwise it goes through SaveDataNull,
	/// which resets data to defaults and calls back here once with saved set.
	/// </summary>
	public static void SaveData(){
        if (!data.saved)
        {
            SaveDataNull();
            return;
        }

		string xml=XmlUtil.XmlUtility.Obj2XmlStr(data);
		
		PlayerPrefs.SetString("dataTest",xml);
		
		PlayerPrefs.Save();
	}

    /// <summary>
    /// Replaces any current record with a fresh one: four zero upgrade counts, no money, level 0.
    /// saved is set before the call to SaveData so that call writes instead of looping back.
    /// </summary>
    public static void SaveDataNull()
    {

        data = new Data();
        data.upgrades = new List<int>() { 0, 0, 0, 0 };
        data.money = 0;
        data.saved = true;
        data.maxCompletedLevel = 0;
        SaveData();
    }
	
	/// <summary>
	/// If the parsed record has no upgrades list, SaveData runs, and a record whose saved flag is
	/// false is then reset to defaults and stored. Any exception is only logged, leaving data as it
	/// was.
	/// </summary>
	public static void LoadData(){

		try {
            if (!loaded)
            {
                loaded = true;
                data = XmlUtil.XmlUtility.XmlStr2Obj<Data>(PlayerPrefs.GetString("dataTest"));
                if (data.upgrades == null)
                    SaveData();
            }
            
		} catch(System.Exception){
			Debug.Log("catch_LoadControllerData");
		}
	}

    public static bool isFirstPlay()
    {
        LoadData();
        // A maxCompletedLevel of 0, as in a fresh default record, is what marks a first play.
        if (data.maxCompletedLevel == 0)
            return true;
        return false;
    }

    public static int GetLevelFinished()
    {
        LoadData();
        return data.maxCompletedLevel;
    }

	 /// <summary>
	 /// Keeps the highest level reached, so finishing an earlier level does not lower it. It does
	 /// not call SaveData; the value is written on the next save.
	 /// </summary>
	 public static void SetLevelFinished(int id){
        if (id > data.maxCompletedLevel)
            data.maxCompletedLevel = id;
    }

    public static void AddMoney(int count)
    {
        // The new sum is stored at once, with no bound check on count.
        data.money += count;
        SaveData();
    }

    public static int GetMoney()
    {
        LoadData();
        return data.money;
    }

	/// <summary>
	/// Returns the stat of the highest bought level, or currentparam when nothing is bought or
	/// paramId has no match. paramId 0 picks the main stat and 1 the bonus; speed ignores it.
	/// Example: a fuel count of 2 reads allUpgrades[0][1], giving fuelCount 90 for paramId 0 or
	/// fuelBonus 20 for paramId 1.
	/// </summary>
	public static float getCurrentUpgrade(float currentparam,upgradeType type,int paramId=0){
		if(!loaded)
			LoadData();
		int mainIndex=0;
		switch(type){
			case upgradeType.fuel:
				mainIndex=0;
				break;
			case upgradeType.speed:
				mainIndex=1;
				break;
			case upgradeType.health:
				mainIndex=2;
				break;
			case upgradeType.weapon:
				mainIndex=3;
				break;
		}
		int count=data.upgrades[mainIndex];
		if(count==0)
			return currentparam;
		
		Upgrade upGrade=allUpgrades[mainIndex][count-1];
		switch(type){
			case upgradeType.fuel:
				if(paramId==0)
					return upGrade.fuelCount;
				if(paramId==1)
					return upGrade.fuelBonus;
					break;
			case upgradeType.health:
				if(paramId==0)
					return upGrade.health;
				if(paramId==1)
					return upGrade.healthBonus;
				break;
			case upgradeType.speed:
				return upGrade.drillSpeed;
			case upgradeType.weapon:
				if(paramId==0)
					return upGrade.weaponPower;
				if(paramId==1)
					return upGrade.rocketCount;
				break;
		}
		return currentparam;
	}

	public static Upgrade getNextUpgrade(upgradeType type){
		if(!loaded)
			LoadData();
		int mainIndex=0;
		switch(type){
			case upgradeType.fuel:
				mainIndex=0;
				break;
			case upgradeType.speed:
				mainIndex=1;
				break;
			case upgradeType.health:
				mainIndex=2;
				break;
			case upgradeType.weapon:
				mainIndex=3;
				break;
		}
		// The count of bought levels doubles as the index of the next offer: with 0 bought, entry
		// 0 (coast 10) is returned.
		int nextUpgrade=data.upgrades[mainIndex];
		Upgrade uGrade=allUpgrades[mainIndex][nextUpgrade];
		// Written onto the shared table entry itself, so BuyUpgrade can later read which track and
		// level it came from.
		uGrade.inId=nextUpgrade;
		uGrade.tIndex=mainIndex;
		return uGrade;
	}

	public static int currentUpgradeId(upgradeType type){
		if(!loaded)
			LoadData();
		int mainIndex=0;
		switch(type){
			case upgradeType.fuel:
				mainIndex=0;
				break;
			case upgradeType.speed:
				mainIndex=1;
				break;
			case upgradeType.health:
				mainIndex=2;
				break;
			case upgradeType.weapon:
				mainIndex=3;
				break;
		}
		return data.upgrades[mainIndex];
	}

	/// <summary>
	/// Keeps only the best distance, but saves either way.
	/// </summary>
	public static void SaveMaxDistance(int _distance){
		if(data.maxDistanceFreeMode<_distance)
			data.maxDistanceFreeMode=_distance;

		SaveData();
	}

	public static int GetMaxDistance(){
		return data.maxDistanceFreeMode;
	}

	/// <summary>
	/// Example: money 12 against coast 10 gives true, and BuyUpgrade then leaves 2.
	/// </summary>
	public static bool canBuyUpgrade(Upgrade uGrade){
		return (data.money>=uGrade.coast);
		
	}

	/// <summary>
	/// Does not call canBuyUpgrade itself. The track comes from tIndex, so the Upgrade should come
	/// from getNextUpgrade. SpendMoney subscribers run after the new state is stored.
	/// </summary>
	public static void BuyUpgrade(Upgrade uGrade){
		data.money-=uGrade.coast;
		data.upgrades[uGrade.tIndex]++;
		SaveData();
        SpendMoney();
	}
}
