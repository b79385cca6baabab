using UnityEngine;

//This script simply animates a rhythmic up and down and left and right motion of the transform it is on.
public class AnimateSin : MonoBehaviour
{
    private float t;
    Vector3 position;
    Vector3 basePos;
    [SerializeField] Vector2 play = Vector2.zero;
    [SerializeField] float speed = 1;

    void Start()
    {
        // A random starting phase of 0 to 3 radians keeps several copies from swaying in step.
        t = UnityEngine.Random.value*3;
        basePos = position = transform.localPosition;
    }
    void Update()
    {
        t += Time.deltaTime * speed;
        // Both axes use the same sin(t), so the object moves back and forth along one line. play
        // sets the half-width on each axis.
        position.x = basePos.x + play.x * Mathf.Sin(t);
        position.y = basePos.y + play.y * Mathf.Sin(t);
        transform.localPosition = position;
    }
}
