// Stand-in for the DarkTonic MasterAudio plug-in and the speaker: only the members that src/ calls.
// Clips holds a placeholder length for each sound name; each audio event prints one line.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio {

	public static class MasterAudio
	{
		class Voice
		{
			public string _Name;
			// The time it ends; while paused, the time it has left.
			public float _End;
			public bool _IsPaused;
		}

		public static Dictionary<string, float> Clips = new Dictionary<string, float>();
		static List<Voice> _Voices = new List<Voice>();
		static bool _IsMute;

		static void Log (string _str)
		{
			Console.WriteLine($"{Time.time:0.00} audio: {_str}");
		}

		static Voice Play (string _name)
		{
			if (!Clips.TryGetValue(_name, out float length)) {
				Log("warning: no sound " + _name);
				return null;
			}
			Log("play " + _name + (_IsMute ? " (muted)" : ""));
			Voice v = new Voice { _Name = _name, _End = Time.time + length };
			_Voices.Add(v);
			return v;
		}

		public static void PlaySoundAndForget (string _name)
		{
			Play(_name);
		}

		public static IEnumerator PlaySoundAndWaitUntilFinished (string _name)
		{
			Voice v = Play(_name);
			while (v != null && _Voices.Contains(v) && (v._IsPaused || Time.time < v._End)) {
				yield return null;
			}
		}

		public static void FadeOutAllOfSound (string _name, float _time)
		{
			Log("fade " + _name + " over " + _time + " s");
			foreach (Voice v in _Voices) {
				if (v._Name == _name && !v._IsPaused) {
					v._End = Math.Min(v._End, Time.time + _time);
				}
			}
		}

		public static void StopEverything ()
		{
			Log("stop everything");
			_Voices.Clear();
		}

		public static void PauseEverything ()
		{
			Log("pause everything");
			foreach (Voice v in _Voices) {
				if (!v._IsPaused) {
					v._IsPaused = true;
					v._End -= Time.time;
				}
			}
		}

		public static void UnpauseEverything ()
		{
			Log("unpause everything");
			foreach (Voice v in _Voices) {
				if (v._IsPaused) {
					v._IsPaused = false;
					v._End += Time.time;
				}
			}
		}

		public static void MuteEverything ()
		{
			Log("mute everything");
			_IsMute = true;
		}

		public static void UnmuteEverything ()
		{
			Log("unmute everything");
			_IsMute = false;
		}
	}
}
