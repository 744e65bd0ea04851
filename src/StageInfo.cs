/*
 * Describes one stage's setup as read from XML, and resolves the player's start position from the
 * level manager's spawn-point arrays. The loader fills the fields and then calls Initialize, which
 * sets PlayerPosition for the ball's OnSetup to read.
 */
using UnityEngine;
using System.Xml.Serialization;

public class StageInfo
{
	public float WindSpeed;
	public float WindDirection;
	public int StartShootAngle;
	public float HordeTimeToReach;
	public DistanceType PlayerStartPositionType;
	/// <summary>
	/// A 1-based index into the chosen position array: 1 selects element 0.
	/// </summary>
	public uint PlayerStartSubPositionType;
	public TargetShapeType TargetType;
	public int BalloonObstaclePositionType;
	public Vector2 TargetPosition;
	public float BalloonHeight;
	public float BalloonMovementSpeed;
	public BalloonAnim.BallonAnimationType BallonAnimation;
	
	public  FKBonusManager.BonusTypes BonusType;
	
	private FKLevelsManager m_pLevelsManager;
		
	public enum DistanceType
	{
		VERY_CLOSE,
		CLOSE,
		MID,
		FAR,
		VERY_FAR
	}
	
	public enum TargetShapeType
	{
		QUART,
		HALF,
		FULL,
		BACKGROUND
	}
	
	public Vector3 PlayerPosition;
	

	
	/// <summary>
	/// Keeps the manager so Initialize can read its spawn arrays later.
	/// </summary>
	public StageInfo( FKLevelsManager pLevelsManager )
	{
		m_pLevelsManager = pLevelsManager;

	}


	public void Initialize()
	{
		Transform[] kpPlayerPositions;
		
		// Picks the spawn array for the distance; the default branch falls back to the close
		// positions.
		switch( PlayerStartPositionType)
		{
			case StageInfo.DistanceType.VERY_CLOSE:
				kpPlayerPositions = m_pLevelsManager.veryClosePositions;
				break;
			case StageInfo.DistanceType.CLOSE:
				kpPlayerPositions = m_pLevelsManager.closePositions;
				break;
			case StageInfo.DistanceType.MID:
				kpPlayerPositions = m_pLevelsManager.midPositions;
				break;
			case StageInfo.DistanceType.FAR:
				kpPlayerPositions = m_pLevelsManager.farPositions;
				break;
			case StageInfo.DistanceType.VERY_FAR:
				kpPlayerPositions = m_pLevelsManager.veryFarPosition;
				break;
			default:
				kpPlayerPositions = m_pLevelsManager.closePositions;
				break;
		}
		
		// Only the spawn point's x and z are kept, and y is set to ground level.
		PlayerPosition = kpPlayerPositions[ PlayerStartSubPositionType - 1 ].position;
		PlayerPosition.y = 0;
		
		
	}
}
