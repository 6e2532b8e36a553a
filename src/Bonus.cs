using UnityEngine;


/// <summary>
/// бонусы
/// </summary>
public class Bonus: MonoBehaviour {
	/// <summary>
	/// типы бонусов
	/// </summary>
	public enum bonusType{
		/// <summary>
		/// аптечка
		/// </summary>
		health,
		/// <summary>
		/// ракета
		/// </summary>
		rocket,
		/// <summary>
		/// топливо
		/// </summary>
		fuel,
		/// <summary>
		/// гайки
		/// </summary>
		nut
	}
	/// <summary>
	/// количество
	/// </summary>
	public float Count;
	/// <summary>
	/// объект-контроллер
	/// </summary>
	private MainFlowController mFlowController;
	/// <summary>
	/// инициализация
	/// </summary>
	private bool Inited;

	/// <summary>
	/// если бонус - из нового цикла, то ему нужно сообщить об обнаружении
	/// </summary>
	public bool exitFromCycle;

	/// <summary>
	/// тип текущего бонуса 
	/// </summary>
	public bonusType BonusType;

	/// <summary>
	/// инициализация
	/// </summary>
	/// <param name="_mFlowController">объект-контроллер</param>
	public void Init(MainFlowController _mFlowController){
		// A null controller leaves the bonus uninitialised, so triggers are ignored instead of
		// throwing later.
		if(_mFlowController != null){
			mFlowController = _mFlowController;
			Inited = true;
		}
	}

	private void OnTriggerEnter(Collider col){
		if(Inited){
			// Only the drill collects bonuses; other colliders pass through.
			if(col.transform.GetComponent<DrillController>()){
				BonusTypeCheck();
			}
		}
	}

	/// <summary>
	/// при нажатии
	/// </summary>
	public void BonusTypeCheck(){
		switch (BonusType){
		case bonusType.health:
			// Health and fuel amounts are scaled by the saved upgrade level. Count is overwritten,
			// so collecting the same instance again would apply the upgrade twice.
			Count = DataSave.getCurrentUpgrade(Count, DataSave.upgradeType.health, 1);
			mFlowController.getHealth(Count);
			mFlowController.flyNotification(this.transform.position, NotificationController.flyNotificationTypes.AddHealth);
			break;
		case bonusType.fuel:
			Count = DataSave.getCurrentUpgrade(Count, DataSave.upgradeType.fuel, 1);
			mFlowController.getFuel(Count);
			mFlowController.flyNotification(this.transform.position, NotificationController.flyNotificationTypes.AddFuel);
			break;
		case bonusType.nut:
			// Nuts and rockets are given as the raw Count, with no upgrade scaling.
			mFlowController.getNut(Count);
			mFlowController.flyNotification(this.transform.position, NotificationController.flyNotificationTypes.AddNut);
			break;
		case bonusType.rocket:
			mFlowController.getRocket(Count);
			mFlowController.flyNotification(this.transform.position, NotificationController.flyNotificationTypes.AddRocket);
			break;
		default:
			break;
		}
		if(MusicByType.currentMusicByType != null){
			MusicByType.currentMusicByType.Play(MusicByType.musicTypes.bonus);	
		}
		// Detached from its parent before being hidden, so it does not move with that parent
		// later.
		this.gameObject.transform.parent = null;
		// A bonus flagged as leaving the cycle tells the controller to end the tunnel cycle when
		// collected.
		if(exitFromCycle){
			MainFlowController.currentFlowController.offTunnelCycle();
		}

		this.gameObject.SetActive(false);
	}
}
