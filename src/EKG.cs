/*
 * Slides this object in a straight line from _MarkerStart to _MarkerEnd, one sweep per second,
 * then jumps back and repeats. GameManager controls it through MoveStart, MovePause and MoveStop,
 * and Update advances it every frame.
 */
using UnityEngine;

public class EKG : MonoBehaviour
{
	public Transform _MarkerStart;
    public Transform _MarkerEnd;
    public float _Speed = 10.0F;
 
    private float _TimeStart;
    private float _TimeDiff;
    private float _JourneyLength;

    public bool _IsMoving;
    public bool _IsPaused;
 
    void Start()
    {
        _TimeStart = Time.time;
        _JourneyLength = Vector3.Distance(_MarkerStart.position, _MarkerEnd.position);
    }
  
    void Update()
    {
    	MoveMe ();
    }

    public void MovePause ()
    {
    	_IsPaused = true;
    }

    public void MoveStart ()
    {
    	_IsPaused = false;
    	_IsMoving = true;
    }

    public void MoveStop ()
    {
    	_IsMoving = false;
    }

    void MoveMe ()
    {
    	if (_IsPaused) {
    	}
    	else {
		    // Once stopped, the sweep keeps running until _TimeDiff wraps to 0, so the line comes
		    // to rest at the start marker and not partway along.
		    if (!_IsMoving && _TimeDiff == 0) {
		    	return;
		    }

		    _TimeDiff += Time.deltaTime;

		    // The Lerp fraction is elapsed seconds, so a sweep always takes one second whatever
		    // the distance; e.g. 0.98 plus a 0.03 frame resets to 0.
		    if (_TimeDiff >= 1.0f)
		    {
		    	_TimeDiff = 0;
		    }

		    float fractionOfJourney = _TimeDiff;

    		transform.position = Vector3.Lerp(_MarkerStart.position, _MarkerEnd.position, fractionOfJourney);
    	}
    }

    void MoveMeVariable ()
    {
    	// Here the fraction is distance over length instead, e.g. speed 10, length 5, after 0.3 s
    	// gives 0.6.
    	float distCovered = (Time.time - _TimeStart) * _Speed;

	    float fractionOfJourney = distCovered / _JourneyLength;

	    if (fractionOfJourney >= 1.0f)
        {
	    	fractionOfJourney = 0.0f;
	    	_TimeStart = Time.time;
        }

   		transform.position = Vector3.Lerp(_MarkerStart.position, _MarkerEnd.position, fractionOfJourney);
    }
}
