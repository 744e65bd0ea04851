/*
 * Spawns short-lived floating feedback objects, such as shot ratings, small pop-ups and text, in
 * front of the UI camera. Awake caches the UI layer and the camera's height; AddFloatingObject
 * needs both, so Awake must run first. Each call picks a prefab and height by type, puts the
 * instance on the UI layer and schedules it to be destroyed. The static shot colours are exposed
 * for other code; they are not used here.
 */
using UnityEngine;

public class FloatingObjectsManager : Manager<FloatingObjectsManager> 
{
	public enum FloatingObjectType{GOOD_SHOT, GREAT_SHOT, PERFECT_SHOT, TEXT, SMALL};
	
	public static Color GoodShotColor		    = new Color(1f,1f,1f);
	public static Color PerfectShotColor		= new Color(0.75f,0.2f,0.19f);
	public static Color GreatShotColor		    = new Color(0.05f,0.32f,0.48f);	
	
	public static Color GoodShotColorStroke			= new Color(0.41f,0.41f,0.41f);
	public static Color PerfectShotColorStroke		= new Color(0.46f,0.15f,0.02f);
	public static Color GreatShotColorStroke		= new Color(0.19f,0.21f,0.32f);	

	public GameObject FlyerPrefabBig;
	public GameObject FlyerPrefabSmall;
	public GameObject FlyerPrefabText;	
			
	private static int UI_LAYER;
	private static float CAMERA_Y;
	/// <summary>
	/// These heights are offsets added to the camera's Y position.
	/// </summary>
	private static float TEXT_POSITION_Y = 0.1f; 
	private static float SMALL_POSITION_Y = 3f; 
	private static float BIG_POSITION_Y = 3.6f; 	
	private static float OBJECT_POSITION_Z = 4f; 
	
	private void Awake()
	{
		UI_LAYER = LayerMask.NameToLayer("UI");
		// Requires an object named "UICameraUnity" in the scene.
		CAMERA_Y = GameObject.Find("UICameraUnity").transform.position.y;
	}
	
	public GameObject AddFloatingObject(FloatingObjectType eType)
	{
		GameObject oFlyer = null;
		
		float lifeTime = 1.5f;
		// Good, great and perfect shots share the same prefab and position. With a camera height
		// of 10, they appear at Y 13.6 and Z 4.
		if(eType == FloatingObjectType.GOOD_SHOT) {
			oFlyer = Instantiate(FlyerPrefabBig,new Vector3(0,CAMERA_Y+BIG_POSITION_Y,OBJECT_POSITION_Z), Quaternion.identity) as GameObject;
		}
		else if(eType == FloatingObjectType.GREAT_SHOT) {
			oFlyer = Instantiate(FlyerPrefabBig,new Vector3(0,CAMERA_Y+BIG_POSITION_Y,OBJECT_POSITION_Z), Quaternion.identity) as GameObject;
		}
		else if(eType == FloatingObjectType.PERFECT_SHOT) {
			oFlyer = Instantiate(FlyerPrefabBig,new Vector3(0,CAMERA_Y+BIG_POSITION_Y,OBJECT_POSITION_Z), Quaternion.identity) as GameObject;
		}
		else if(eType == FloatingObjectType.SMALL) {
			oFlyer = Instantiate(FlyerPrefabSmall,new Vector3(0,CAMERA_Y+SMALL_POSITION_Y,OBJECT_POSITION_Z), Quaternion.identity) as GameObject;
		}
		else if(eType == FloatingObjectType.TEXT) {
			// Text stays for 3 seconds and starts 5 units to the left; every other type lasts 1.5
			// seconds.
			lifeTime = 3f;
			oFlyer = Instantiate(FlyerPrefabText,new Vector3(-5,CAMERA_Y+TEXT_POSITION_Y,OBJECT_POSITION_Z), Quaternion.identity) as GameObject;
		}
		
		oFlyer.layer = UI_LAYER;
		// Unity destroys the object after lifeTime seconds, so the caller does not need to remove
		// it.
		Destroy(oFlyer,lifeTime);
		
		return oFlyer;
	}
}
