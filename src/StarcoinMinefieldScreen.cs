/*
 * Runs a 10-by-6 minefield minigame. Starting a game spends 10 coins and builds 60 tile clones.
 * Each tile is linked to up to eight neighbours, 10 mines are placed at random, and every tile
 * then counts the mines around it. Tiles report back through CoinFound and MineFound. Finding
 * every safe tile or pressing collect ends the game with a reward popup, while a mine ends it with
 * a game-over popup. Each ending clears the grid, shows the confirm sprite again and raises
 * MINEFIELD_GAME_END.
 */
using UnityEngine;
using System.Collections.Generic;

public class StarcoinMinefieldScreen : MonoBehaviour
{
	private ShipManager m_shipManager;
	private UIManager m_uiManager;
	private ObjectivesManager m_objectivesManager;
	private UISprite m_confirmSprite;
	private UISprite m_boardSprite;
	private UIButton m_tileButtonBase;
	private List<MinefieldTile> m_tiles;
	private UILabel m_remainingLabel;
	private int m_coinsFound;
	/// <summary>
	/// Coins needed to clear the board are 60 minus this count, so 50 with 10 mines.
	/// </summary>
	private int m_minesPlaced;

	private TweenPosition m_screenTween;
	private TweenPosition m_faderOffsetTween;
	private TweenColor m_faderColourTween;
	private EventDelegate m_exitCB;

	void Awake()
	{
		m_shipManager = Camera.main.GetComponent<ShipManager>();
		m_uiManager = Camera.main.GetComponent<UIManager>();
		m_objectivesManager = Camera.main.GetComponent<ObjectivesManager>();
		m_confirmSprite = transform.Find("ConfirmSprite").GetComponent<UISprite>();
		m_boardSprite = transform.Find("BoardSprite").GetComponent<UISprite>();
		m_tileButtonBase = m_boardSprite.transform.Find("TileButton").GetComponent<UIButton>();
		m_tileButtonBase.gameObject.SetActive(false);
		m_tiles = new List<MinefieldTile>();
		m_remainingLabel = transform.Find("RemainingLabel").GetComponent<UILabel>();

		m_screenTween = GetComponent<TweenPosition>();
		m_exitCB = new EventDelegate(this, "ExitScreen");

		m_faderOffsetTween = transform.Find("Fader").GetComponent<TweenPosition>();
		m_faderColourTween = transform.Find("Fader").GetComponent<TweenColor>();
	}

	void Update()
	{
	}

	/// <summary>
	/// Called on every way out of a game. Neighbour linking indexes m_tiles by position, so each
	/// new game has to start from an empty list.
	/// </summary>
	void ClearGrid()
	{
		foreach (MinefieldTile tile in m_tiles)
		{
			NGUITools.Destroy(tile.gameObject);
		}
		m_tiles.Clear();
		m_coinsFound = 0;
		m_minesPlaced = 0;
	}

	public void OnCollectButton()
	{
		// The count is handed to the popup before ClearGrid resets it to zero.
		m_uiManager.rewardPopup.Show("Starcoins Banked", "You quit the minefield with the coins you found.", m_coinsFound);
		ClearGrid();
		m_confirmSprite.gameObject.SetActive(true);
		m_objectivesManager.ProcessObjectiveEvent(ObjectivesManager.ObjectiveEvent.MINEFIELD_GAME_END);
	}

	public void OnCloseButton()
	{
		m_screenTween.PlayReverse();
		m_faderOffsetTween.PlayReverse();
		m_faderColourTween.PlayReverse();
		m_screenTween.SetOnFinished(m_exitCB);
	}

	void ExitScreen()
	{
		gameObject.SetActive(false);
		ClearGrid();
	}

	public void OnStartGame()
	{
		m_confirmSprite.gameObject.SetActive(false);
		// Each game costs 10 coins, taken when the player confirms; the grid is built only after
		// that.
		CurrencyManager.SpendCoins(10);
		SetupNewGame();
	}

	public void Show()
	{
		gameObject.SetActive(true);
		m_confirmSprite.gameObject.SetActive(true);
		m_remainingLabel.text = string.Empty;
		m_shipManager.ConfirmRoomPosition();

		if (SaveManager.ProfileData.tutorialsSeen[(int)TutorialOverlay.TutorialType.MINEFIELD] == false)
		{
			m_uiManager.tutorialOverlay.Show(TutorialOverlay.TutorialType.MINEFIELD);
		}

		m_screenTween.RemoveOnFinished(m_exitCB);
		m_screenTween.PlayForward();
		m_faderOffsetTween.PlayForward();
		m_faderColourTween.PlayForward();
	}

	public void CoinFound()
	{
		m_coinsFound++;
		// With 10 mines, the third coin shows "3/50 coins found".
		m_remainingLabel.text = m_coinsFound + "/" + (60 - m_minesPlaced) + " coins found";

		if (m_coinsFound >= (60 - m_minesPlaced))
		{
			m_uiManager.rewardPopup.Show("Minefield Cleared", "All coins were found while avoiding the mines.", m_coinsFound);
			ClearGrid();

			m_confirmSprite.gameObject.SetActive(true);
			m_objectivesManager.ProcessObjectiveEvent(ObjectivesManager.ObjectiveEvent.MINEFIELD_GAME_END);
		}
	}

	public void MineFound()
	{
		// The message is built with the coin count before ClearGrid zeroes it.
		m_uiManager.genericPopup.Show("Game Over", "You triggered a mine! Your " + m_coinsFound + " coins were lost. Better luck next time!", "OK", null);
		ClearGrid();
		m_confirmSprite.gameObject.SetActive(true);
		m_objectivesManager.ProcessObjectiveEvent(ObjectivesManager.ObjectiveEvent.MINEFIELD_GAME_END);
	}

	void SetupNewGame()
	{
		for (int row = 0; row < 6; row++)
		{
			for (int col = 0; col < 10; col++)
			{
				var gridTile = NGUITools.AddChild(m_boardSprite.gameObject, m_tileButtonBase.gameObject).GetComponent<MinefieldTile>();
				// Centres the grid with 64-unit cells: x runs from -288 for column 0 to 288 for
				// column 9, and y from -160 to 160.
				gridTile.transform.localPosition = new Vector3((col - 4.5f) * 64, (row - 2.5f) * 64, 0.0f);
				gridTile.gameObject.SetActive(true);
				gridTile.Init(col, row);
				m_tiles.Add(gridTile);
			}
		}

		// set up initial neighbours for every tile now that they all exist
		for (int id = 0; id < 60; ++id)
		{
			// The id matches the order tiles were added, row times 10 plus column, so id 23 is row
			// 2, column 3. The column checks stop links from wrapping across the ends of rows.
			int col = id % 10;
			int row = id / 10;
			if ((col > 0) && m_tiles[id - 1] != null) { m_tiles[id].AddAdjacentNeighbour(m_tiles[id - 1]); }
			if ((col < 9) && m_tiles[id + 1] != null) { m_tiles[id].AddAdjacentNeighbour(m_tiles[id + 1]); }
			if ((row > 0) && m_tiles[id - 10] != null) { m_tiles[id].AddAdjacentNeighbour(m_tiles[id - 10]); }
			if ((row < 5) && m_tiles[id + 10] != null) { m_tiles[id].AddAdjacentNeighbour(m_tiles[id + 10]); }

			// Diagonals need both a column check and a row check, so corner tiles end up with
			// three neighbours and edge tiles with five.
			if (col > 0 && row > 0 && m_tiles[id - 10 - 1]) { m_tiles[id].AddDiagonalNeighbour(m_tiles[id - 10 - 1]); }
			if (col < 9 && row > 0 && m_tiles[id - 10 + 1]) { m_tiles[id].AddDiagonalNeighbour(m_tiles[id - 10 + 1]); }

			if (col > 0 && row < 5 && m_tiles[id + 10 - 1]) { m_tiles[id].AddDiagonalNeighbour(m_tiles[id + 10 - 1]); }
			if (col < 9 && row < 5 && m_tiles[id + 10 + 1]) { m_tiles[id].AddDiagonalNeighbour(m_tiles[id + 10 + 1]); }
		}

		m_minesPlaced = 0;
		// Draws are repeated when they hit a tile that is already a mine, so exactly 10 distinct
		// mines are placed; the integer Random.Range never returns 60.
		while (m_minesPlaced < 10)
		{
			int randID = Random.Range(0, 60);
			var minefieldTile = m_tiles[randID];
			if (minefieldTile.IsMine == false)
			{
				m_tiles[randID].IsMine = true;
				m_minesPlaced++;
			}
		}

		m_coinsFound = 0;
		m_remainingLabel.text = "0/" + (60 - m_minesPlaced) + " coins found";

		// Counting runs only after every mine is placed, so no tile misses a mine placed later.
		foreach (MinefieldTile tile in m_tiles)
		{
			tile.RecalcAdjacentMines();
		}
	}
}
