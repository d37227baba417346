/*
 * Initialises the store and its event handler once, guarded by the static field, then caps the
 * frame rate.
 */
using UnityEngine;
using Soomla;

public class BootInitialisation : MonoBehaviour {
	public static SoomlaEventHandler eventHandler;

	void Start () {
		if(eventHandler == null)
		{
			eventHandler = new SoomlaEventHandler();
			Soomla.StoreController.Initialize( new SoomlaAssets() );
		}

		Application.targetFrameRate = 30;
	}

	void Update()
	{

	}
}
