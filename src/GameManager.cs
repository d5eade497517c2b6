/*
 * Runs a countdown screen. An intro of logo and title panels leads to a shift choice that sets a
 * 60, 45 or 30 second countdown, then a dispatch announcement, then the running timer with pause,
 * resume and stop. Several steps are chained by coroutines or by Invoke with method names as
 * strings, and all sound goes through MasterAudio. TimerRun ticks the countdown each frame,
 * switches pulse images and sounds at 7 seconds and at zero, and after 5 further seconds at zero
 * returns to the pending state for the same shift. The EKG line is started, paused and stopped
 * together with the timer.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class GameManager : MonoBehaviour {

	private enum Panels
	{
		LOGOS,
		TITLE,
		DEFAULT,
		PENDING,
		TIMER,
		PAUSE
	}

	public enum TimerShift
	{
		NONE,
		FIRST,
		SECOND,
		THIRD
	}

	public TimerShift _CurrentShift;
	private Panels _CurrentPanel;
	public float _TimerMax = 60;
	public float _TimerCurrent;
	/// <summary>
	/// Last whole second that played a heartbeat, so TextTimer plays at most one per second change.
	/// </summary>
	private int _TimerCeil;
	/// <summary>
	/// Seconds spent at zero; TimerRun resets the shift once this reaches 5.
	/// </summary>
	private float _TimerDeath;

	public EKG _EKG;

	public GameObject _PanelLogos;
	public GameObject _PanelTitle;
	public GameObject _PanelCenterDefault;
	public GameObject _PanelCenterStart;
	public GameObject _PanelCenterTmer;
	public GameObject _PanelCountdownTimer;
	public Text _TextCountdown;
	public GameObject _PanelAnnouncement;
	public Text _TextAnnouncement;
	public GameObject _PanelResume;
	public UIImageAlphaFade _Fade;
	public GameObject _PulseOne;
	public GameObject _PulseTwo;
	public GameObject _PulseFlat;
	public Toggle _ToggleFirst;
	public Toggle _ToggleSecond;
	public Toggle _ToggleThird;
	public Button _BtnEmergency;
	public GameObject _PanelVariableButton;
	public Text _TextVariableButton;

	private bool _IsInitialized;
	/// <summary>
	/// True from TimerPause until TimerStart.
	/// </summary>
	private bool _IsPaused;
	private bool _IsSoundLooping;
	private bool _IsSoundMute;
	/// <summary>
	/// Set from PanelShowDispatch until PanelShowTimer; blocks the start button and shift toggles
	/// while the dispatch sound plays.
	/// </summary>
	private bool _IsStartLockout;
	private bool _IsTimerRunning;
	public bool _IsDebug;

	private Color _ColorGreen = new Color(0.0F, 0.6745098F, 0.30980393F, 1F);
	private Color _ColorGray = new Color(0.19607843F, 0.19607843F, 0.19607843F, 1F);

	private static GameManager instance = null;
	
	/// <summary>
	/// On first access, finds the GameManager in the scene and caches it.
	/// </summary>
	public static GameManager Instance
	{
		get {
			if (instance == null)
				instance = FindObjectOfType(typeof(GameManager)) as GameManager;
			return instance;
		}
	}

	void Start ()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		PanelShowInitialize ();
	}

	void Update ()
	{
		// This has to go here
		// Needs to run after Start finishes
		// Otherwise Sound module throws an exception because it isn't initialized properly
		if(!_IsInitialized) {
			_IsInitialized = true;

			if (_IsDebug) {
				PanelShowDefault ();
			}
			else {
				PanelShowLogos ();
			}
		}

		if (_IsTimerRunning) {
			TimerRun ();
		}

		// Runs every frame, even when stopped, so the display always follows _TimerCurrent.
		TextTimer ();
	}

	public void BtnTimerPause ()
	{
		if (_IsTimerRunning) {
			SoundUIBtn ();
			TimerPause ();
		}
	}

	public void BtnTimerResume ()
	{
		SoundUIBtn ();
		TimerResume ();
	}

	public void BtnTimerStart ()
	{
		if (_IsStartLockout) {
			return;
		}

		SoundUIBtn ();
		PanelShowDispatch ();
	}

	/// <summary>
	/// The click comes after PanelShowShift because SetTimer's TimerStop calls SoundStop, which
	/// would stop a click played earlier.
	/// </summary>
	public void BtnTimerStop ()
	{
		PanelShowShift ();
		SoundUIBtn ();
	}

	/// <summary>
	/// One button whose action follows _CurrentPanel. On the LOGOS, TITLE and DEFAULT panels it
	/// does nothing.
	/// </summary>
	public void BtnVariable ()
	{
		if (_CurrentPanel == Panels.PAUSE) {
			BtnTimerResume ();
		}
		else if (_CurrentPanel == Panels.PENDING) {
			BtnTimerStart ();
		}
		else if (_CurrentPanel == Panels.TIMER) {
			BtnTimerStop ();
		}
	}

	/// <summary>
	/// While paused, any shift toggle, the current one included, resets to a pending countdown for
	/// that shift. While running or during dispatch, the toggle is ignored.
	/// </summary>
	public void SetTimerFirst ()
	{
		if (_CurrentShift == TimerShift.FIRST && _IsPaused) {
			SetTimer (TimerShift.FIRST, true);
			return;
		}

		if (_IsTimerRunning || _IsStartLockout) {
			return;
		}

		SetTimer (TimerShift.FIRST);
	}

	public void SetTimerSecond ()
	{
		if (_CurrentShift == TimerShift.SECOND && _IsPaused) {
			SetTimer (TimerShift.SECOND, true);
			return;
		}

		if (_IsTimerRunning || _IsStartLockout) {
			return;
		}

		SetTimer (TimerShift.SECOND);
	}

	public void SetTimerThird ()
	{
		if (_CurrentShift == TimerShift.THIRD && _IsPaused) {
			SetTimer (TimerShift.THIRD, true);
			return;
		}

		if (_IsTimerRunning || _IsStartLockout) {
			return;
		}

		SetTimer (TimerShift.THIRD);
	}

	void PanelShowInitialize ()
	{
		PanelsHide ();
		// The first Update then moves on to the logos, or straight to the default panel when
		// _IsDebug is set.
		_Fade.gameObject.SetActive (true);

		_PanelLogos.SetActive (true);

		// Disable emergency button
		_BtnEmergency.enabled = false;
	}

	// First panel
	void PanelShowLogos ()
	{
		_CurrentPanel = Panels.LOGOS;
		PanelsHide ();
		_PanelLogos.SetActive (true);
		_Fade.Hide ();

		// PanelShowTitle is invoked by SoundWait only after this sound has finished playing.
		SoundPlayAndWait ("defibrillator", "PanelShowTitle");

		// GameObject.Find returns only active objects, so these lookups depend on _PanelLogos
		// having been activated just above.
		GameObject.Find("logo_obleria").GetComponent<UIImagePulse>().StartPulseDelay(2.35F);
		GameObject.Find("logo_valdemex").GetComponent<UIImagePulse>().StartPulseDelay(2.6F);
	}

	// Second panel
	void PanelShowTitle ()
	{
		_CurrentPanel = Panels.TITLE;
		_Fade.ShowAndFadeOut ();

		SoundPlay ("opening-heart-beat");
		SoundPlay ("emergency-vehicles");

		PanelsHide ();
		_PanelTitle.SetActive (true);

		// Advances to the default panel after 7 seconds.
		Invoke ("PanelShowDefault", 7);
	}

	// Third panel
	void PanelShowDefault ()
	{
		_CurrentPanel = Panels.DEFAULT;

		_Fade.Hide ();
		SoundFadeOut ("opening-heart-beat", 1.5F);
		SoundFadeOut ("emergency-vehicles", 3);

		PanelsHide ();
		_PanelCenterDefault.SetActive (true);
	}

	// Fourth panel
	// Called from:
	// - BtnTimerStart
	void PanelShowDispatch ()
	{
		_IsStartLockout = true;

		// Disable emergency button
		_BtnEmergency.enabled = false;

		ToggleLock ();

		_PanelAnnouncement.SetActive (true);
		_TextAnnouncement.text = "* STAND BY *\nINCOMING\nDISPATCH";

		// PanelShowTimer runs when this sound ends, and that clears the lockout set above.
		SoundPlayAndWait ("rescue-confirm", "PanelShowTimer");

		StartCoroutine (PanelShowAnnounce ());
	}


	IEnumerator PanelShowAnnounce ()
	{
		// Swaps the announcement text partway through the dispatch sound.
		yield return new WaitForSeconds(5.6F);

		_TextAnnouncement.text = "RESCUE SQUAD\nCONFIRM &\nDEPART";
	}

	// Called from:
	// - BtnTimerStop
	// - TimerRun
	void PanelShowShift ()
	{
		SetTimer (_CurrentShift, false);
	}

	void PanelShowTimer ()
	{
		// Enable emergency button
		_BtnEmergency.enabled = true;
		_IsStartLockout = false;

		// Stops every playing sound before the countdown starts.
		SoundStop ();

		PanelsHide ();
		_PanelCenterTmer.SetActive (true);
		_PanelCountdownTimer.SetActive (true);

		_TextCountdown.color = _ColorGreen;
		PanelShowVariable ("press to stop", _ColorGreen);
		TimerStart ();
	}

	void PanelShowVariable (string _str, Color _color)
	{
		_TextVariableButton.text = _str;
		_TextVariableButton.color = _color;
		_PanelVariableButton.SetActive (true);
	}

	void PanelsHide ()
	{
		_PanelLogos.SetActive (false);
		_PanelTitle.SetActive (false);
		_PanelCenterDefault.SetActive (false);
		_PanelCenterStart.SetActive (false);
		_PanelCenterTmer.SetActive (false);
		_PanelCountdownTimer.SetActive (false);
		_PanelAnnouncement.SetActive (false);
		_PanelResume.SetActive (false);
		_PanelVariableButton.SetActive (false);
	}

	/// <summary>
	/// 1 shows _PulseOne, 2 _PulseTwo and 3 _PulseFlat. Any other value leaves all three hidden.
	/// </summary>
	void SetPulse (int _pulse)
	{
		_PulseOne.SetActive (false);
		_PulseTwo.SetActive (false);
		_PulseFlat.SetActive (false);

		if (_pulse == 1) {
			_PulseOne.SetActive (true);
		}
		else if (_pulse == 2) {
			_PulseTwo.SetActive (true);
		}
		else if (_pulse == 3) {
			_PulseFlat.SetActive (true);
		}
	}

	/// <summary>
	/// Returns to the PENDING state for a shift. It stops the timer and all sound, loads that
	/// shift's maximum, clears the time spent at zero and shows a gray countdown. With NONE,
	/// _TimerMax keeps its previous value.
	/// </summary>
	void SetTimer (TimerShift _shift, bool _issnd = true)
	{
		_CurrentPanel = Panels.PENDING;
		TimerStop ();
		_PanelResume.SetActive (false);

		// Disable emergency button
		_BtnEmergency.enabled = false;

		if (_issnd) {
			SoundUIBtn ();
		}

		// Equate _Current Shift to passed _shift
		_CurrentShift = _shift;

		// Reset timer to 0
		TimerReset ();

		// Set timer to shift max
		if (_CurrentShift == TimerShift.FIRST) {
			_TimerMax = 60;
		}
		else if (_CurrentShift == TimerShift.SECOND) {
			_TimerMax = 45;
		}
		else if (_CurrentShift == TimerShift.THIRD) {
			_TimerMax = 30;
		}

		// Set current timer to max
		// THIS IS THE IMPORTANT ONE
		_TimerCurrent = _TimerMax;
		_TimerDeath = 0;

		// Show countdown panel
		_PanelCountdownTimer.SetActive (true);

		// Update countdown text
		_TextCountdown.color = _ColorGray;
		TextTimer ();

		// Show default pulse
		SetPulse (1);

		// Show variable button
		PanelShowVariable ("press to start", _ColorGray);

		// Preset panel to selection
		_PanelCenterStart.SetActive (true);
		// s takes 30, 45 and 60; only the matching image is enabled, e.g. SECOND enables just
		// start_timer_45.
		for (int s = 30; s < 75; s += 15) {
			string id = "start_timer_" + s;
			Image obj = GameObject.Find(id).GetComponent<Image>();
			bool state = false;
			// The shift maxima are whole numbers, so the string form, e.g. "60", parses as an
			// integer.
			int current = int.Parse (_TimerCurrent.ToString ());
			if (s == current ) {
				state = true;
			}
			obj.enabled = state;
		}
	}

	void TextTimer ()
	{
		// Rounds up, so 4.1 shows ":05" and 0 shows ":00".
		int _seconds = Mathf.CeilToInt(_TimerCurrent);
		_TextCountdown.text = ":" + _seconds.ToString ().PadLeft (2, '0');

		// Above 7 seconds, a heartbeat plays on each displayed second change. Below that, the
		// alarm from TimerChange takes over.
		if ( _IsTimerRunning && _TimerCurrent > 7 && _seconds != _TimerCeil )
		{
			SoundPlay ("heart-beat-halfsec");
			_TimerCeil = _seconds;
		}
	}

	void TimerChange ()
	{
		SetPulse(2);

		// Clears the loop flag and stops all sounds so only the alarm is heard.
		SoundStopLoop ();
		SoundStop ();
		SoundPlay ("alarm-heart-beat");
	}

	void TimerEnd ()
	{
		SetPulse (3);
	}

	void TimerFinale ()
	{
		_IsTimerRunning = false;
	}

	public void TimerPause ()
	{
		// Update state
		_CurrentPanel = Panels.PAUSE;

		// Pause timer
		_IsTimerRunning = false;

		// Sound state
		_IsPaused = true;

		// Move event line
		_EKG.MovePause ();

		// Show resume panel
		_PanelResume.SetActive (true);

		// Buttons
		ToggleUnlock ();

		// MasterAudio pauses all sounds. The unlocked toggles let a new shift be chosen while
		// paused.
		SoundPlayPause ();

		PanelShowVariable ("press to resume", _ColorGreen);
	}

	public void TimerResume ()
	{
		// Update state
		_CurrentPanel = Panels.TIMER;

		// Hide resume panel
		_PanelResume.SetActive (false);

		PanelShowVariable ("press to stop", _ColorGreen);

		// Relocks the toggles, clears _IsPaused and resumes the EKG line before sounds are
		// unpaused.
		TimerStart ();

		SoundPlayResume ();
	}

	void TimerReset ()
	{
		_TimerCurrent = 0;
	}

	void TimerRun ()
	{
		// Equate old value
		float _oldval = _TimerCurrent;

		// Take away x seconds
		_TimerCurrent -= Time.deltaTime;

		// if timer is expired
		if (_TimerCurrent <= 0) {
			// Add to death timer
			_TimerDeath += Time.deltaTime;

			// Hard equal 0
			_TimerCurrent = 0;
		}

		// Update timer text
		TextTimer ();

		// The zero-time check comes first, so after 5 seconds at zero the reset wins over
		// TimerEnd. TimerEnd runs every frame while at zero. TimerChange fires once, on the frame
		// that crosses 7, e.g. 7.01 to 6.99.
		if (_TimerDeath >= 5) {
			TimerStop ();
			PanelShowShift ();
		}
		else if(_TimerCurrent == 0) {
			TimerEnd ();
		} else if(_oldval > 7 && _TimerCurrent <= 7) {
			TimerChange ();
		}
	}

	public void TimerStart ()
	{
		// Update state
		_CurrentPanel = Panels.TIMER;

		// Hide countdown start panel
		_PanelCenterStart.SetActive (false);

		// Timer buttons
		ToggleLock ();

		// Sound state
		_IsPaused = false;

		// Start timer
		_IsTimerRunning = true;

		// Move event line
		_EKG.MoveStart ();
	}

	public void TimerStop ()
	{
		SoundStop ();

		// Timer buttons
		ToggleUnlock ();

		// Stop timer
		_IsTimerRunning = false;

		// Stop ekg
		_EKG.MoveStop ();
	}

	void ToggleLock ()
	{
		// Timer buttons
		_ToggleFirst.enabled = false;
		_ToggleSecond.enabled = false;
		_ToggleThird.enabled = false;
	}

	void ToggleUnlock ()
	{
		// Timer buttons
		_ToggleFirst.enabled = true;
		_ToggleSecond.enabled = true;
		_ToggleThird.enabled = true;
	}

	void SoundFadeOut(string _str, float _time)
	{
		MasterAudio.FadeOutAllOfSound (_str, _time);
	}

	void SoundPlay(string _str)
	{
		MasterAudio.PlaySoundAndForget (_str);
	}

	void SoundPlayAndWait(string _str, string _callback)
	{
		StartCoroutine (SoundWait (_str, _callback));
	}

	void SoundPlayLoop (string _str)
	{
		_IsSoundLooping = true;
		StartCoroutine (SoundLoop (_str));
	}

	void SoundPlayPause ()
	{
		MasterAudio.PauseEverything();
	}

	void SoundPlayResume ()
	{
		MasterAudio.UnpauseEverything();
	}

	void SoundStop()
	{
		MasterAudio.StopEverything ();
	}

	void SoundStopLoop()
	{
		_IsSoundLooping = false;
	}

	void SoundUIBtn ()
	{
		SoundPlay ("UI_Click_Aftertap_mono");
	}

	IEnumerator SoundLoop(string _str)
	{
		// The flag is checked only between plays, so a play in progress finishes before the loop
		// ends.
		while (_IsSoundLooping) {
			yield return StartCoroutine(MasterAudio.PlaySoundAndWaitUntilFinished(_str));
		}
	}

	IEnumerator SoundWait(string _str, string _callback)
	{
		yield return StartCoroutine(MasterAudio.PlaySoundAndWaitUntilFinished(_str));
		// Invoke looks the method up by name on this component, so the string must match a
		// GameManager method.
		Invoke (_callback, 0F);
	}

	public void SoundMuteSet(bool _mute)
	{
		// Stores the opposite value so the flip in SoundMuteToggle lands on the requested state,
		// e.g. true becomes false, then flips to true and mutes.
		_IsSoundMute = !_mute;
		SoundMuteToggle ();
	}

	public void SoundMuteToggle()
	{
		if (_IsSoundMute) {
			_IsSoundMute = false;
		} else {
			_IsSoundMute = true;
		}

		if (_IsSoundMute) {
			MasterAudio.MuteEverything ();
		} else {
			MasterAudio.UnmuteEverything ();
		}
	}
}
