/*
 * Runs the flappy minigame. It parks the minigame card on the flapper, waits for the first Fire1
 * press, then spawns copies of a hidden obstacle template at a quickening pace. On
 * Flapper.OnCollide it swaps in the next card on a pass and ends the game one second after a
 * crash.
 */
using System.Collections;
using UnityEngine;

public class FlappyGame : MonoBehaviour
{
    /// <summary>
    /// Read by every obstacle as its leftward speed. It starts at 1 and grows by 0.1 per spawn.
    /// </summary>
    public static float Speed;

    [SerializeField]
    private Transform flapper;
    private Minigame mini;

    void Awake()
    {
        mini = GetComponent<Minigame>();
    }

    private void OnEnable()
    {
        Flapper.OnCollide += Flapper_OnCollide;
    }

    private void OnDisable()
    {
        Flapper.OnCollide -= Flapper_OnCollide;
    }

    private void Flapper_OnCollide(bool pass)
    {
        if(pass)
        {
            mini.CardSwapNext();
        }
        else
        {
            StartCoroutine(GameOver());
        }
    }

    IEnumerator GameOver()
    {
        yield return new WaitForSeconds(1f);
        mini.EndGame();
    }

    IEnumerator Start()
    {
        FlappyObstacle template = GetComponentInChildren<FlappyObstacle>();
        template.gameObject.SetActive(false);
        mini.Card.transform.parent = flapper;
        mini.Card.transform.localPosition = Vector3.zero;
        mini.Card.transform.localScale = Vector3.one;
        while (!Input.GetButtonDown("Fire1"))
        {
            yield return null;
        }
        float spread = 1;
        Speed = 1;
        while (true)
        {
            FlappyObstacle obs = Instantiate(template, transform);
            obs.transform.Translate(Vector2.up * Random.Range(-2*spread, 2*spread));
            obs.gameObject.SetActive(true);
            // The vertical offset range widens by 0.25 per spawn, from ±2 up to ±6 units, once
            // spread reaches its cap of 3.
            if (spread<3)
            {
                spread += 0.25f;
            }
            Speed += 0.1f;
            // The first gap is 5/1.1 ≈ 4.55 s and the gap after the tenth spawn is 5/2 = 2.5 s.
            yield return new WaitForSeconds(5/Speed);
        }
    }

}
