/*
 * Builds a vertical list of game toggle buttons when the panel opens, then flips the panel's
 * visibility.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameListUI : MonoBehaviour
{
    [SerializeField]
    private MiniGames games;
    [SerializeField]
    private GameToggleButton gtb;

    [SerializeField]
    int buttonCount = 1;

    [SerializeField]
    Button.ButtonClickedEvent OnClick;

    public void Toggle()
    {
        if (!gameObject.activeInHierarchy)
        {
            // The template button itself becomes the entry for game 0.
            gtb.SetGameId(games.games[0].gameName, 0);
            // buttonCount persists between opens, so later opens only add buttons for games
            // unlocked since then. Each clone sits 100 units lower per index, so index 2 is 200
            // below the template.
            while (buttonCount < games.GetMaxGamesAvailable())
            {
                GameToggleButton button = Instantiate(gtb, 
                    gtb.transform.position, Quaternion.identity, gtb.transform.parent);
                button.SetGameId(games.games[buttonCount].gameName, buttonCount);
                button.transform.localPosition = new Vector3(
                    button.transform.localPosition.x,
                    button.transform.localPosition.y - buttonCount*100,
                    button.transform.localPosition.z);
                buttonCount++;
            }
        }
        gameObject.SetActive(!gameObject.activeInHierarchy);
    }
}
