/*
 * Holds the bonus anchor position, written by the activated target and read by bonus pickups, and
 * lists the bonus types.
 */
using UnityEngine;
using DALTETEC.Utils;
using DALTETEC.UI;
using DALTETEC.Game;
using DALTETEC.Game.Management;

public class FKBonusManager : MonoBehaviour {
	
	public enum BonusTypes {
		NONE,
		TIME,
		EXTRA_BALL,
		CURRENCY
	}
	
	protected Vector3 bonusAnchorPos;
	
	public Vector3 BonusAnchorPos
	{
	    get { return bonusAnchorPos; }
	    set { bonusAnchorPos = value; }
	}
}
