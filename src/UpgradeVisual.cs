using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows the craft's parts for each upgrade type: one part per bought level, so with two levels
/// bought parts 0 and 1 are shown and the rest hidden.
/// </summary>
public class UpgradeVisual : MonoBehaviour {
	[System.Serializable]
	public class UpgradeParts {
		public DataSave.upgradeType upgradeType;
		public List<GameObject> parts;
	}
	public List<UpgradeParts> upgrades;

	void Start(){
		Refresh();
	}

	public void Refresh(){
		foreach(UpgradeParts u in upgrades){
			int bought = DataSave.currentUpgradeId(u.upgradeType);
			for(int i = 0; i < u.parts.Count; i++)
				u.parts[i].SetActive(i < bought);
		}
	}
}
