/*
 * Runs a snake-style minigame. Update turns arrow keys or a single-finger swipe into nextMotion,
 * and the Step coroutine moves the head one stepDistance every stepTime, adding segments early on
 * and sometimes placing food. Growth works through OnSpawn, which arms WormPart instances to clone
 * themselves behind on their next move. Eating food swaps the minigame card to the food's value,
 * and any other collision stops the worm and ends the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Worm : MonoBehaviour
{
    [SerializeField] private float stepDistance;
    [SerializeField] private int width;
    [SerializeField] private int height;
    [SerializeField] private float stepTime;
    [SerializeField] private WormPart head;
    [SerializeField] private WormFood food;
    private Vector3 motion;
    private Vector3 nextMotion;
    private int spawnStep;
    /// <summary>
    /// Segment count, which also sets the early growth rhythm in Step.
    /// </summary>
    private int length = 1;
    private List<WormFood> foods;
    private Minigame minigame;
    [SerializeField] private Transform cardSpot;
    public delegate void SpawnHandler();
    public static event SpawnHandler OnSpawn;
    public static event SpawnHandler OnFoodSpawn;
    private void Awake()
    {
        minigame = GetComponent<Minigame>();
    }
    private void Start()
    {
        foods = new List<WormFood>();
        food.gameObject.SetActive(false);
        minigame.Card.transform.parent = cardSpot;
        minigame.Card.transform.localPosition = Vector3.zero;
        StartCoroutine(Step());
        // StartCoroutine runs Step's first pass at once, while nextMotion is still zero, so that
        // pass skips; upward movement starts on the next step.
        nextMotion = Vector3.up;
    }
    private void OnEnable()
    {
        WormPart.OnHit += WormPart_OnHit;
        head.OnEat += Head_OnEat;
    }

    private void OnDisable()
    {
        WormPart.OnHit -= WormPart_OnHit;
        head.OnEat -= Head_OnEat;
    }

    /// <summary>
    /// The minigame card becomes the food's value and is shown flipping, the worm grows, and the
    /// food is dropped from the list and destroyed.
    /// </summary>
    private void Head_OnEat(WormFood wf)
    {
        minigame.CardSwap(wf.Value);
        minigame.Card.Reveal(false);
        minigame.Card.Flip(true);
        Spawn();
        foods.Remove(wf);
        Destroy(wf.gameObject);
    }

    private void WormPart_OnHit()
    {
        // Zeroing motion and stopping coroutines halts Step before the head's die chain runs.
        nextMotion = motion = Vector3.zero;
        head.Die();
        StopAllCoroutines();
        minigame.EndGame();
    }

    private void Update()
    {
        //get controls
        if (Input.GetKeyDown(KeyCode.LeftArrow))
            nextMotion = Vector3.left;
        if (Input.GetKeyDown(KeyCode.RightArrow))
            nextMotion = Vector3.right;
        if (Input.GetKeyDown(KeyCode.UpArrow))
            nextMotion = Vector3.up;
        if (Input.GetKeyDown(KeyCode.DownArrow))
            nextMotion = Vector3.down;

        // The axis with the larger finger movement this frame picks the direction.
        if (Input.touchSupported && Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved)
        {
            var deltaPos = Input.GetTouch(0).deltaPosition;
            if (Mathf.Abs(deltaPos.x) > Mathf.Abs(deltaPos.y))
            {
                if (deltaPos.x < 0)
                    nextMotion = Vector3.left;
                else
                    nextMotion = Vector3.right;
            }
            else
            {
                if (deltaPos.y < 0)
                    nextMotion = Vector3.down;
                else
                    nextMotion = Vector3.up;
            }
        }
    }

    private IEnumerator Step()
    {
        while (true)
        {
            if (nextMotion != Vector3.zero && head != null)
            {
                // A reversal sums to zero and is ignored: moving up (0,1,0) with down (0,-1,0)
                // queued keeps going up. At the start motion is zero, so any direction is
                // accepted.
                if (motion + nextMotion != Vector3.zero)
                    motion = nextMotion;
                head.SetPosition(head.transform.localPosition + motion * stepDistance, getRotation(motion));
                // Without eating, length 1 spawns at step 0, then 2%2, 3%3 and 4%4 give spawns at
                // steps 2, 3 and 4, stopping at length 5.
                if (spawnStep % length == 0 && length < 5)
                    Spawn();
                // Each step has a 10% chance to try to add food.
                if (UnityEngine.Random.value < .1f)
                {
                    AddFood();
                }
                spawnStep++;
            }
            yield return new WaitForSeconds(stepTime);
        }
    }

    /// <summary>
    /// Up maps to no rotation, left to 90°, down to 180° and right to 270° around z.
    /// </summary>
    private Quaternion getRotation(Vector3 motion)
    {
        if (motion == Vector3.left)
            return Quaternion.Euler(0, 0, 90);
        if (motion == Vector3.right)
            return Quaternion.Euler(0, 0, 270);
        if (motion == Vector3.down)
            return Quaternion.Euler(0, 0, 180);

        return Quaternion.identity;
    }

    private void Spawn()
    {
        if (OnSpawn != null)
            OnSpawn();
        length++;

    }

    private void AddFood()
    {
        // At most three foods are on the field at once.
        if (foods.Count < 3)
        {
            WormFood fc = Instantiate(food, food.transform.parent);
            fc.Value = minigame.AvalableCards[UnityEngine.Random.Range(0, minigame.AvalableCards.Count)].Id;
            // The integer Range excludes its upper bound, so width 5 gives cells -4 to 4, scaled
            // by stepDistance.
            var pos = new Vector2(UnityEngine.Random.Range(1 - width, width) * stepDistance, UnityEngine.Random.Range(1 - height, height) * stepDistance);
            fc.transform.localPosition = pos;
            fc.gameObject.SetActive(true);
            if (OnFoodSpawn != null)
                OnFoodSpawn();
            foods.Add(fc);
        }
    }
}
