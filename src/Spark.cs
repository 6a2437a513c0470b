/*
 * Plays a particle effect each time the object is enabled. Once lifetime seconds have passed, it
 * returns the object to a spark pool chosen by level: 1, 2, or 3 for the rare pool.
 */
using UnityEngine;

public class Spark : MonoBehaviour
{
    public float lifetime;

    ParticleSystem m_ps;

    // Use this for initialization
    void Awake()
    {
        m_ps = GetComponent<ParticleSystem>();
    }

    public int level;
    float startTime;

    private void OnEnable()
    {
        startTime = Time.time;
        m_ps.Play();
    }

    private void FixedUpdate()
    {
        if (Time.time - startTime > lifetime)
        {
            switch (level)
            {
                case 1:
                    GM.Instance.sparkPool1.Recycle(gameObject);
                    break;
                case 2:
                    GM.Instance.sparkPool2.Recycle(gameObject);
                    break;
                case 3:
                    GM.Instance.sparkPoolRare.Recycle(gameObject);
                    break;
                // An object with any other level is never returned to a pool.
                default:
                    break;
            }
        }
    }
}
