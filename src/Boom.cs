/*
 * Pushes away every 2D collider that entered its trigger during its first physics steps, then
 * returns itself to GM's boom pool. OnEnable clears the list and restarts the wait, so each reuse
 * from the pool starts fresh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Boom : MonoBehaviour
{

    public float force;

    private WaitForFixedUpdate wait;



    public List<Collider2D> square = new List<Collider2D>();


    private void Awake()
    {
        wait = new WaitForFixedUpdate();
    }

    private void OnEnable()
    {
        square.Clear();
        StartCoroutine(Wait());
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        square.Add(collision);
    }

    private IEnumerator Wait()
    {
        // Two fixed steps give physics time to report trigger overlaps into the list before force
        // is applied.
        yield return wait;
        yield return wait;
        AddForce();
        GM.Instance.boomPool.Recycle(gameObject);
    }

    public void AddForce()
    {
        foreach (var c in square)
        {
            if (c.gameObject.activeInHierarchy)
            {
                // Pushes each body straight away from the blast center with the same force at any
                // distance.
                c.attachedRigidbody.AddForce(force * ((c.transform.position - transform.position).normalized));
            }
        }
    }
}
