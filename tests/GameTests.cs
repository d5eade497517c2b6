/*
 * Build points Console at this instance's writer, so Audio returns and clears the audio lines
 * printed since its last call, and Plays counts one sound's play lines in them. Build also runs
 * one frame, so Start has run. Each later run is a whole number of 1/64 s frames, which keeps
 * Time.time exact enough for equality asserts.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each test builds the example's scene and drives it through the player loop and the calls
// that the scene's buttons make. The audio stand-in's lines are read from standard output.
public class GameTests
{
	StringWriter _Audio = new StringWriter();

	GameManager Build (bool _isDebug)
	{
		Console.SetOut(_Audio);
		GameManager gm = Scene.Build(_isDebug);
		PlayerLoop.Run(PlayerLoop.Step);
		return gm;
	}

	// The third shift picked and started, with the dispatch over: the countdown has just begun.
	GameManager Counting ()
	{
		GameManager gm = Build(true);
		gm.SetTimerThird();
		gm.BtnVariable();
		// Seven seconds cover the dispatch announcement, since the start test sees the timer panel
		// appear 7 s after the start.
		PlayerLoop.Run(7);
		Audio();
		return gm;
	}

	string Audio ()
	{
		string s = _Audio.ToString();
		_Audio.GetStringBuilder().Clear();
		return s;
	}

	static int Plays (string _audio, string _sound)
	{
		// Splitting on the marker gives one more piece than there are matches: two plays give
		// three pieces, so the result is 2.
		return _audio.Split("play " + _sound).Length - 1;
	}

	static float Scale (string _name)
	{
		return Scene.Scripts[_name].transform.localScale.x;
	}

	/// <summary>
	/// This is the pending state that picking a shift, stopping, or reaching the end returns to:
	/// full shift time in gray, the start prompt, the toggle live and the emergency button off.
	/// </summary>
	static void AssertPending (GameManager gm, string _time)
	{
		Assert.Equal(_time, gm._TextCountdown.text);
		Assert.Equal(0.19607843F, gm._TextCountdown.color.g);
		Assert.Equal("press to start", gm._TextVariableButton.text);
		Assert.True(gm._PanelCenterStart.activeSelf);
		Assert.True(gm._ToggleFirst.enabled);
		Assert.False(gm._BtnEmergency.enabled);
	}

	[Fact]
	public void IntroShowsLogosThenTitleWithFadeThenDefaultPanel ()
	{
		GameManager gm = Build(false);
		Assert.Equal(1, Plays(Audio(), "defibrillator"));
		// At about 2.39 s the first logo is pulsed and 0.25 s later the second; the title replaces
		// the logos between 2.95 and 3.45 s.
		PlayerLoop.Run(2.375F);
		Assert.Equal(1.1F, Scale("logo_obleria"));
		Assert.Equal(1, Scale("logo_valdemex"));
		PlayerLoop.Run(0.25F);
		Assert.Equal(1, Scale("logo_obleria"));
		Assert.Equal(1.1F, Scale("logo_valdemex"));
		PlayerLoop.Run(0.3125F);
		Assert.True(gm._PanelLogos.activeSelf);
		Assert.False(gm._PanelTitle.activeSelf);

		PlayerLoop.Run(0.5F);
		Assert.False(gm._PanelLogos.activeSelf);
		Assert.True(gm._PanelTitle.activeSelf);
		Assert.InRange(gm._Fade.CurrentAlpha(), 0.1F, 0.6F);
		string audio = Audio();
		Assert.Equal(1, Plays(audio, "opening-heart-beat"));
		Assert.Equal(1, Plays(audio, "emergency-vehicles"));
		PlayerLoop.Run(0.625F);
		Assert.Equal(0, gm._Fade.CurrentAlpha());

		// The fade is gone by about 4.08 s, and between 9.83 and 10.33 s the default panel
		// replaces the title while both intro sounds fade.
		PlayerLoop.Run(5.75F);
		Assert.True(gm._PanelTitle.activeSelf);
		PlayerLoop.Run(0.5F);
		Assert.False(gm._PanelTitle.activeSelf);
		Assert.True(gm._PanelCenterDefault.activeSelf);
		audio = Audio();
		Assert.Contains("fade opening-heart-beat over 1.5 s", audio);
		Assert.Contains("fade emergency-vehicles over 3 s", audio);

		// A debug build skips the intro: the default panel is up after one frame and no
		// defibrillator plays.
		gm = Build(true);
		Assert.True(gm._PanelCenterDefault.activeSelf);
		Assert.False(gm._PanelLogos.activeSelf);
		Assert.Equal(0, Plays(Audio(), "defibrillator"));
	}

	[Fact]
	public void ShiftsSetTheirTimeAndImageButNotWhileDispatchingOrCounting ()
	{
		GameManager gm = Build(true);
		// The shift times are 60 s for the first, 45 for the second and 30 for the third, and only
		// the matching start_timer image is enabled.
		var shifts = new (Action, string)[] { (gm.SetTimerFirst, ":60"), (gm.SetTimerSecond, ":45"), (gm.SetTimerThird, ":30") };
		foreach (var (pick, time) in shifts) {
			pick();
			AssertPending(gm, time);
			for (int s = 30; s < 75; s += 15) {
				Assert.Equal(":" + s == time, GameObject.Find("start_timer_" + s).GetComponent<Image>().enabled);
			}
		}

		gm.BtnVariable();
		// Once started, picking a shift is ignored both during the dispatch and 5 s into the
		// count, which then shows :25.
		gm.SetTimerFirst();
		Assert.Equal(":30", gm._TextCountdown.text);
		PlayerLoop.Run(7 + 5);
		gm.SetTimerFirst();
		Assert.Equal(GameManager.TimerShift.THIRD, gm._CurrentShift);
		Assert.Equal(":25", gm._TextCountdown.text);

		gm.BtnTimerPause();
		// While paused, picking a shift is accepted and resets to pending at full time.
		gm.SetTimerThird();
		AssertPending(gm, ":30");
	}

	[Fact]
	public void StartShowsDispatchThenGreenTimerAndIgnoresASecondStart ()
	{
		GameManager gm = Build(true);
		gm.SetTimerSecond();
		gm.BtnVariable();
		gm.BtnTimerStart();
		Assert.True(gm._PanelAnnouncement.activeSelf);
		Assert.Equal("* STAND BY *\nINCOMING\nDISPATCH", gm._TextAnnouncement.text);
		Assert.False(gm._ToggleFirst.enabled);
		// The text changes between 5.5 and 5.75 s after the start, and by 7 s the green countdown
		// at the full :45 has replaced the announcement.
		PlayerLoop.Run(5.5F);
		Assert.Equal("* STAND BY *\nINCOMING\nDISPATCH", gm._TextAnnouncement.text);
		PlayerLoop.Run(0.25F);
		Assert.Equal("RESCUE SQUAD\nCONFIRM &\nDEPART", gm._TextAnnouncement.text);
		Assert.False(gm._PanelCenterTmer.activeSelf);
		PlayerLoop.Run(1.25F);
		Assert.Equal(1, Plays(Audio(), "rescue-confirm"));
		Assert.False(gm._PanelAnnouncement.activeSelf);
		Assert.True(gm._PanelCenterTmer.activeSelf);
		Assert.Equal(0.6745098F, gm._TextCountdown.color.g);
		Assert.Equal("press to stop", gm._TextVariableButton.text);
		Assert.True(gm._BtnEmergency.enabled);
		Assert.Equal(":45", gm._TextCountdown.text);
	}

	[Fact]
	public void CountdownBeatsEachSecondAlarmsAtSevenFlatLinesAtZeroThenPends ()
	{
		GameManager gm = Counting();
		// _TimerCurrent falls by real seconds from here (26.75 after 3.25 s in the pause test), so
		// 7.5 s is left and the display rounds up to :08.
		PlayerLoop.Run(22.5F);
		Assert.Equal(":08", gm._TextCountdown.text);
		Assert.Equal(23, Plays(Audio(), "heart-beat-halfsec"));
		Assert.True(gm._PulseOne.activeSelf);

		PlayerLoop.Run(0.5F);
		// From :07 the second pulse shows. Over the next 7 s the alarm plays once and no
		// half-second beat plays, and at :00 the flat line shows.
		Assert.Equal(":07", gm._TextCountdown.text);
		Assert.True(gm._PulseTwo.activeSelf);
		PlayerLoop.Run(7);
		Assert.Equal(":00", gm._TextCountdown.text);
		Assert.True(gm._PulseFlat.activeSelf);
		string audio = Audio();
		Assert.Equal(1, Plays(audio, "alarm-heart-beat"));
		Assert.Equal(0, Plays(audio, "heart-beat-halfsec"));

		// The flat line holds for 5 s after zero, then the full :30 pends with the first pulse
		// back.
		PlayerLoop.Run(4.875F);
		Assert.True(gm._PulseFlat.activeSelf);
		PlayerLoop.Run(0.125F);
		AssertPending(gm, ":30");
		Assert.True(gm._PulseOne.activeSelf);

		gm.BtnVariable();
		PlayerLoop.Run(7 + 1);
		Assert.Equal(":29", gm._TextCountdown.text);
	}

	[Fact]
	public void PauseHoldsCountdownEkgAndSoundsUntilResumed ()
	{
		GameManager gm = Build(true);
		gm.SetTimerThird();
		gm.BtnTimerPause();
		Assert.False(gm._PanelResume.activeSelf);

		gm = Counting();
		PlayerLoop.Run(3.25F);
		// The pause comes 3.25 s into the count, at 26.75 s left. For the next 1.5 s the timer and
		// the EKG at 2.5 stay put and the sounds pause.
		gm.BtnTimerPause();
		PlayerLoop.Run(1.5F);
		Assert.Contains("pause everything", Audio());
		Assert.Equal(26.75F, gm._TimerCurrent);
		Assert.Equal(2.5F, gm._EKG.transform.position.x);
		Assert.True(gm._PanelResume.activeSelf);
		Assert.Equal("press to resume", gm._TextVariableButton.text);
		Assert.True(gm._ToggleFirst.enabled);

		// Resume carries on from the held values: 0.25 s later the timer is at 26.5 and the EKG
		// has moved on to 5.
		gm.BtnVariable();
		PlayerLoop.Run(0.25F);
		Assert.Contains("unpause everything", Audio());
		Assert.Equal(26.5F, gm._TimerCurrent);
		Assert.Equal(5, gm._EKG.transform.position.x);
		Assert.False(gm._PanelResume.activeSelf);
		Assert.Equal("press to stop", gm._TextVariableButton.text);
		Assert.False(gm._ToggleFirst.enabled);
	}

	[Fact]
	public void StopReturnsToPendingAtFullTime ()
	{
		GameManager gm = Counting();
		PlayerLoop.Run(3);
		gm.BtnTimerStop();
		PlayerLoop.Run(1);
		AssertPending(gm, ":30");

		gm.BtnVariable();
		PlayerLoop.Run(7 + 3);
		// The variable button also stops a running count, and the third shift is kept.
		gm.BtnVariable();
		AssertPending(gm, ":30");
		Assert.Equal(GameManager.TimerShift.THIRD, gm._CurrentShift);
	}

	[Fact]
	public void MuteSetLandsOnTheAskedStateAndToggleFlipsIt ()
	{
		GameManager gm = Build(true);
		Audio();
		// Each set logs the state it asks for, even when that state is already in effect.
		foreach (bool mute in new[] { true, true, false, false }) {
			gm.SoundMuteSet(mute);
			Assert.EndsWith(mute ? ": mute everything" : ": unmute everything", Audio().Trim());
		}
		gm.SoundMuteToggle();
		Assert.EndsWith(": mute everything", Audio().Trim());
		gm.SoundMuteToggle();
		Assert.EndsWith(": unmute everything", Audio().Trim());
	}

	[Fact]
	public void FadeInOutReachesMaxAndBackAndIgnoresStartsMidway ()
	{
		UIImageAlphaFade fade = Build(true)._Fade;
		fade.StartFadeOut();
		PlayerLoop.Run(0.5F);
		Assert.Equal(0, fade.CurrentAlpha());
		Assert.False(fade.IsShowing());

		fade.ShowFadeInOut();
		PlayerLoop.Run(0.5F);
		Assert.Equal(0.35F, fade.CurrentAlpha());
		Assert.True(fade.IsShowing());
		// A fade-in started midway is ignored: the rise goes on to near its peak, then falls to 0
		// within a second.
		fade.StartFadeIn();
		PlayerLoop.Run(0.5F);
		Assert.InRange(fade.CurrentAlpha(), 0.68F, 0.7F);
		Assert.Equal(fade.CurrentAlpha(), fade.GetComponent<Image>().color.a);
		PlayerLoop.Run(1);
		Assert.Equal(0, fade.CurrentAlpha());
		Assert.False(fade.IsShowing());

		// Shown right after it is made, before its Start has run.
		fade = new GameObject("Fade").AddComponent<UIImageAlphaFade>();
		fade.gameObject.AddComponent<Image>();
		fade.ShowAndFadeOut();
		Assert.Equal(0.7F, fade.GetComponent<Image>().color.a);
		PlayerLoop.Run(1);
		Assert.Equal(0, fade.GetComponent<Image>().color.a);
	}

	[Fact]
	public void PulseScalesUpBrieflyAndItsDelayRestartsTheWait ()
	{
		Build(true)._PanelLogos.SetActive(true);
		UIImagePulse pulse = (UIImagePulse) Scene.Scripts["logo_obleria"];
		pulse.StartPulse();
		Assert.Equal(1.1F, Scale("logo_obleria"));
		PlayerLoop.Run(0.125F);
		Assert.Equal(1.1F, Scale("logo_obleria"));
		PlayerLoop.Run(0.0625F);
		Assert.Equal(1, Scale("logo_obleria"));

		pulse.StartPulseDelay(0.5F);
		PlayerLoop.Run(0.25F);
		// Calling it again 0.25 s in restarts the 0.5 s wait, so the pulse comes at 0.75 s instead
		// of 0.5 and ends within 0.25 s.
		pulse.StartPulseDelay(0.5F);
		PlayerLoop.Run(0.375F);
		Assert.Equal(1, Scale("logo_obleria"));
		PlayerLoop.Run(0.125F);
		Assert.Equal(1.1F, Scale("logo_obleria"));
		PlayerLoop.Run(0.25F);
		Assert.Equal(1, Scale("logo_obleria"));

		// Pulsed right after it is made, before any frame has run.
		pulse = new GameObject("Pulse").AddComponent<UIImagePulse>();
		pulse.StartPulse();
		Assert.Equal(1.1F, pulse.transform.localScale.x);
		PlayerLoop.Run(0.25F);
		Assert.Equal(1, pulse.transform.localScale.x);
	}

	[Fact]
	public void InstanceFindsTheScenesGameManager ()
	{
		Assert.Same(Build(true), GameManager.Instance);
	}
}
