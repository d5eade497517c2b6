using System.Collections.Generic;
using System.Reflection;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

// Builds the objects that the scene would hold and wires GameManager's fields, as the engine does.
public static class Scene
{
	// The scene's scripts that a typed line can call, by their object's name.
	public static Dictionary<string, MonoBehaviour> Scripts = new Dictionary<string, MonoBehaviour>();

	public static GameManager Build (bool _isDebug)
	{
		PlayerLoop.Clear();
		Scripts.Clear();
		// Placeholder clip lengths in seconds: the clips themselves are missing art.
		MasterAudio.Clips = new Dictionary<string, float> {
			{ "defibrillator", 3 },
			{ "opening-heart-beat", 10 },
			{ "emergency-vehicles", 10 },
			{ "rescue-confirm", 7 },
			{ "heart-beat-halfsec", 0.5F },
			{ "alarm-heart-beat", 7 },
			{ "UI_Click_Aftertap_mono", 0.2F },
		};

		GameManager gm = Script<GameManager>(new GameObject("GameManager"));
		gm._IsDebug = _isDebug;
		// One object for each panel, pulse, text, toggle and button field, named as the field.
		foreach (FieldInfo f in typeof(GameManager).GetFields()) {
			if (f.FieldType == typeof(GameObject)) {
				f.SetValue(gm, new GameObject(f.Name));
			}
			else if (f.FieldType.Namespace == "UnityEngine.UI") {
				f.SetValue(gm, new GameObject(f.Name).AddComponent(f.FieldType));
			}
		}

		Script<UIImagePulse>(Child("logo_obleria", gm._PanelLogos));
		Script<UIImagePulse>(Child("logo_valdemex", gm._PanelLogos));
		for (int s = 30; s < 75; s += 15) {
			Child("start_timer_" + s, gm._PanelCenterStart).AddComponent<Image>();
		}

		gm._EKG = Script<EKG>(new GameObject("EKG"));
		gm._EKG._MarkerStart = new GameObject("MarkerStart").transform;
		gm._EKG._MarkerEnd = new GameObject("MarkerEnd").transform;
		gm._EKG._MarkerEnd.position = new Vector3(10, 0, 0);

		GameObject fade = new GameObject("Fade");
		fade.AddComponent<Image>();
		gm._Fade = Script<UIImageAlphaFade>(fade);
		return gm;
	}

	static GameObject Child (string _name, GameObject _parent)
	{
		GameObject o = new GameObject(_name);
		o.transform.parent = _parent.transform;
		return o;
	}

	static T Script<T> (GameObject _obj) where T : MonoBehaviour
	{
		T c = _obj.AddComponent<T>();
		Scripts[_obj.name] = c;
		return c;
	}
}
