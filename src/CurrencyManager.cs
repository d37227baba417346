/*
 * Keeps the coin balance in a static field that is loaded from the saved profile on Start. Every
 * nonzero change is written back to the profile and a save is requested.
 */
using UnityEngine;

public class CurrencyManager : MonoBehaviour
{
	static UIManager s_uiManager;
	
	private static int s_coins;

	void Start()
	{
		s_uiManager = GetComponent<UIManager>();

		s_coins = SaveManager.ProfileData.totalCoins;
		// The display is refreshed only here, since AddCoins and SpendCoins do not refresh it.
		s_uiManager.osd.RefreshCoins();
	}
	
	void Update()
	{

	}

	public static void AddCoins( int coinsToAdd )
	{
		if( coinsToAdd != 0 )
		{
			Debug.Log( coinsToAdd + " coins earned" );
			s_coins += coinsToAdd;
			
			SaveManager.ProfileData.totalCoins = s_coins;
			SaveManager.RequestSaveProfile( true );
		}
	}

	public static void SpendCoins( int coinCost )
	{
		if( coinCost != 0 )
		{
			s_coins -= coinCost;

			SaveManager.ProfileData.totalCoins = s_coins;
			SaveManager.RequestSaveProfile( true );
		}
	}
	
	public static int Coins {
		get{ return s_coins; }
	}
}
