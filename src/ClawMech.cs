/*
 * Runs one claw grab for each Fire1 release, with cr_on allowing one run at a time. The run stops
 * x tracking and makes the arms slippery with their motors off. It lowers every spring until
 * chain[0] reaches dropDistance, closes the arms by motor, switches them to grip, and raises the
 * chain to 0.3. It then carries the claw left to x −5.5 and releases. OnMove fires at each
 * movement phase and OnMotor at each arm change; tracking resumes at the end.
 */
using UnityEngine;

public class ClawMech : MonoBehaviour
{
    private PaddleControl paddle;
    private Coroutine cr_on;
    [SerializeField] private SpringJoint2D[] chain;
    [SerializeField] private HingeJoint2D leftArm;
    [SerializeField] private HingeJoint2D rightArm;
    [SerializeField] private float dropDistance;
    [SerializeField] private PhysicsMaterial2D gripMaterial;
    [SerializeField] private PhysicsMaterial2D slipMaterial;

    public static event Audio.AudioRequestHandler OnMove;
    public static event Audio.AudioRequestHandler OnMotor;

    private void Start()
    {
        paddle = GetComponent<PaddleControl>();
    }

    private void Update()
    {
        if (Input.GetButtonUp("Fire1"))
        {
            // Presses during a running grab are ignored.
            if (cr_on == null)
            {
                cr_on = StartCoroutine(Go());
            }
        }
    }

    private System.Collections.IEnumerator Go()
    {
        if (OnMove != null) { OnMove(); }
        leftArm.useMotor = false;
        rightArm.useMotor = false;
        leftArm.GetComponent<Collider2D>().sharedMaterial = slipMaterial;
        rightArm.GetComponent<Collider2D>().sharedMaterial = slipMaterial;

        paddle.TrackX = false;

        // Only chain[0] is checked; all springs change by the same amount.
        while (chain[0].distance < dropDistance)
        {
            for (int i = 0; i < chain.Length; i++)
            {
                // 0.5 units per second of fixed time; with fixedDeltaTime 0.02 that is 0.01 per
                // physics step.
                chain[i].distance += Time.fixedDeltaTime * 0.5f;
            }
            yield return new WaitForFixedUpdate();
        }
        yield return new WaitForSeconds(1f);


        if (OnMotor != null) { OnMotor(); }
        leftArm.useMotor = true;
        rightArm.useMotor = true;

        yield return new WaitForSeconds(1f);
        // Grip is applied only after the motors have had a second to close the arms.
        leftArm.GetComponent<Collider2D>().sharedMaterial = gripMaterial;
        rightArm.GetComponent<Collider2D>().sharedMaterial = gripMaterial;
        if(OnMove != null) { OnMove(); }

        while (chain[0].distance > 0.3f)
        {
            for (int i = 0; i < chain.Length; i++)
            {
                chain[i].distance -= Time.fixedDeltaTime * 0.5f;
            }
            yield return new WaitForFixedUpdate();
        }

        yield return new WaitForSeconds(3f);
        if (OnMove != null) { OnMove(); }
        float speed = 0;
        // Speed rises by fixedDeltaTime each step until it reaches 1; at 0.02 that takes 50 steps,
        // about one second.
        while (transform.position.x > -5.5f)
        {
            transform.position += Vector3.left * Time.fixedDeltaTime * speed;
            if (speed < 1f)
            {
                speed += Time.fixedDeltaTime;
            }
            yield return new WaitForFixedUpdate();
        }

        leftArm.useMotor = false;
        rightArm.useMotor = false;
        leftArm.GetComponent<Collider2D>().sharedMaterial = slipMaterial;
        rightArm.GetComponent<Collider2D>().sharedMaterial = slipMaterial;

        if (OnMotor != null) { OnMotor(); }

        yield return new WaitForSeconds(1f);

        paddle.TrackX = true;
        // Clearing this allows the next Fire1 release to start a grab.
        cr_on = null;



    }
}
