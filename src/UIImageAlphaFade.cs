/*
 * Fades this object's Image alpha between 0 and _AlphaMax over one second, using flags that the
 * public calls set and Update acts on. Show writes full alpha at once, while Hide's zero is
 * written on the next Update. A fade-in can chain straight into a fade-out.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIImageAlphaFade : MonoBehaviour {

	private bool _IsFadeIn;
	private bool _IsFadeOut;
	private bool _IsFadeInOut;
	private bool _IsHideMe;

	private Image _Img;
	private float _Timer;

	private Color _Color = new Color(1, 1, 1, 1);
	private float _Alpha = 1;
	public float _AlphaMax = 0.7F;

	void Start ()
	{
		_Img = GetComponent<Image>();
		_Color = _Img.color;
	}

	void Update () {
		// Hide only records the alpha, and it is written here once Start has fetched _Img.
		if (_IsHideMe) {
			ApplyAlpha ();
			_IsHideMe = false;
		}

		if (_IsFadeIn) {
			AlphaFadeIn ();
		}

		if (_IsFadeOut) {
			AlphaFadeOut ();
		}
	}

	void AlphaFadeIn()
	{
		_Timer += Time.deltaTime;
        // _Timer is the Lerp fraction, so a fade lasts one second. Lerp clamps at 1, so _Alpha
        // reaches exactly _AlphaMax and the equality test ends the fade.
        _Alpha = Mathf.Lerp(0, _AlphaMax, _Timer);

        if(_Alpha == _AlphaMax) {
        	_IsFadeIn = false;

        	if(_IsFadeInOut) {
        		StartFadeOut();
        		_IsFadeInOut = false;
        	}
        }
		
		ApplyAlpha ();
	}

	void AlphaFadeOut()
	{
		_Timer += Time.deltaTime;
        _Alpha = Mathf.Lerp(_AlphaMax, 0, _Timer);

        if(_Alpha == 0) {
        	_IsFadeOut = false;
        }
		
		ApplyAlpha ();
	}
		
	void ApplyAlpha ()
	{
		_Color = _Img.color;
		_Color.a = _Alpha;
		_Img.color = _Color;
	}

	public float CurrentAlpha ()
	{
		return _Alpha;
	} 

	public void Hide ()
	{
		_Alpha = 0F;
		_IsHideMe = true;
	}

	public void HideAndFadeIn ()
	{
		Hide ();
		StartFadeIn ();
	}

	public bool IsShowing ()
	{
		if (_Alpha > 0)
			return true;
		else
			return false;
	}

	void ResetTimer()
	{
		_Timer = 0;
	}

	public void Show ()
	{
		// Start may not have run yet, so the image is fetched here as well.
		_Img = GetComponent<Image>();
		_Alpha = _AlphaMax;
		ApplyAlpha ();
	}

	public void ShowAndFadeOut ()
	{
		Show ();
		StartFadeOut ();
	}

	public void ShowFadeInOut ()
	{
		_IsFadeInOut = true;
		HideAndFadeIn ();
	}

	public void StartFadeIn ()
	{
		// A fade-in begins only from fully hidden, and a fade-out only from exactly _AlphaMax, so
		// a fade already partway through cannot be restarted.
		if (_Alpha == 0) {
			_IsFadeIn = true;
			ResetTimer ();
		}
	} 

	public void StartFadeOut ()
	{
		if (_Alpha == _AlphaMax) {
			_IsFadeOut = true;
			ResetTimer ();
		}
	} 
}
