/*
 * Parses a stage-list XML string into StageInfo lists keyed by game type. LoadStageXML walks each
 * /Stages/GameType element and sends its children to one of four lists according to the id
 * attribute. FillList turns each child element into an initialized StageInfo. All four game types
 * are always present in the result, each empty if the XML had no matching section, and an unknown
 * id is skipped. Repeated sections with the same id add to the same list.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;


public class XMLLoader
{

	public static Dictionary<uint, List<StageInfo>> LoadStageXML(FKLevelsManager pLevelManager, string strXml )
	{
		Dictionary<uint, List<StageInfo>>  resultDictionary = new Dictionary<uint, List<StageInfo>>();
		List<StageInfo> kList = new List<StageInfo>();
		List<StageInfo> kList3 = new List<StageInfo>();
		List<StageInfo> kList2 = new List<StageInfo>();
		List<StageInfo> kList4 = new List<StageInfo>();
		
		
		
		XmlDocument xmlDocument = new XmlDocument();
		// With no resolver, external DTDs and entities are not fetched while loading.
		xmlDocument.XmlResolver = null;
		xmlDocument.LoadXml( strXml );
		// The absolute path matches only GameType elements directly under a root named Stages.
		XmlNodeList kCharactherList = xmlDocument.DocumentElement.SelectNodes("/Stages/GameType");
	
		foreach (XmlNode characterNode in kCharactherList) 
		{
					
			// The id attribute is required; if it is missing, GetNamedItem returns null and
			// reading Value throws.
			string kTypeString =  characterNode.Attributes.GetNamedItem("id").Value;
	
			if ( kTypeString == "EASY")
			{
				FillList( FKGameManager.GameTypes.EASY, ref kList, characterNode.ChildNodes, pLevelManager );
			}
			else if ( kTypeString == "MEDIUM")
			{
				FillList( FKGameManager.GameTypes.MEDIUM, ref kList3, characterNode.ChildNodes, pLevelManager );
			}
			else if ( kTypeString == "TIME ATTACK")
			{
				FillList( FKGameManager.GameTypes.TIME_ATTACK, ref kList2, characterNode.ChildNodes, pLevelManager );
			}
			else if ( kTypeString == "SURVIVAL")
			{
				FillList( FKGameManager.GameTypes.SURVIVAL, ref kList4, characterNode.ChildNodes, pLevelManager );
			}
		
		}
		
		// Keys are the game-type enum values cast to uint, so callers look lists up the same way.
		resultDictionary.Add((uint)FKGameManager.GameTypes.EASY, kList);
		resultDictionary.Add((uint)FKGameManager.GameTypes.MEDIUM, kList3);
		resultDictionary.Add((uint)FKGameManager.GameTypes.TIME_ATTACK, kList2);
		resultDictionary.Add((uint)FKGameManager.GameTypes.SURVIVAL, kList4);
		
		return resultDictionary;
	}
	
	/// <summary>
	/// Every child element becomes one stage, in document order. Each field below is a required
	/// child element: if it is missing, SelectSingleNode returns null and the read throws, which
	/// stops the whole load.
	/// </summary>
	static private void FillList(FKGameManager.GameTypes eType, ref List<StageInfo> kList, XmlNodeList kInnerNodes, FKLevelsManager pLevelManager)
	{
		foreach (XmlNode kCharacterNode in kInnerNodes) 
		{

			StageInfo kStageInfo = new StageInfo(pLevelManager);

			// Decimals are written with a dot, whatever the player's locale.
			kStageInfo.WindSpeed = float.Parse(kCharacterNode.SelectSingleNode("WindSpeed").InnerText, CultureInfo.InvariantCulture);
			// WindDirection and PlayerStartSubPositionType must be whole numbers without a sign,
			// or uint.Parse throws.
			kStageInfo.WindDirection = uint.Parse(kCharacterNode.SelectSingleNode("WindDirection").InnerText);
			kStageInfo.PlayerStartSubPositionType = uint.Parse(kCharacterNode.SelectSingleNode("PlayerStartSubPositionType").InnerText);
			kStageInfo.StartShootAngle = int.Parse(kCharacterNode.SelectSingleNode("StartShootAngle").InnerText);
			kStageInfo.BalloonObstaclePositionType = int.Parse(kCharacterNode.SelectSingleNode("BalloonObstaclePositionType").InnerText);
			kStageInfo.HordeTimeToReach = float.Parse(kCharacterNode.SelectSingleNode("HordeTimeToReach").InnerText, CultureInfo.InvariantCulture);
			
			kStageInfo.BalloonHeight = float.Parse(kCharacterNode.SelectSingleNode("BalloonHeight").InnerText, CultureInfo.InvariantCulture);
			kStageInfo.BalloonMovementSpeed = float.Parse(kCharacterNode.SelectSingleNode("BalloonMovementSpeed").InnerText, CultureInfo.InvariantCulture);
			// The enum names are trimmed and must match exactly in upper case. An unknown name
			// logs an error and leaves the field at its default enum value.
			string kBalloonMovementType_String =  kCharacterNode.SelectSingleNode("BalloonMovementType").InnerText.Trim();
			
			if( kBalloonMovementType_String == "NONE")
			{
				kStageInfo.BallonAnimation = BalloonAnim.BallonAnimationType.NONE;
			}
			else if( kBalloonMovementType_String == "STAY")
			{
				kStageInfo.BallonAnimation = BalloonAnim.BallonAnimationType.STAY;
			}
			else if( kBalloonMovementType_String == "HORIZONTAL")
			{
				kStageInfo.BallonAnimation = BalloonAnim.BallonAnimationType.HORIZONTAL;
			}
			else if( kBalloonMovementType_String == "VERTICAL")
			{
				kStageInfo.BallonAnimation = BalloonAnim.BallonAnimationType.VERTICAL;
			}
			else{
				Debug.LogError("XmlLoader::FillList --- Invalid BalloonMovementType ! ");
			}
			
			
			string kBonusType =  kCharacterNode.SelectSingleNode("BonusType").InnerText.Trim();
			if( kBonusType == "NONE")
			{
				kStageInfo.BonusType = FKBonusManager.BonusTypes.NONE;
			}
			else if( kBonusType == "TIME")
			{
				
				kStageInfo.BonusType = FKBonusManager.BonusTypes.TIME;
			}
			else if( kBonusType == "EXTRA_BALL")
			{
				kStageInfo.BonusType = FKBonusManager.BonusTypes.EXTRA_BALL;
			}
			else if( kBonusType == "CURRENCY")
			{
				kStageInfo.BonusType = FKBonusManager.BonusTypes.CURRENCY;
			}
			else{
				Debug.LogError("XmlLoader::FillList --- Invalid BonusType ! ");
			}
			
			// An unknown name leaves the default value, which is VERY_CLOSE.
			string kPlayerStartPositionType =  kCharacterNode.SelectSingleNode("PlayerStartPositionType").InnerText.Trim();
			
			if( kPlayerStartPositionType == "VERY_CLOSE")
			{
				kStageInfo.PlayerStartPositionType = StageInfo.DistanceType.VERY_CLOSE;
			}
			else if( kPlayerStartPositionType == "CLOSE")
			{
				kStageInfo.PlayerStartPositionType = StageInfo.DistanceType.CLOSE;
			}
			else if( kPlayerStartPositionType == "MID")
			{
				kStageInfo.PlayerStartPositionType = StageInfo.DistanceType.MID;
			}
			else if( kPlayerStartPositionType == "FAR")
			{
				kStageInfo.PlayerStartPositionType = StageInfo.DistanceType.FAR;
			}
			else{
				Debug.LogError("XmlLoader::FillList --- Invalid PlayerStartPositionType ! ");
			}
			
			// Expects "x,y" with dot decimals; for example "3.5,2" gives (3.5, 2). Fewer than two
			// parts makes the index [1] throw.
			string[] kTargetPositionStrings =  kCharacterNode.SelectSingleNode("TargetPosition").InnerText.Split( new char[] {','});
			if( kTargetPositionStrings.Length == 0 )
			{
				Debug.LogError("XmlLoader::FillList --- Invalid TargetPosition ! Assure the separator is a ',' (comma)");
			}
			
			kStageInfo.TargetPosition = new Vector2( float.Parse(kTargetPositionStrings[0], CultureInfo.InvariantCulture), float.Parse(kTargetPositionStrings[1], CultureInfo.InvariantCulture));
			
			
			string kTargetType =  kCharacterNode.SelectSingleNode("TargetType").InnerText.Trim();
			
			if( kTargetType == "QUART")
			{
				kStageInfo.TargetType = StageInfo.TargetShapeType.QUART;
				
				// QUART targets drop the fractional part through the uint casts; for example (3.7,
				// 2.2) becomes (3, 2).
				kStageInfo.TargetPosition = new Vector2( ((uint)(kStageInfo.TargetPosition.x)) | 0, ((uint)(kStageInfo.TargetPosition.y )) | 0);
				
			}
			else if( kTargetType == "HALF")
			{
				kStageInfo.TargetType = StageInfo.TargetShapeType.HALF;
			}
			else if( kTargetType == "FULL")
			{
				kStageInfo.TargetType = StageInfo.TargetShapeType.FULL;
			}
			else{
				Debug.LogError("XmlLoader::FillList --- Invalid TargetType ! ");
			}
			
			// Must run after PlayerStartPositionType and PlayerStartSubPositionType are set,
			// because it uses both to look up PlayerPosition.
			kStageInfo.Initialize();
			
			kList.Add(kStageInfo);
		}
	}
	
}
