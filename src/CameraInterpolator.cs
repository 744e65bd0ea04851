/*
 * Keeps the camera's height within 0.5 to 100 every frame. Once started, it blends from a given
 * start pose into the pose the transform holds when LateUpdate runs. A negative lerpTime means
 * idle; StartInterpolation arms it, and ResetRace, OnReset or reaching 1 disarm it.
 */
using UnityEngine;

public class CameraInterpolator : MonoBehaviour {

    private Vector3 startPosition;
    private Quaternion startRotation;
    private float interpSpeed;

    private float lerpTime = -1.0f;

    public void StartInterpolation(Vector3 _startPosition, Quaternion _startRotation, float _interpSpeed)
    {
        startPosition = _startPosition;
        startRotation = _startRotation;

        lerpTime = 0.0f;

        interpSpeed = _interpSpeed;
    }
	
	void ResetRace()
	{
		lerpTime = -1.0f;
	}

	// Rewrite Of callback ResetRace
	void OnReset()
	{
		lerpTime = -1.0f;
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{
        // Clamp the y coordinate
        Vector3 clampedPos = new Vector3(
                                    gameObject.transform.position.x,
                                    Mathf.Clamp(gameObject.transform.position.y, 0.5f, 100.0f),
                                    gameObject.transform.position.z);
        // The clamp runs even while no blend is active.
        gameObject.transform.position = clampedPos;

		if(lerpTime < 0.0f)
		    return;

        float dt =  TimeManager.Instance.MasterSource.DeltaTime;

        // Example: with interpSpeed 2 and dt 0.1, lerpTime grows by 0.2 per frame and the blend
        // finishes after 5 frames.
        lerpTime += dt * interpSpeed;
        lerpTime = Mathf.Clamp(lerpTime, 0.0f, 1.0f);
        
		// At lerpTime 0 the stored start pose is used; at 1 the current pose is kept unchanged.
		transform.rotation = Quaternion.Lerp(startRotation, transform.rotation, lerpTime);
        transform.position = Vector3.Lerp(startPosition, transform.position, lerpTime);

        if(lerpTime >= 1.0f)
        {
            lerpTime = -1.0f;
        }
	}
}
