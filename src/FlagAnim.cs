/*
 * Sets a flag's facing and its flapping clip and speed from the wind data OnSetup receives.
 */
using UnityEngine;

public class FlagAnim : MonoBehaviour 
{
	protected Animation flagAnim;
	
	private void FreezeAll()
	{
		flagAnim.Play("flag_mid");
		flagAnim["flag_mid"].speed = 0.4f;
	}

	/// <summary>
	/// WindDirection above 3 sets a quaternion whose only nonzero part is y, a half turn about the
	/// vertical axis; otherwise the flag keeps identity.
	/// </summary>
	void OnSetup(StageInfo kStageInfo)
	{
		bool windTowards = true;
		if (kStageInfo.WindDirection <= 3.0f)
			windTowards = false;

		if (windTowards)
		{
			transform.rotation = new Quaternion(0.0f, 180.0f, 0.0f, 0.0f);
		}
		else
		{
			transform.rotation = Quaternion.identity;
		}

		float windspeed = kStageInfo.WindSpeed;
		float slowSpeed = 4.0f;
		float fastSpeed = 8.0f;
		
		// Wind speed up to 4 plays the slow clip, up to 8 the mid clip, above that the fast one.
		// Example: speed 6 plays mid at 1.4 plus up to 0.15 random.
		if(windspeed <= slowSpeed)
		{
			flagAnim.Play("flag_slow");
			flagAnim["flag_slow"].speed = 0.9f + windspeed*0.5f;
		}
		else if(kStageInfo.WindSpeed <= fastSpeed)
		{
			flagAnim.Play("flag_mid");
			flagAnim["flag_mid"].speed = 0.4f + (windspeed - slowSpeed)*0.5f + Random.Range(0.0f,0.15f);
		}
		else
		{
			flagAnim.Play("flag_fast");
			flagAnim["flag_fast"].speed = 0.4f + (windspeed - fastSpeed)*0.5f + Random.Range(0.0f,0.15f);
		}
	}
	
	// Use this for initialization
	void Awake () 
	{
		flagAnim = transform.GetComponent<Animation>();
		flagAnim["flag_fast"].speed = 1.0f;
		flagAnim["flag_mid"].speed = 1.0f;
		flagAnim["flag_slow"].speed = 1.0f;
		
	}
}
