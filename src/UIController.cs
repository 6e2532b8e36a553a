using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hands the HUD events on: path progress and its icons to pathHud, health and fuel to a dial
/// each (low fuel blinks the fuel dial's lamp), nuts and rockets to their counters.
/// </summary>
public class UIController : MonoBehaviour {
	public PathHud pathHud;
	public FreeHud freeHud;
	public SphereHud healthHud;
	public SphereHud fuelHud;
	public Text nutText;
	public Text rocketText;
	private MainFlowController mainFlowController;

	public void Init(MainFlowController _mainFlowController){
		mainFlowController = _mainFlowController;
		mainFlowController.pathCompletePercent += PathComplete;
		mainFlowController.importantICO += pathHud.createICO;
		mainFlowController.healthPercent += HealthPercent;
		mainFlowController.fuelPercent += FuelPercent;
		mainFlowController.lowFuel += LowFuel;
		mainFlowController.NutCount += NutCount;
		mainFlowController.RocketCount += RocketCount;
	}

	/// <summary>
	/// Skipped while the path bar is hidden (free mode), since it never started.
	/// </summary>
	void PathComplete(float percent){
		if(pathHud.gameObject.activeInHierarchy)
			pathHud.Value = percent;
	}

	void HealthPercent(float percent){
		healthHud.Value = percent;
	}

	void FuelPercent(float percent){
		fuelHud.Value = percent;
	}

	void LowFuel(bool low){
		if(low)
			fuelHud.StartLamp();
		else
			fuelHud.StopLamp();
	}

	void NutCount(int count){
		nutText.text = count.ToString();
	}

	void RocketCount(int count){
		rocketText.text = count.ToString();
	}

	void OnDestroy(){
		if(mainFlowController != null){
			mainFlowController.pathCompletePercent -= PathComplete;
			mainFlowController.importantICO -= pathHud.createICO;
			mainFlowController.healthPercent -= HealthPercent;
			mainFlowController.fuelPercent -= FuelPercent;
			mainFlowController.lowFuel -= LowFuel;
			mainFlowController.NutCount -= NutCount;
			mainFlowController.RocketCount -= RocketCount;
		}
	}
}
