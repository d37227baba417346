using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Plain data record for one crew member; GenerateNew fills every field for a fresh character,
/// otherwise the fields are set by whatever loads it.
/// </summary>
public class CharacterData {
	public enum Aptitude {
		INTELLIGENCE,
		UNDERSTANDING,
		CREATIVITY,
		PATIENCE,
		ENERGY,
		NUM_APTITUDES
	};

	public int id;
	public string forename;
	public string surname;
	public DateTime birthDate;
	public bool isMale;
	public Color hairColour;
	public int hairStyle;
	public float skinLightness;
	public PersonBehaviour.CrewJob job; //currently we just support one job at a time
	public float[] jobExperience;
	public int[] jobRank;
	public bool wasOnDate; //whether or not this character has been on a date before
	public PersonBehaviour.Relationship relationship;
	public int partnerID;
	public DateTime relationshipStageStartedTime;
	public int agePregnancyLastChecked;
	public int ageAttributesLastUpdated;
	public float sexuality;
	public float mood;
	public DateTime lastWokeTime;
	public TileData favouredSleepTile;
	public TileData lastTile;
	public bool atStasis;
	public int[] aptitudes;

	public CharacterData() {}

	public static int NUM_UNISEX_HAIRSTYLES = 1;
	public static int NUM_MALE_HAIRSTYLES = 2;
	public static int NUM_FEMALE_HAIRSTYLES = 2;

	//Randomise a new character (we've got nothing to load)
	public void GenerateNew(List<string> maleForenames, List<string> femaleForenames, List<string> surnames, bool asChild=false) {
		// Range with int arguments excludes the upper bound, so this is a 50/50 split.
		isMale = (UnityEngine.Random.Range(0, 2) == 0);
		// Seven outcomes: 6 gives the opposite preference, 5 gives a random value and 0-4 give the
		// default, so 5 in 7 get the default.
		int orientation = UnityEngine.Random.Range(0, 7);
		if (isMale) {
			int forenameIndex = UnityEngine.Random.Range(0, maleForenames.Count);
			forename = maleForenames[forenameIndex];
			if (orientation == 6) {
				sexuality = 1.0f;
			} else if (orientation == 5) {
				sexuality = UnityEngine.Random.Range(0.0f, 1.0f);
			} else {
				sexuality = 0.0f;
			}
		} else {
			int forenameIndex = UnityEngine.Random.Range(0, femaleForenames.Count);
			forename = femaleForenames[forenameIndex];
			if (orientation == 6) {
				sexuality = 0.0f;
			} else if (orientation == 5) {
				sexuality = UnityEngine.Random.Range(0.0f, 1.0f);
			} else {
				sexuality = 1.0f;
			}
		}

		int surnameIndex = UnityEngine.Random.Range(0, surnames.Count);
		surname = surnames[surnameIndex];

		if (asChild) {
			// A child starts 8 hours old, which the age calculations treat as the game's time
			// scale for years.
			birthDate = TimeManager.GetCurrentTimeWithOffset().Subtract(new TimeSpan(8, 0, 0));
		} else {
			// Int Range excludes the max, so 36 to 40 hours back.
			birthDate = TimeManager.GetCurrentTimeWithOffset().Subtract(new TimeSpan(UnityEngine.Random.Range(36, 41), 0, 0)); //36-40 years old
		}

		hairColour = new Color(UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f));
		int numStyles = isMale ? (NUM_UNISEX_HAIRSTYLES + NUM_MALE_HAIRSTYLES) : (NUM_UNISEX_HAIRSTYLES + NUM_FEMALE_HAIRSTYLES);
		// Men draw 0..3 (bald plus unisex and male styles); women draw 1..3 because style 0 is
		// never given to women.
		hairStyle = isMale ? UnityEngine.Random.Range(0, numStyles+1) : //0 is always valid for men
			UnityEngine.Random.Range(1, numStyles + 1);			   //1 is first valid for women
		skinLightness = UnityEngine.Random.Range(0.5f, 1.0f);
		job = PersonBehaviour.CrewJob.UNEMPLOYED;
		jobExperience = new float[(int)PersonBehaviour.CrewJob.NUM_JOBS];
		jobRank = new int[(int)PersonBehaviour.CrewJob.NUM_JOBS];
		wasOnDate = false;
		partnerID = -1;
		relationship = PersonBehaviour.Relationship.SINGLE;
		relationshipStageStartedTime = TimeManager.GetCurrentTimeWithOffset();
		agePregnancyLastChecked = 0;
		// A child counts its aging on from its current age; an adult is aged from 16 below.
		ageAttributesLastUpdated = (int)TimeManager.GetGameFractionalYearsSinceTimestamp(birthDate);
		lastWokeTime = TimeManager.GetCurrentTimeWithOffset();
		atStasis = false;

		aptitudes = new int[(int)Aptitude.NUM_APTITUDES];
		//start with low patience and high energy
		//minimums
		aptitudes[(int)Aptitude.PATIENCE] = UnityEngine.Random.Range(0, 5);; //0-4
		aptitudes[(int)Aptitude.ENERGY] = UnityEngine.Random.Range(16, 21); //16-20
						
		if (!asChild) {
			//randomly distribute remaining aptitude points
			int pointsToSpend = 12;
			for (int i=0; i<pointsToSpend; i++) {
				int attrib = UnityEngine.Random.Range(0, 3); //one of first 3 aptitudes
				aptitudes[attrib] += UnityEngine.Random.Range(1, 5);
				aptitudes[attrib] = Mathf.Min(aptitudes[attrib], 20); //maximum permissible
			}

			//calculate how many years considered as aged
			int yearsPast16 = (int)TimeManager.GetGameFractionalYearsSinceTimestamp(birthDate) - 16;
			// The points above stand for the years to 16, so aging counts on from 16 to the full age.
			ageAttributesLastUpdated = 16;
			AgeAttributes(yearsPast16);
		}
	}

	/// <summary>
	/// Applies one random step per game year, then advances ageAttributesLastUpdated by yearsOlder;
	/// zero or negative input changes no aptitude and subtracts from the counter.
	/// </summary>
	public void AgeAttributes(int yearsOlder) {
		//intelligence/understanding/creativity can increase with age
		for (int y=0; y<yearsOlder; y++) {
			// Ages 1-4 change nothing, ages 5-16 add points to one of the first three aptitudes,
			// and later ages only nudge patience and energy.
			if ((ageAttributesLastUpdated+y+1) <= 4) {
				//no aptitude change until 4 years old
				continue;
			}
			if ((ageAttributesLastUpdated+y+1) <= 16) {
				int attrib = UnityEngine.Random.Range(0, 3); //one of first 3 aptitudes
				aptitudes[attrib] += UnityEngine.Random.Range(1, 5);
				aptitudes[attrib] = Mathf.Min(aptitudes[attrib], 20); //maximum permissible
			} else {
				//can improve patience through life experience (possible to be born with 0 patience, but prefer to gain it)
				if (aptitudes[(int)Aptitude.PATIENCE] < 20 && UnityEngine.Random.Range(0, 5)==0) {
					aptitudes[(int)Aptitude.PATIENCE]++;
				}
				//but energy decreases over time (all body systems wear out eventually)
				if (aptitudes[(int)Aptitude.ENERGY] > 0 && UnityEngine.Random.Range(0, 5)==0) {
					aptitudes[(int)Aptitude.ENERGY]--;
				}
			}
			//remain the same for other types
		}

		ageAttributesLastUpdated += yearsOlder;
	}

	public string GetMoodDescriptor() {
		//mood goes from 50 (normal) to 100 (happy) to 200 (very happy) to 300+ (euphoric)
		string result="Normal";

		// Any mood below 100 stays "Normal".
		if (mood >= 100.0f && mood < 200.0f) {
			result = ("Happy");
		} else if (mood >= 200.0f && mood < 300.0f) {
			result = ("Very happy");
		} else if (mood >= 300.0f) {
			result = ("Euphoric");
		}

		return result;
	}

	/// <summary>
	/// Wraps past the last style: men go back to 0, women to 1, so women never reach style 0.
	/// </summary>
	public int GetNextHairStyleFromIndex(int currentStyle) {
		int nextStyle = currentStyle + 1;

		if (isMale) {
			if (nextStyle > NUM_UNISEX_HAIRSTYLES + NUM_MALE_HAIRSTYLES) {
				nextStyle = 0;
			}
		} else {
			if (nextStyle > NUM_UNISEX_HAIRSTYLES + NUM_FEMALE_HAIRSTYLES) {
				nextStyle = 1;
			}
		}

		return nextStyle;
	}

	/// <summary>
	/// Mirror of GetNextHairStyleFromIndex; below the first valid style it wraps to the highest
	/// index for that sex.
	/// </summary>
	public int GetPrevHairStyleFromIndex(int currentStyle) {
		int prevStyle = currentStyle - 1;

		if (isMale) {
			if (prevStyle < 0) {
				prevStyle = NUM_UNISEX_HAIRSTYLES + NUM_MALE_HAIRSTYLES;
			}
		} else {
			if (prevStyle < 1) {
				prevStyle = NUM_UNISEX_HAIRSTYLES + NUM_FEMALE_HAIRSTYLES;
			}
		}

		return prevStyle;
	}

	public bool GetIsHairUnisex() {
		// Style 0 is excluded explicitly; styles 1..NUM_UNISEX_HAIRSTYLES are shared by both
		// sexes.
		return (hairStyle != 0 && hairStyle <= NUM_UNISEX_HAIRSTYLES);
	}

	/// <summary>
	/// The indices must match the hairstyle constants: 0 bald, 1 unisex, 2-3 sex-specific; anything
	/// else gives "?".
	/// </summary>
	public static string GetHairStyleName(int style, bool isMale) {
		string result = "?";

		if (isMale) {
			switch (style) {
				case 0: result = "Bald"; break;
				case 1: result = "Mid-Length"; break;
				case 2: result = "Short"; break;
				case 3: result = "Spikes"; break;
				default: result = "?"; break;
			}
		} else {
			switch (style) {
				case 0: result = "Bald"; break;
				case 1: result = "Mid-Length"; break;
				case 2: result = "Long"; break;
				case 3: result = "Bob"; break;
				default: result = "?"; break;
			}
		}

		return result;
	}
}
