using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIImagePulse : MonoBehaviour {

	private Vector3 _ScaleDefault;
	private Vector3 _ScaleUp;

	private bool _IsTimer;
	private float _Timer;

	// Awake, not Start, so that the scales are set before a StartPulse that comes ahead of Start.
	void Awake ()
	{
		_ScaleDefault = transform.localScale;
		// 10% larger on every axis. For example, a scale of 1 becomes 1.1.
		_ScaleUp = new Vector3 (_ScaleDefault.x * 1.1F, _ScaleDefault.y * 1.1F, _ScaleDefault.z * 1.1F);
	}

	// Update is called once per frame
	void Update ()
	{
		if (_IsTimer) {
			// Counts down once, then fires a single 0.15 second pulse. Calling StartPulseDelay
			// again restarts the wait.
			_Timer -= Time.deltaTime;

			if (_Timer <= 0) {
				_IsTimer = false;
				StartPulse ();
			}
		}
	}

	IEnumerator Pulse()
	{
		gameObject.transform.localScale = _ScaleUp;
		yield return new WaitForSeconds(0.15F);
		gameObject.transform.localScale = _ScaleDefault;
	}

	public void StartPulse ()
	{
		StartCoroutine (Pulse ());
	}

	public void StartPulseDelay (float _timer = 1F)
	{
		_Timer = _timer;
		_IsTimer = true;
	}
}
