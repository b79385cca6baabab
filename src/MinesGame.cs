/*
 * Plays a minesweeper minigame on a Width by Height grid of MineTile objects with ten mines. Start
 * parks the current minigame card at cardSpot and spawns the tiles in random order while the mouse
 * is locked. Mines are placed on the first left click, never on the clicked tile. A left click on
 * a covered tile first marks it, a second left click opens it, and a right click toggles the mark.
 * A left click on an opened number clears its neighbours once enough of them are marked. Opening
 * safe tiles swaps the minigame card forward, and opening a mine or covering every tile ends the
 * game through Lose.
 */
using System;
using UnityEngine;

public class MinesGame : MonoBehaviour

{
    [SerializeField] TwoButtonMouse mouse;
    Minigame minigame;

    /// <summary>
    /// Indexed as [column, row]. A Score of 10 means a mine; lower values count the mines among the
    /// neighbours.
    /// </summary>
    MineTile[,] tiles;


    [SerializeField] MineTile pf_Tile;
    [SerializeField] Transform cardSpot;
    [SerializeField] int Width;
    [SerializeField] int Height;

    /// <summary>
    /// Stays false until the first left click places the mines, so later clicks skip placement.
    /// </summary>
    bool bombsHidden = false;

    public static event ArenaEffects.ExplosionRequestHandler OnBlowUp;

    void Awake()
    {
        minigame = GetComponent<Minigame>();
        // Clones copy this inactive state, which lets Start reveal the tiles one at a time.
        pf_Tile.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        mouse.OnLeftClick += Mouse_OnFlip;
        mouse.OnRightClick += Mouse_OnRightClick;
    }

    /// <summary>
    /// Finds the clicked object by scanning every tile. Only covered tiles toggle their mark.
    /// </summary>
    private void Mouse_OnRightClick(GameObject go)
    {
        for (int i = 0; i < tiles.GetLength(0); i++)
        {
            for (int j = 0; j < tiles.GetLength(1); j++)
            {
                if (tiles[i, j].gameObject == go && !tiles[i, j].Revealed)
                {
                    tiles[i, j].Mark();
                }
            }
        }
    }

    private void OnDisable()
    {
        mouse.OnLeftClick -= Mouse_OnFlip;
        mouse.OnRightClick -= Mouse_OnRightClick;
    }

    private void Mouse_OnFlip(GameObject go)
    {
        for (int i = 0; i < tiles.GetLength(0); i++)
        {
            for (int j = 0; j < tiles.GetLength(1); j++)
            {
                if (tiles[i, j].gameObject == go)
                {
                    // Runs on every click but places mines only the first time, so the first
                    // clicked tile is never a mine.
                    HideBombs(new Vector2Int(i,j));
                    // On an opened number, collects the covered neighbours and counts how many of
                    // them are marked.
                    if (tiles[i,j].Revealed)
                    {
                        System.Collections.Generic.List<MineTile> hidden = new System.Collections.Generic.List<MineTile>();
                        SafeGetTile(ref hidden, i - 1, j);
                        SafeGetTile(ref hidden, i, j - 1);
                        SafeGetTile(ref hidden, i, j + 1);
                        SafeGetTile(ref hidden, i + 1, j);
                        SafeGetTile(ref hidden, i - 1, j - 1);
                        SafeGetTile(ref hidden, i + 1, j - 1);
                        SafeGetTile(ref hidden, i - 1, j + 1);
                        SafeGetTile(ref hidden, i + 1, j + 1);

                        int mines = 0;
                        for (int t = 0; t < hidden.Count; t++)
                        {
                            if (hidden[t].Marked)
                                mines++;
                        }
                        // Clears the neighbours when the marked count equals the number and at
                        // least one covered neighbour is unmarked. For example, a 2 with three
                        // covered neighbours, two of them marked, opens the third. If a safe tile
                        // was marked instead of a mine, the real mine stays unmarked, and Clear
                        // opens it and loses.
                        if (mines == tiles[i, j].Score && hidden.Count > mines)
                        {
                            Clear(i - 1, j, true);
                            Clear(i, j - 1, true);
                            Clear(i, j + 1, true);
                            Clear(i + 1, j, true);
                            Clear(i - 1, j - 1, true);
                            Clear(i + 1, j - 1, true);
                            Clear(i - 1, j + 1, true);
                            Clear(i + 1, j + 1, true);
                            // lost may have just been set by a Clear above. In that case the card
                            // swap and win check are skipped.
                            if (!lost)
                            {
                                minigame.CardSwapNext();
                                checkWin(false);
                            }
                        }
                    }
                    else if (!tiles[i,j].Marked)
                    {
                        // The first left click on a covered tile only marks it. checkWin(true)
                        // swaps the card itself if this mark completes the board.
                        tiles[i, j].Mark();
                        checkWin(true);
                    }
                    else if (tiles[i, j].Score == 10)
                    {
                        // A marked tile that holds a mine explodes on the second click.
                        lost = true;
                        if (OnBlowUp != null) OnBlowUp(tiles[i, j].transform.position);
                        StartCoroutine(Lose());
                    }
                    else
                    {
                        // A marked safe tile is opened, along with any empty region around it.
                        // Reveal also clears its mark.
                        Clear(i, j, false);
                        minigame.CardSwapNext();
                        checkWin(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A win needs every tile to be opened or marked. The win path also goes through Lose, which
    /// shows the mines and then ends the game.
    /// </summary>
    void checkWin(bool swap)
    {
        bool win = true;

        for (int i = 0; i < tiles.GetLength(0); i++)
        {
            for (int j = 0; j < tiles.GetLength(1); j++)
            {
                win = win && (tiles[i, j].Revealed || tiles[i,j].Marked);
            }
        }

        if (win)
        {
            if (swap) minigame.CardSwapNext();
            StartCoroutine(Lose());
        }
    }

    /// <summary>
    /// Set when a mine is opened. It keeps the chording path from swapping cards after a loss.
    /// </summary>
    bool lost = false;

    System.Collections.IEnumerator Lose()
    {
        // Locks input first, so no clicks land during the two-second reveal.
        mouse.Locked = true;

        yield return null;
        // Shows only the mines; Reveal keeps a mine active because its score is above 0, and every
        // other tile is hidden.
        for (int i = 0; i < tiles.GetLength(0); i++)
        {
            for (int j = 0; j < tiles.GetLength(1); j++)
            {
                if (tiles[i,j].Score == 10)
                {
                    tiles[i, j].Reveal();
                }
                else tiles[i, j].gameObject.SetActive(false);
            }
        }
        yield return new WaitForSeconds(2);
        minigame.EndGame();
    }

    /// <summary>
    /// Adds the tile at (x, y) only if it is on the grid and still covered. Coordinates off the
    /// grid are ignored.
    /// </summary>
    void SafeGetTile(ref System.Collections.Generic.List<MineTile> t, int x, int y)
    {
        if (x >= 0 && x < tiles.GetLength(0)
            && y >= 0 && y < tiles.GetLength(1)
            && !tiles[x,y].Revealed)
        {
            t.Add(tiles[x, y]);
        }
    }

    /// <summary>
    /// Opens tile (x, y) if it is on the grid and covered. A zero tile floods out to all eight
    /// neighbours, and the Revealed check stops revisits, so the recursion ends. A number tile
    /// simply opens.
    /// </summary>
    void Clear(int x, int y, bool unlessMarked = false)
    {
        if (x >= 0 && x < tiles.GetLength(0)
            && y >= 0 && y < tiles.GetLength(1)
            && !tiles[x, y].Revealed)
        {
            if (!unlessMarked || !tiles[x,y].Marked)
            { 
                if (tiles[x, y].Score == 0)
                {
                    tiles[x, y].Reveal();
                    Clear(x - 1, y, false);
                    Clear(x, y - 1, false);
                    Clear(x, y + 1, false);
                    Clear(x + 1, y, false);
                    Clear(x - 1, y - 1, false);
                    Clear(x + 1, y - 1, false);
                    Clear(x - 1, y + 1, false);
                    Clear(x + 1, y + 1, false);
                }
                else if (tiles[x, y].Score < 10)
                {
                    tiles[x, y].Reveal();
                }
                else if (unlessMarked && tiles[x,y].Score == 10)
                {
                    // Only the chording path reaches a mine here, because the recursive calls pass
                    // false and the direct call from Mouse_OnFlip is made only on a tile already
                    // known not to be a mine.
                    lost = true;
                    if (OnBlowUp != null) OnBlowUp(tiles[x, y].transform.position);
                    StartCoroutine(Lose());
                }
            }
        }
    }

    // Use this for initialization
    System.Collections.IEnumerator Start()
    {
        // Input stays locked until every tile has appeared.
        mouse.Locked = true;
        yield return null;

        // Moves the minigame card onto cardSpot with a zero local position.
        minigame.Card.transform.parent = cardSpot;
        minigame.Card.transform.localPosition = Vector3.zero;

        yield return null;
        System.Collections.Generic.List<GameObject> tileObjs = new System.Collections.Generic.List<GameObject>();
        tiles = new MineTile[Width, Height];
        for (int i = 0; i < tiles.GetLength(0); i++)
        {
            for (int j = 0; j < tiles.GetLength(1); j++)
            {
                tiles[i, j] = Instantiate(pf_Tile, new Vector3(i * 1.6f - 5.6f, j * 1.6f - 6.5f, 0), Quaternion.identity, transform);
                // Inserting each object at a random index builds a random order for the appearance
                // loop below. The tiles themselves stay on their grid positions, 1.6 units apart.
                tileObjs.Insert(UnityEngine.Random.Range(0, tileObjs.Count),tiles[i,j].gameObject);
            }
        }
        for (int i = 0; i < tileObjs.Count; i++)
        {
            tileObjs[i].SetActive(true);
            yield return new WaitForSeconds(0.01f);
        }
        mouse.Locked = false;
    }

    #region BombCalculation

    /* On the first click we generate the bomb positions and numbers,
     * keeping the clicked tile free of bombs.
     * */

    void HideBombs(Vector2Int exclude)
    {
        /*Here we hide the bombs in the grid*/
        if (!bombsHidden)
        { 
            int bombs = 0;
            // Draws random cells until ten distinct cells, none of them the excluded one, hold
            // mines. The grid needs at least 11 cells for this loop to end.
            while (bombs < 10)
            {
                int x = UnityEngine.Random.Range(0, tiles.GetLength(0));
                int y = UnityEngine.Random.Range(0, tiles.GetLength(1));
                if (x != exclude.x || y != exclude.y)
                {
                    // A cell that already holds a mine is drawn again rather than counted twice.
                    if (tiles[x, y].Score < 10)
                    {
                        tiles[x, y].Score = 10;
                        bombs++;
                    }
                }
            }

            for (int i = 0; i < tiles.GetLength(0); i++)
            {
                for (int j = 0; j < tiles.GetLength(1); j++)
                {
                    // Numbers are computed only after all ten mines are placed, because each
                    // number depends on its neighbours.
                    if (tiles[i,j].Score < 10)
                    {
                        tiles[i, j].Score = GetTileScore(i, j);
                        if (tiles[i, j].Score > 0)
                        {
                            tiles[i, j].Text = tiles[i, j].Score.ToString();
                        }
                        else
                        {
                            tiles[i, j].Text = string.Empty;
                        }
                    }
                    else
                    {
                        tiles[i, j].Text = "*";
                    }
                }
            }
            bombsHidden = true;
        }
    }

    /// <summary>
    /// Counts mines among the eight neighbours. MineAt treats off-grid cells as empty, so a corner
    /// tile checks only three real cells.
    /// </summary>
    int GetTileScore(int x, int y)
    {
        int score = 0;
        if (MineAt(x-1,y-1)) score++;
        if (MineAt(x-1, y)) score++;
        if (MineAt(x-1, y+1)) score++;
        if (MineAt(x, y-1)) score++;
        if (MineAt(x, y+1)) score++;
        if (MineAt(x+1, y-1)) score++;
        if (MineAt(x+1, y)) score++;
        if (MineAt(x+1, y+1)) score++;

        return score;
    }
    /*Returns whether a bomb lies on the given tile*/

    bool MineAt(int x, int y)
    {
        if (x < 0 || x >= tiles.GetLength(0)
            || y < 0 || y >= tiles.GetLength(1)
            || tiles[x, y].Score < 10)
        {
            return false;
        }
        else return true;
    }
    #endregion
}
