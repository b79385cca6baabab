/*
 * Slides this object sideways toward the ball that matters most in a pong game. New balls arrive
 * through the static PongBall.OnBallAdded event, and each ball's own OnBallLoss event removes it.
 * The list is sorted with this class as the comparer whenever a ball is added or hits a paddle,
 * and Update eases the local x toward the first ball's world x. Between those events the order is
 * not refreshed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BallTracker : MonoBehaviour, IComparer<PongBall>
{
    // Made here, not in Start, because a ball can be added before Start runs.
    private List<PongBall> trackedBalls = new List<PongBall>();
    private Vector3 position;
    [SerializeField] private float Speed;

    private void OnEnable()
    {
        PongBall.OnBallAdded += PongBall_OnBallAdded;
        PongBall.OnPaddle += PongBall_OnPaddle;
    }

    private void PongBall_OnPaddle()
    {
        trackedBalls.Sort(this);
    }

    private void OnDisable()
    {
        PongBall.OnPaddle -= PongBall_OnPaddle;
        PongBall.OnBallAdded -= PongBall_OnBallAdded;
        for (int i = 0; i < trackedBalls.Count; i++)
        {
            // Unhooks each ball before the list is cleared, so no ball keeps a handler on a
            // disabled tracker.
            trackedBalls[i].OnBallLoss -= Pb_OnBallLoss;
        }

        trackedBalls.Clear();
    }

    private void PongBall_OnBallAdded(PongBall pb)
    {
        trackedBalls.Add(pb);
        pb.OnBallLoss += Pb_OnBallLoss;
        trackedBalls.Sort(this);
    }

    private void Pb_OnBallLoss(PongBall pb)
    {
        pb.OnBallLoss -= Pb_OnBallLoss;
        trackedBalls.Remove(pb);
    }

    private void Start()
    {
        // Only x is changed later; y and z keep their starting values.
        position = transform.localPosition;
    }

    private void Update()
    {
        if (trackedBalls.Count > 0)
        {
            // MoveTowards caps the step at Speed × deltaTime; for example, Speed 5 at 60 fps moves
            // at most about 0.083 per frame.
            position.x = Mathf.MoveTowards(position.x, trackedBalls[0].transform.position.x, Time.deltaTime * Speed);
        }
        transform.localPosition = position;
    }

    int IComparer<PongBall>.Compare(PongBall pb1, PongBall pb2)
    {
        // A ball counts only while it is below the tracker and moving upward; any other ball gets
        // distance 100 and sorts after nearer approaching balls. For example, d1 = 2.345 and d2 =
        // 100 give round((−97.655) × 100) = −9766, so pb1 comes first. Gaps under 0.005 round to 0
        // and count as equal.
        float d1 = 100;
        float d2 = 100;

        if (pb1.transform.position.y < transform.position.y && pb1.TrajectoryStep.y > 0)
        {
            d1 = Vector3.Distance(transform.position, pb1.transform.position);
        }
        if (pb2.transform.position.y < transform.position.y && pb2.TrajectoryStep.y > 0)
        {
            d2 = Vector3.Distance(transform.position, pb2.transform.position);
        }

        return Mathf.RoundToInt((d1 - d2) * 100);
    }
}
