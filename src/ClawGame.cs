/*
 * Fills the claw machine with toys: it joins the available cards with the current card and gives
 * the template toy the first id. It then spawns 19 copies within radius 3, cycling through the
 * ids, and after two seconds turns on the claw's x tracking.
 */
using UnityEngine;

public class ClawGame : MonoBehaviour
{
    [SerializeField] private ClawGameCard Toy;
    private Minigame minig;
    [SerializeField] private PaddleControl clawMech;
    private System.Collections.IEnumerator Start()
    {
        minig = GetComponent<Minigame>();
        var all = new System.Collections.Generic.List<Card>(minig.AvalableCards);
        all.Add(minig.Card);
        Toy.Initialze(all[0].Id);
        for (int i = 1; i < 20; i++)
        {
            var cc = Instantiate(Toy, Random.insideUnitCircle * 3, Quaternion.identity, transform);
            // i % all.Count cycles through the ids; with 3 cards, copies 1 to 19 get indexes 1, 2,
            // 0, 1, and so on.
            cc.Initialze(all[i % all.Count].Id);
        }
        yield return new WaitForSeconds(2f);
        clawMech.TrackX = true;
    }

}
