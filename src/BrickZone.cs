using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles spawning bricks to be destroyed for Brick games
/// </summary>
public class BrickZone : MonoBehaviour
{
    [SerializeField]
    private Brick[] pf_brick;

    private float newLineDelay = 1f;

    List<Brick> bricks;

	IEnumerator Start()
	{
        // One delay is picked for the zone's lifetime, and brick speed is 0.5 / delay, so rows
        // move down one 0.5 spacing per new row; a delay of 2 gives speed 0.25.
        newLineDelay = Random.Range(1f, 5f);

		bricks = new List<Brick>();

		// Eight rows are prefilled, from y = 7 (local y -3.5) up to y = 0.
		for (int i = 7; i >= 0; i--)
		{
			addLine(i , 0.5f / newLineDelay);
		}

		while(true)
		{
			yield return new WaitForSeconds(newLineDelay);
			// New rows always enter at y = 0, the top.
			addLine(0, 0.5f / newLineDelay);
		}
	}

	private void addLine(int y, float speed)
	{
		Brick br = null;

        // keep at most 100 tracked bricks, dropping the oldest
        while (bricks.Count > 100)
        {
            br = bricks[0];
            if(br)
                Destroy(br.gameObject);
            // Entries already destroyed by the ball fail the check above but still free their
            // slot.
            bricks.RemoveAt(0);
        }

		// create the first half of the line
		for (int i = 0; i < 5; i++)
		{
			br = null;
            int r = Random.Range(0, pf_brick.Length);
            // An empty prefab slot leaves a null entry, a gap that the mirror copies.
            if (pf_brick[r])
            {
                br = Instantiate(pf_brick[r], transform);
                br.transform.localPosition = new Vector2(i - 4.5f, (-y) * 0.5f);
                br.speed = speed;
            }
			bricks.Add(br);
		}

		// now mirror the first half
		int mirrorIndex = bricks.Count;
		for (int i = 1; i < 6; i++)
		{
			br = null;
			// Walks back through the left half: right x = 0.5..4.5 copies left x = -0.5..-4.5.
			Brick basic = bricks[mirrorIndex - i];
			if (basic)
			{
				br = Instantiate(basic, transform);
				br.transform.localPosition = new Vector2(i - 0.5f, (- y) * 0.5f);
                br.speed = speed;
            }
			bricks.Add(br);
		}
	}
}
