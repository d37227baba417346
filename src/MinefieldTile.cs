/*
 * One tile of the starcoin minefield. The owning screen calls Init, adds neighbours, and sets
 * IsMine; RecalcAdjacentMines must run only after every tile's mine flag is final, since it reads
 * the neighbours' flags. A click starts the gloss scale tween and reveals the content sprite and
 * number. When the tween finishes, TileRemoved hides the gloss, disables the collider, and reports
 * either a mine or a coin to the minefield screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class MinefieldTile : MonoBehaviour
{
    private UIManager m_uiManager;
    private UISprite m_glossSprite;
    private UISprite m_contentSprite;
    private UILabel m_numberLabel;
    private TweenScale m_scaleTween;
    private EventDelegate m_tileRemovedCB;

    private List<MinefieldTile> m_adjacentNeighbours;
    private List<MinefieldTile> m_diagonalNeighbours;

    private int m_gridCol, m_gridRow;
    private bool m_isMine;
    private int m_numSurroundingMines;

    //-----------
    // Functions
    //-----------

    private void Awake()
    {
        m_uiManager = Camera.main.GetComponent<UIManager>();
        m_glossSprite = transform.Find("GlossSprite").GetComponent<UISprite>();
        m_contentSprite = transform.Find("ContentSprite").GetComponent<UISprite>();
        m_numberLabel = transform.Find("NumberLabel").GetComponent<UILabel>();

        m_scaleTween = m_glossSprite.GetComponent<TweenScale>();
        // Kept off so the removal tween plays only after OnClick enables it.
        m_scaleTween.enabled = false;
        // The finish callback is bound by the method name string, so renaming TileRemoved breaks
        // the link without a compile error.
        m_tileRemovedCB = new EventDelegate(this, "TileRemoved");
        m_scaleTween.SetOnFinished(m_tileRemovedCB);

        m_adjacentNeighbours = new List<MinefieldTile>();
        m_diagonalNeighbours = new List<MinefieldTile>();
    }

    // Update is called once per frame
    private void Update()
    {

    }

    private void OnClick()
    {
        m_scaleTween.enabled = true;
        m_contentSprite.gameObject.SetActive(true);
        // The content's movement and fade are held off while it is revealed. TileRemoved turns
        // them back on for coins only.
        m_contentSprite.GetComponent<TweenPosition>().enabled = false;
        m_contentSprite.GetComponent<TweenAlpha>().enabled = false;
        m_numberLabel.gameObject.SetActive(true);
    }

    private void TileRemoved()
    {
        m_glossSprite.gameObject.SetActive(false);
        // With the collider off, the tile no longer receives clicks.
        collider.enabled = false;

        if (m_isMine)
        {
            m_uiManager.starcoinMinefieldScreen.MineFound();
        }
        else
        {
            // Depth 10 draws the coin above the surrounding widgets while it moves and fades.
            m_contentSprite.GetComponent<UISprite>().depth = 10;
            m_contentSprite.GetComponent<TweenPosition>().enabled = true;
            m_contentSprite.GetComponent<TweenAlpha>().enabled = true;

            m_uiManager.starcoinMinefieldScreen.CoinFound();
        }
    }

    public void Init(int col, int row)
    {
        m_gridCol = col;
        m_gridRow = row;

        // Content and count stay hidden until the tile is clicked.
        m_contentSprite.gameObject.SetActive(false);
        m_numberLabel.gameObject.SetActive(false);

        // Both neighbour lists are cleared, so repeated Init calls don't double-count them in
        // RecalcAdjacentMines.
        m_adjacentNeighbours.Clear();
        m_diagonalNeighbours.Clear();

        m_numSurroundingMines = 0;
    }

    public void AddAdjacentNeighbour(MinefieldTile neighbour)
    {
        m_adjacentNeighbours.Add(neighbour);
    }

    public void AddDiagonalNeighbour(MinefieldTile neighbour)
    {
        m_diagonalNeighbours.Add(neighbour);
    }

    public void RecalcAdjacentMines()
    {
        // Counts mines across both lists, and a neighbour added twice counts twice. A corner tile
        // with two adjacent neighbours and one diagonal neighbour, two of them mines, shows "2" in
        // amber.
        m_numSurroundingMines = 0;

        foreach (MinefieldTile tile in m_adjacentNeighbours)
        {
            if (tile.IsMine)
            {
                m_numSurroundingMines++;
            }
        }

        foreach(MinefieldTile tile in m_diagonalNeighbours)
        {
            if (tile.IsMine)
            {
                m_numSurroundingMines++;
            }
        }

        m_numberLabel.text = m_numSurroundingMines.ToString();

        // Colour bands: 0 is dark grey, 1 is white, 2 to 3 is amber, and 4 or more is orange-red.
        if (m_numSurroundingMines == 0)
        {
            m_numberLabel.color = new Color(0.25f, 0.25f, 0.25f); //0
        }
        else if (m_numSurroundingMines == 1)
        {
            m_numberLabel.color = Color.white; //1
        }
        else if (m_numSurroundingMines < 4)
        {
            m_numberLabel.color = new Color(1, 0.75f, 0); //2 or 3
        }
        else
        {
            m_numberLabel.color = new Color(1, 0.25f, 0); //4 or more
        }
    }

    //-------------------------
    // Getters and Setters
    //-------------------------

    public int GridCol
    {
        get { return m_gridCol; }
        set { m_gridCol = value; }
    }

    public int GridRow
    {
        get { return m_gridRow; }
        set { m_gridRow = value; }
    }

    public bool IsMine
    {
        get{return m_isMine;}
        set 
        { 
            m_isMine = value;
            // For coins the tweens are left as they were, so a tile switched from mine to coin
            // keeps them disabled.
            m_contentSprite.spriteName = m_isMine ? "mine" : "coin";

            if (m_isMine)
            {
                //Mines can't move, coins can
                m_contentSprite.GetComponent<TweenPosition>().enabled = false;
                m_contentSprite.GetComponent<TweenAlpha>().enabled = false;
            }
        }
    }
}
