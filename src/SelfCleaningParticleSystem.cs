using UnityEngine;

public class SelfCleaningParticleSystem : MonoBehaviour
{
    private ParticleSystem p;
    // Start is called before the first frame update
    void Start()
    {
        p = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        if(!p.isPlaying)
        {
            Destroy(gameObject);
        }
    }
}
