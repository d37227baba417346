using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One condition of an objective; which of the generic fields it reads depends on criterionType.
/// </summary>
public class ObjectiveCriterion {
	//NOTE: if you change this enum you need to change the writing and reading of it in SaveManager as well! (It's saved as ints)
	public enum CriterionType {
		/// <summary>
		/// Explicit -1 keeps the following values numbered from 0, which is the form SaveManager
		/// stores as ints.
		/// </summary>
		INVALID = -1,	//first enum so it's default

		CONNECT_2ROOMS,	//activation/completion params: room to link to random other; done when you place a door between them
		HAVE_WORKERS,	//activation/completion params: number of workers; done when you have that many non-player workers
		HAVE_ROOMS,		//activation/completion params: list of rooms; done when you have all of those rooms
		SHIP_RANK,		//activation/completion params: number, done when ship has reached that rank
		HAVE_RELATIONSHIPS,	//activation/completion params: relationship type, done when you have a relationship of that type
		COMPLETED_OBJECTIVE,//activation/completion params: objective ID, done when the matching objective has been completed
		PROBES_ABROAD,	//activation/completion params: int (NOT a probe ID, just total number), done when you have that many Probe objects in the list
		PROBE_EVER_DEPLOYED, //activation/completion params: none, done when player has ever had probe deployed (goes off until you have previously deployed one)
		BABY_OR_CHILD_PRESENT,	//activation/completion params: none, done when one of crew is a baby or child -- NOTE: counted when unemployed regardless of whether player has jobs!!
		UNEMPLOYMENT,			/*activation params: none
								 * completion params: number of days
								 * done when all crew (should only be >1 at mo so shouldn't really matter) have gone at least X days without a job*/
		HAVE_STUDENTS,			//activation/completion params: number (not crew IDs)-- done when have at least X crew that have ever done training

		ARRANGE_DATE,			/*activation/completion params: 
								   activation[0]: crew ID, completion: 0=normal ideal setup, 1=2 rooms order match,
								   2=complex setup; 3=refused
								   DON'T SET [1]!*/

		ARRANGE_PRIVATE,		//activation/completion params: like ARRANGE_DATE but 0=aftermath
		ACCESS_NAVIGATION,		//activation/completion params: none (completion unused, but must be non-empty due to way completion param count is calculated)
		FINISH_MINEFIELD_GAME,	//activation/completion params: none (no countdown condition so completion must be empty to avoid array index error in SaveManager-- but unused)

		/// <summary>
		/// Count sentinel; new types must go above it.
		/// </summary>
		NUM_CRITERION_TYPES //enum count
	};

	//name
	public CriterionType criterionType;
	
	//data
	//generic params
	public List<ShopManager.ShopID> shopIDVars;
	public PersonBehaviour.CrewJob jobVar;
	public int numVal;
	public PersonBehaviour.Relationship relationshipVar;

	public bool completed;

	public ObjectiveCriterion() {
		criterionType = CriterionType.INVALID;
	}
}
