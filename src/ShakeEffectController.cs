using UnityEngine;

/// <summary>
/// Shakes the camera transform for a while on MainFlowController.shakePlayer: each type has its
/// own strength and length, and a Hit is scaled by the power passed (the other types get 0).
/// stopShake puts the camera back at once.
/// </summary>
public class ShakeEffectController : MonoBehaviour {
	public enum ShakeType { Start, Hit, Land, TunelChange }

	public Transform cameraTransform;
	/// <summary>
	/// Strength in units and length in seconds, indexed by ShakeType.
	/// </summary>
	public float[] powers = { 0.3f, 0.5f, 0.4f, 0.15f };
	public float[] times = { 1.5f, 0.4f, 1f, 0.5f };
	private MainFlowController mainFlowController;
	private Vector3 startLocalPosition;
	private float power;
	private float time;
	private float timeLeft;

	public void Init(MainFlowController _mainFlowController){
		mainFlowController = _mainFlowController;
		mainFlowController.shakePlayer += Shake;
		mainFlowController.stopShake += StopShake;
		startLocalPosition = cameraTransform.localPosition;
	}

	/// <summary>
	/// A weaker shake does not cut a stronger one short.
	/// </summary>
	void Shake(float _power, ShakeType type){
		float newPower = powers[(int)type] * (type == ShakeType.Hit ? _power : 1);
		if(timeLeft > 0 && newPower < power * timeLeft / time)
			return;
		power = newPower;
		time = times[(int)type];
		timeLeft = time;
	}

	void Update(){
		if(timeLeft > 0){
			timeLeft -= Time.deltaTime;
			if(timeLeft > 0)
				// Fades out over the shake's length.
				cameraTransform.localPosition = startLocalPosition + Random.insideUnitSphere * power * timeLeft / time;
			else
				StopShake();
		}
	}

	void StopShake(){
		timeLeft = 0;
		cameraTransform.localPosition = startLocalPosition;
	}

	void OnDestroy(){
		if(mainFlowController != null){
			mainFlowController.shakePlayer -= Shake;
			mainFlowController.stopShake -= StopShake;
		}
	}
}
