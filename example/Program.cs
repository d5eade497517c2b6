/*
 * Reads standard input until it ends: "wait S" runs the player loop for S seconds, and "Object
 * Method args" calls that scene script's public method by reflection. Each command that works, and
 * each blank line, prints Show's state line. A bad command prints an error, skips the state line
 * and leaves time where it was.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

// Does the engine's part: builds the scene, runs the frames and turns typed lines into the calls
// that the scene's buttons and toggles make.
GameManager gm = Scene.Build(args.Contains("--debug"));
string line;
while ((line = Console.ReadLine()) != null) {
	string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	try {
		if (w.Length == 2 && w[0] == "wait") {
			PlayerLoop.Run(float.Parse(w[1], CultureInfo.InvariantCulture));
		}
		else if (w.Length > 1 && Scene.Scripts.TryGetValue(w[0], out MonoBehaviour b) && b.GetType().GetMethod(w[1]) is MethodInfo m) {
			ParameterInfo[] p = m.GetParameters();
			if (w.Length - 2 > p.Length) {
				throw new FormatException("too many arguments");
			}
			// Each parameter takes the word in its place, converted to its type with the invariant
			// culture, so "GameManager SoundMuteSet true" passes true. Once the words run out, the
			// remaining parameters get ParameterInfo.DefaultValue.
			m.Invoke(b, p.Select((q, i) => i + 2 < w.Length ? Convert.ChangeType(w[i + 2], q.ParameterType, CultureInfo.InvariantCulture) : q.DefaultValue).ToArray());
		}
		else if (w.Length > 0) {
			Console.WriteLine("error: no such object or method: " + line);
			continue;
		}
	}
	catch (Exception e) when (e is FormatException || e is ArgumentException) {
		Console.WriteLine("error: " + e.Message);
		continue;
	}
	Console.WriteLine(Show(gm));
}

// One line for the screen.
static string Show (GameManager gm)
{
	var fields = typeof(GameManager).GetFields();
	// Lists the active objects among the fields whose names start with the prefix, with the prefix
	// removed: an active _PanelTitle shows as Title.
	string Active (string _prefix) => string.Join(",", fields.Where(f => f.Name.StartsWith(_prefix) && ((GameObject) f.GetValue(gm)).activeSelf).Select(f => f.Name.Substring(_prefix.Length)));
	string On (Component c) => c.enabled ? "on" : "off";
	return $"{Time.time:0.00} panels:{Active("_Panel")} countdown:{gm._TextCountdown.text} {(gm._TextCountdown.color.g > 0.5F ? "green" : "gray")}"
		+ $" announcement:\"{gm._TextAnnouncement.text.Replace("\n", " ")}\" button:\"{gm._TextVariableButton.text}\" pulse:{Active("_Pulse")}"
		+ $" ekg:{gm._EKG.transform.position.x:0.00} fade:{gm._Fade.CurrentAlpha():0.00} toggles:{On(gm._ToggleFirst)} emergency:{On(gm._BtnEmergency)}";
}
