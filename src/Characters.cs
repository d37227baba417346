/*
 * AnimData steps through a frame list, either wrapping or holding on the last frame. Characters
 * loads name lists from XML in Initialise, which must run before SpawnStartingPeople passes those
 * lists to CharacterData.GenerateNew. The roster is keyed by integer id, and adding a character
 * gives it the lowest free id.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;

public class AnimData
{
	public string name;
	private int[] m_frames;
	private int m_frameIndex;
	public float frameTime;
	public bool isLooping;

	public AnimData( string nameID, int[] frameList, float frameSecs )
	{
		name = nameID;
		m_frames = frameList;
		frameTime = frameSecs;
		isLooping = false;

		ResetFrameIndex();
	}

	public int ResetFrameIndex()
	{
		m_frameIndex = 0;
		// Returns the first frame, and throws if the frame list is empty.
		return m_frames[ m_frameIndex ];
	}

	public int GetNextFrame()
	{
		m_frameIndex++;

		if( m_frameIndex >= m_frames.Length )
		{
			if( isLooping )
			{
				m_frameIndex = 0;
			}
			else
			{
				// A non-looping animation holds its last frame: with 3 frames, index 2 steps to 3
				// and drops back to 2.
				m_frameIndex--;
			}
		}

		return m_frames[ m_frameIndex ];
	}

	public bool GetIsAtLastFrame()
	{
		return (m_frameIndex == m_frames.Length-1);
	}
}

public class Characters
{
	public List<CharacterData> characterList;
	private List<string> m_maleForenames;
	private List<string> m_femaleForenames;
	private List<string> m_surnames;

	public DateTime lastSavedTime;

	public Characters()
	{

	}

	public void Initialise( TextAsset charactersXmlData )
	{
		XmlDocument doc = new XmlDocument();
		// Without a resolver, external DTDs and entities are not fetched during parsing.
		doc.XmlResolver = null;
		doc.LoadXml(charactersXmlData.text);
		XmlNodeList outerList = doc.GetElementsByTagName("Characters");
		// Only the first Characters element is read, and its children are the name groups.
		XmlNodeList charsList = outerList[0].ChildNodes;

		m_maleForenames = new List<string>();
		m_femaleForenames = new List<string>();
		m_surnames = new List<string>();

		foreach(XmlNode curLevel in charsList)
		{
			if( curLevel.Name == "MaleNames" )
			{
				XmlNodeList namesList = curLevel.ChildNodes;
				foreach( XmlNode node in namesList )
				{
					if( node.Name == "Forename" )
					{
						m_maleForenames.Add( node.InnerText );
					}
				}
			}

			if( curLevel.Name == "FemaleNames" )
			{
				XmlNodeList namesList = curLevel.ChildNodes;
				foreach( XmlNode node in namesList )
				{
					if( node.Name == "Forename" )
					{
						m_femaleForenames.Add( node.InnerText );
					}
				}
			}

			if( curLevel.Name == "Surnames" )
			{
				XmlNodeList namesList = curLevel.ChildNodes;
				foreach( XmlNode node in namesList )
				{
					if( node.Name == "Surname" )
					{
						m_surnames.Add( node.InnerText );
					}
				}
			}
		}
	}

	public void SpawnStartingPeople()
	{
		characterList = new List<CharacterData>();

		// The starting roster is three characters with ids 0, 1 and 2.
		for( int i=0; i<3; i++ )
		{
			CharacterData newChar = new CharacterData();
			newChar.GenerateNew( m_maleForenames, m_femaleForenames, m_surnames, false );
			newChar.id = i;

			characterList.Add( newChar );
		}
	}

	public void Reset()
	{
		// characterList is created in SpawnStartingPeople, so that must run before Reset.
		characterList.Clear();
	}

	public CharacterData GetCharacterByID( int id )
	{
		foreach( CharacterData data in characterList )
		{
			if( data.id == id )
			{
				return data;
			}
		}
		return null;
	}

	public void AddNewCharacterToList( CharacterData newChar )
	{
		int newCharID = 0;
		// Picks the lowest id from 0 to 999 not yet in use: with ids 0, 1 and 3 present, it picks
		// 2.
		for( int j=0; j<1000; j++ )
		{
			if( GetCharacterByID( j ) == null )
			{
				newCharID = j;
				break;
			}
		}

		newChar.id = newCharID;
		characterList.Add( newChar );
	}

	public void RemoveCharacterFromList( CharacterData oldChar )
	{
		characterList.Remove( oldChar );
	}

	public void RemoveCharacterFromList( int ID )
	{
		CharacterData charToRemove = null;
		foreach( CharacterData data in characterList )
		{
			if( data.id == ID )
			{
				charToRemove = data;
				// Only the first character with a matching id is removed.
				break;
			}
		}

		if( charToRemove != null )
		{
			RemoveCharacterFromList( charToRemove );
		}
	}

	public void SetExistingCharacterData( CharacterData newData )
	{
		for( int i=0; i<characterList.Count; i++ )
		{
			CharacterData charData = characterList[i];
			if( charData.id == newData.id )
			{
				// The entry is replaced in place, keeping its list position, and an id not found
				// changes nothing.
				characterList[i] = newData;
				break;
			}
		}
	}
	
	public List<string> MaleForenames()
	{
		// Returns the stored list itself, so a caller's edits change it here too.
		return m_maleForenames;
	}
	
	public List<string> FemaleForenames()
	{
		return m_femaleForenames;
	}
	
	public List<string> Surnames()
	{
		return m_surnames;
	}
}
