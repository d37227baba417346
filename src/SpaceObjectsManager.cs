/*
 * Simulates the ship's travel across the galaxy, the nearby space objects it can probe and the
 * probes it has sent out, keeping all three in the save profile. Awake loads position, bearing,
 * objects and probes from SaveManager.ProfileData and joins each probe to its target. Start sets
 * speed from the best engineer's rank and advances ship and probes across the time since the last
 * save. Each Update moves the ship, stamps position and time into the profile, tops up nearby
 * objects to three or drops distant ones, clears flagged objects, and hands at most one finished
 * probe per frame to ShipManager for research. Static lookups turn a ResearchObject into display
 * text and sprite names.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

public class SpaceObjectsManager : MonoBehaviour
{
	private UIManager m_uiManager;
	private ShipManager m_shipManager;
	private ObjectivesManager m_objectivesManager;

	private Vector2 m_shipGalaxyPosition;
	/// <summary>
	/// Bearing is in radians, read with sin for x and cos for y, so 0 heads along +y and π/2 along
	/// +x.
	/// </summary>
	private float m_shipBearing;
	private List<SpaceObject> m_knownObjects;
	private List<ProbeObject> m_deployedProbes;
	
	/// <summary>
	/// Start scales this by the engineer factor to give m_netSpeed.
	/// </summary>
	public float baseShipSpeed;
	private float m_netSpeed;
	/// <summary>
	/// Velocity is derived from bearing and m_netSpeed, and only Start and TurnShip recompute it.
	/// </summary>
	private Vector2 m_shipVelocity;

	private bool m_firstProbeDeployed;

	/// <summary>
	/// There are three groups of five (asteroid, wreck, life), and the category lookup maps each
	/// group to one phrase.
	/// </summary>
	public enum ResearchObject
	{
		INVALID_OBJECT = -1,

		ASTEROID_WATER = 0,
		ASTEROID_IRON,
		ASTEROID_COBALT,
		ASTEROID_PLATINUM,
		ASTEROID_GOLD,

		WRECK_PROBE,
		WRECK_SHUTTLE,
		WRECK_FIGHTER,
		WRECK_GSHULL,
		WRECK_ALIEN,

		LIFE_FOSSIL,
		LIFE_BACTERIA,
		LIFE_PLANT,
		LIFE_INSECT,
		LIFE_BEAST,

		NUM_RESEARCH_OBJECTS,
	}

	void Awake ()
	{
		// references
		m_uiManager = GetComponent<UIManager>();
		m_shipManager = GetComponent<ShipManager>();
		m_objectivesManager = GetComponent<ObjectivesManager>();
		
		// load the ship state from the save profile
		m_shipGalaxyPosition = SaveManager.ProfileData.shipPosition;
		m_shipBearing = SaveManager.ProfileData.shipBearing;
		m_knownObjects = SaveManager.ProfileData.spaceObjects;
		m_deployedProbes = SaveManager.ProfileData.probeObjects;

		// each loaded probe holds its own copy of its target: join it to the known object it stands for
		foreach ( ProbeObject probe in m_deployedProbes )
		{
			foreach ( SpaceObject obj in m_knownObjects )
			{
				// The match uses Unity's Vector2 ==, which allows tiny float differences. If
				// several objects match, the last one wins; a probe with no match keeps its own
				// copy.
				if ( obj.galaxyPosition == probe.targetObject.galaxyPosition )
				{
					probe.targetObject = obj;
				}
			}
		}

		m_firstProbeDeployed = SaveManager.ProfileData.firstProbeDeployed;
	}

	void Start ()
	{
		// update objective if probe already deployed
		if ( m_deployedProbes.Count > 0 )
		{
			m_objectivesManager.ProcessObjectiveEvent( ObjectivesManager.ObjectiveEvent.PROBE_IS_DEPLOYED );
		}

		// calculate the ship movement speed
		int bestEngineerLevel = 0;
		// Only characters whose current job is engineer count, by their engineer rank; with no
		// engineer the level stays 0.
		foreach ( CharacterData charData in SaveManager.CharactersData.characterList )
		{
			if ( charData.job == PersonBehaviour.CrewJob.ENGINEER )
			{
				int rank = charData.jobRank[(int)PersonBehaviour.CrewJob.ENGINEER];
				if ( rank > bestEngineerLevel )
				{
					bestEngineerLevel = rank;
				}
			}
		}
		
		// The factor is 0.5 plus 0.25 per rank: rank 0 gives half of baseShipSpeed and rank 2
		// gives the full value.
		m_netSpeed = ( bestEngineerLevel * 0.25f + 0.5f ) * baseShipSpeed;
		// The catch-up below applies this speed, from the current crew, to the whole gap since the
		// last save.
		m_shipVelocity = new Vector2( Mathf.Sin(m_shipBearing), Mathf.Cos(m_shipBearing) ) * m_netSpeed;

		// advance the ship position by the time since the last save
		m_shipGalaxyPosition += m_shipVelocity * (float)(TimeManager.GetCurrentTimeWithOffset().Subtract(SaveManager.ProfileData.positionalDataLastSavedTime ).TotalSeconds);
		
		// advance the probes by the time since the last save
		TimeSpan timeSinceLastPos = TimeManager.GetCurrentTimeWithOffset().Subtract( SaveManager.ProfileData.positionalDataLastSavedTime );
		Debug.Log ("resume probe movements after pause of " + timeSinceLastPos.TotalMinutes + " minutes (Start)");
		// Probes advance after the ship, so they see its caught-up position, and they cover the
		// offline gap in one step.
		foreach ( ProbeObject probe in m_deployedProbes )
		{
			probe.Update( m_shipGalaxyPosition, (float)timeSinceLastPos.TotalSeconds );
		}
	}

	void Update ()
	{
		// update ship position
		m_shipGalaxyPosition += m_shipVelocity * Time.deltaTime;

		// save ship position information
		if ( SaveManager.ProfileData != null )
		{
			// Position and timestamp are written every frame, so the catch-up in Start measures
			// from the last frame that ran.
			SaveManager.ProfileData.shipPosition = m_shipGalaxyPosition;
			SaveManager.ProfileData.positionalDataLastSavedTime = TimeManager.GetCurrentTimeWithOffset();

			// At most one object spawns per frame until three are known; distant objects are
			// dropped only when three or more exist.
			if ( m_knownObjects.Count < 3 )
			{
				Vector2 spawnPos;
				float spawnDistance;
				
				// This is rejection sampling from a 50 by 50 square around the ship. Distances
				// over 25 occur only toward its corners, and the loop retries until a point lands
				// in the ring.
				do
				{
					// create a random position 20 to 30 units from the ship (beyond 30 it would be dropped below)
					spawnPos = new Vector2(	UnityEngine.Random.Range( m_shipGalaxyPosition.x - 25.0f, m_shipGalaxyPosition.x + 25.0f ),
											UnityEngine.Random.Range( m_shipGalaxyPosition.y - 25.0f, m_shipGalaxyPosition.y + 25.0f ) );
					spawnDistance = Vector2.Distance( spawnPos, m_shipGalaxyPosition );
				}
				while ( spawnDistance < 20.0f || spawnDistance > 30.0f );

				m_knownObjects.Add( new SpaceObject(spawnPos.x, spawnPos.y) );
				// The profile's list is set to the known list before the save request, so the new
				// object is included.
				SaveManager.ProfileData.spaceObjects = m_knownObjects;

				SaveManager.RequestSaveProfile();
			}
			else
			{
				foreach ( SpaceObject obj in m_knownObjects )
				{
					// This removes the first object further than 30 units away, one per frame. The
					// break leaves the loop at once, because changing a List while foreach still
					// walks it makes the next step throw.
					if ( Vector2.Distance( obj.galaxyPosition, m_shipGalaxyPosition ) > 30.0f )
					{
						m_knownObjects.Remove( obj );
						break;
					}
				}
			}
		}

		// remove any objects scheduled for removal
		SpaceObject foundObj = null;
		
		// Objects flagged by a returning probe are removed here, one per frame and outside the
		// loop for the same List reason; this runs even without a profile.
		foreach ( SpaceObject spaceObj in m_knownObjects )
		{
			if ( spaceObj.removeObject == true )
			{
				foundObj = spaceObj;
				break;
			}
		}
		
		if ( foundObj != null )
		{
			m_knownObjects.Remove( foundObj );
		}

		// update the probes
		ProbeObject foundProbe = null;
		
		// Every probe updates each frame, but only the first finished one is taken; any others
		// wait for later frames.
		foreach ( ProbeObject probe in m_deployedProbes )
		{
			probe.Update( m_shipGalaxyPosition, Time.deltaTime );

			if ( foundProbe == null && probe.removeProbe == true )
			{
				foundProbe = probe;
			}
		}
		
		// remove probe and process the item
		if ( foundProbe != null )
		{
			// A true result opens the specimen popup; false shows the reward popup with 50 as its
			// third argument.
			bool result = m_shipManager.StartNewResearch( foundProbe.researchObject );

			if ( result == true )
			{
				string message = "Our probe has retrieved "
									+ GetCategoryNameFromResearchObject( foundProbe.researchObject )
									+ ". Our researchers will investigate it immediately.";

				m_uiManager.genericPopup.Show( "New Research Specimen Found", message, "OK", null );
			}
			else
			{
				m_uiManager.rewardPopup.Show( "Probe Returned", "A small quantity of valuable material was recovered from the object. We require an available Laboratory to conduct further research.", 50 );
			}

			Debug.Log( "remove probe id " + foundProbe.id );
			if ( foundProbe.targetObject != null )
			{
				// The target is only flagged here, and the sweep above removes it on the next
				// frame.
				foundProbe.targetObject.removeObject = true;
			}
			
			m_deployedProbes.Remove( foundProbe );
			SaveManager.ProfileData.probeObjects.Remove( foundProbe );

			SaveManager.RequestSaveProfile();
		}
	}

	public void TurnShip( float angleDelta )
	{
		// Given x = sin and y = cos, subtracting the delta turns the ship anticlockwise for
		// positive values. The new bearing is stored in the profile and velocity is rebuilt at the
		// current speed.
		m_shipBearing -= angleDelta;
		SaveManager.ProfileData.shipBearing = m_shipBearing;

		m_shipVelocity = new Vector2( Mathf.Sin(m_shipBearing), Mathf.Cos(m_shipBearing) ) * m_netSpeed;
	}

	public ProbeObject GetProbeByID( int id )
	{
		// This is a linear search through DeployedProbes that returns the first probe with that
		// id, or null if none matches.
		foreach ( ProbeObject probe in DeployedProbes )
		{
			if ( probe.id == id )
			{
				return probe;
			}
		}

		return null;
	}

	public static string GetCategoryNameFromResearchObject( ResearchObject researchObj )
	{
		// INVALID_OBJECT and any value outside the three groups fall to the default.
		switch ( researchObj )
		{
		case ResearchObject.ASTEROID_WATER:
		case ResearchObject.ASTEROID_IRON:
		case ResearchObject.ASTEROID_COBALT:
		case ResearchObject.ASTEROID_PLATINUM:
		case ResearchObject.ASTEROID_GOLD:
			return "an asteroid fragment";
			
		case ResearchObject.WRECK_PROBE:
		case ResearchObject.WRECK_SHUTTLE:
		case ResearchObject.WRECK_FIGHTER:
		case ResearchObject.WRECK_GSHULL:
		case ResearchObject.WRECK_ALIEN:
			return "a piece of ship wreckage";
			
		case ResearchObject.LIFE_FOSSIL:
		case ResearchObject.LIFE_BACTERIA:
		case ResearchObject.LIFE_PLANT:
		case ResearchObject.LIFE_INSECT:
		case ResearchObject.LIFE_BEAST:
			return "an organic sample";
			
		default:
			return "a mysterious object";
		}
	}

	/// <summary>
	/// Any value outside the fifteen listed, including INVALID_OBJECT, returns the default text.
	/// </summary>
	public static string GetItemNameFromResearchObject( ResearchObject researchObj )
	{
		switch ( researchObj )
		{
		case ResearchObject.ASTEROID_WATER:		return "Water";
		case ResearchObject.ASTEROID_IRON:		return "Iron";
		case ResearchObject.ASTEROID_COBALT:	return "Cobalt";
		case ResearchObject.ASTEROID_PLATINUM:	return "Platinum";
		case ResearchObject.ASTEROID_GOLD:		return "Gold";

		case ResearchObject.WRECK_PROBE:		return "A Probe";
		case ResearchObject.WRECK_SHUTTLE:		return "A Shuttle";
		case ResearchObject.WRECK_FIGHTER:		return "A Fighter";
		case ResearchObject.WRECK_GSHULL:		return "A Ship Fragment";
		case ResearchObject.WRECK_ALIEN:		return "An Alien Ship";

		case ResearchObject.LIFE_FOSSIL:		return "A Fossil";
		case ResearchObject.LIFE_BACTERIA:		return "Bacteria";
		case ResearchObject.LIFE_PLANT:			return "A Plant Specimen";
		case ResearchObject.LIFE_INSECT:		return "An Insect Specimen";
		case ResearchObject.LIFE_BEAST:			return "An Animal Specimen";
		
		default:								return "a mysterious object";
		}
	}

	public static string GetSpriteNameForResearchObject( ResearchObject researchObj )
	{
		// Sprite names join the group prefix and the item, so ASTEROID_IRON gives asteroidIron.
		switch ( researchObj )
		{
		case ResearchObject.ASTEROID_WATER:		return "asteroidWater";
		case ResearchObject.ASTEROID_IRON:		return "asteroidIron";
		case ResearchObject.ASTEROID_COBALT:	return "asteroidCobalt";
		case ResearchObject.ASTEROID_PLATINUM:	return "asteroidPlatinum";
		case ResearchObject.ASTEROID_GOLD:		return "asteroidGold";

		case ResearchObject.WRECK_PROBE:		return "wreckProbe";
		case ResearchObject.WRECK_SHUTTLE:		return "wreckShuttle";
		case ResearchObject.WRECK_FIGHTER:		return "wreckFighter";
		case ResearchObject.WRECK_GSHULL:		return "wreckGSHull";
		case ResearchObject.WRECK_ALIEN:		return "wreckAlien";

		case ResearchObject.LIFE_FOSSIL:		return "lifeFossil";
		case ResearchObject.LIFE_BACTERIA:		return "lifeBacteria";
		case ResearchObject.LIFE_PLANT:			return "lifePlant";
		case ResearchObject.LIFE_INSECT:		return "lifeInsect";
		case ResearchObject.LIFE_BEAST:			return "lifeBeast";
		
		default:								return "a mysterious object";
		}
	}

	public Vector2 ShipGalaxyPosition
	{
		get{ return m_shipGalaxyPosition; }
	}
	
	public float ShipBearing
	{
		get{ return m_shipBearing; }
	}

	/// <summary>
	/// This returns the live list, so changes a caller makes affect this manager directly.
	/// </summary>
	public List<SpaceObject> KnownObjects
	{
		get{ return m_knownObjects; }
	}
	
	public List<ProbeObject> DeployedProbes
	{
		get{ return m_deployedProbes; }
	}
	
	/// <summary>
	/// The setter only changes the field and does not write the value back to the profile.
	/// </summary>
	public bool FirstProbeDeployed
	{
		get{ return m_firstProbeDeployed; }
		set{ m_firstProbeDeployed = value; }
	}
}
