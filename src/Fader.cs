/*
 * Fades a full-screen sprite in and out by changing its alpha, using unscaled real time so the
 * fade still runs when game time is slowed or paused. StartFadeOut and StartFadeIn record a start
 * time, a start value and a target value. Update then blends between them each frame and writes
 * the result to the SpriteRenderer's alpha. A fade end time of -1 means no fade is running. Start
 * registers this fader with the game manager and then hides the sprite.
 */
using UnityEngine;

public class Fader : MonoBehaviour
{
		public GameObject fadeGo;
	
        private float  fadeStartValue;
        private float  fadeEndValue;
        private float  fadeValue;
        /// <summary>
        /// A value of -1 marks "no fade running"; Update only animates while this is above zero.
        /// </summary>
        private float  fadeEndTime = -1f;
        private float  fadeStartTime = -1f;
	
	
        public void ResetFade()
        {
                fadeEndTime = -1f;
                fadeStartTime = -1f;
                fadeValue = 0f;
                fadeEndTime = -1f;
			
				fadeGo.SetActive(false);
        }
	
        /// <summary>
        /// Fades toward alpha 1 (opaque). A negative startingValue keeps the current alpha. The
        /// duration is scaled by the distance left to travel: with duration 2 and a start of 0.5,
        /// the fade ends 1 second from now.
        /// </summary>
        public void StartFadeOut(float duration, float startingValue)
        {
			
			if(null == fadeGo) {
				return;
			}
			
			fadeGo.SetActive(true);
			
			if(startingValue >= 0.0f)
			{
				fadeValue = startingValue;
			}
			
			fadeStartTime = Time.realtimeSinceStartup;
			fadeStartValue = fadeValue;
			fadeEndValue = 1f;
			fadeEndTime = fadeStartTime + (duration * (fadeEndValue - fadeStartValue));
        }
	
	    /// <summary>
	    /// Fades toward alpha 0 (transparent), with the duration scaled the same way: with duration
	    /// 2 and a start of 0.75, the fade lasts 1.5 seconds.
	    /// </summary>
	    public void StartFadeIn(float duration, float startingValue)
        {
		
			if(null == fadeGo) {
				return;
			}
			
			fadeGo.SetActive(true);
		
			if(startingValue >= 0.0f)
			{
				fadeValue = startingValue;
			}
			
			fadeStartTime = Time.realtimeSinceStartup;
			fadeStartValue = fadeValue;
			fadeEndValue = 0f;
			fadeEndTime = fadeStartTime + (duration * (fadeStartValue - fadeEndValue));
        }
	

        // Use this for initialization
        void Start ()
        {
			FKGameManager gameMgr = Manager<FKGameManager>.Get();
			gameMgr.fader = this;

			// Scales the sprite to a quarter of the screen's pixel width and height.
			float w = Screen.width / 4f;
			float h = Screen.height / 4f;
			fadeGo.transform.localScale = new Vector3(w,h,1);
			
			ResetFade();
        }
	
        // Update is called once per frame
        void Update ()
        {
			
			if(!fadeGo.activeSelf) {
				return;
			}
			
	        if(fadeEndTime > 0f)
	        {
	                // If the duration is zero, or the fade is already at its target, the end time
	                // equals the start time; the else branch then snaps straight to the target.
	                if(fadeEndTime > fadeStartTime)
	                {
	                        float curTime = Time.realtimeSinceStartup;
	                        // Progress runs from 0 to 1: two seconds into a four-second fade gives
	                        // 0.5, and the value is halfway between start and end.
	                        float fadeRatio = Mathf.Clamp01((curTime - fadeStartTime) / (fadeEndTime - fadeStartTime));
	                        float invFadeRatio = 1.0f - fadeRatio;
	                        fadeValue = fadeStartValue * invFadeRatio + fadeEndValue * fadeRatio;
	                        if(curTime > fadeEndTime)
	                        {
	                                fadeValue = fadeEndValue;
	                                fadeEndTime = -1f;
	                                		
	                                // The sprite is only deactivated after a timed fade that ends
	                                // fully transparent.
	                                if(fadeValue <= 0.0f)
	                                {
	                                        fadeGo.SetActive(false);
	                                }
	                        }
	                }
	                else
	                {
	                        fadeValue = fadeEndValue;
	                        fadeEndTime = -1f;
	                }
	                fadeGo.GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,fadeValue);
	        }
        }
}
