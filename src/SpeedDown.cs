/*
 * Keeps a slowdown value, current, between 0.2 and 1 and shows it through a sprite mask whose
 * alpha cutoff is 1 - current. Trigger contacts count teeth and collect other colliders. While
 * both are present and booster is 1, slowdown builds up in target, which drains into current;
 * otherwise current recovers.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpeedDown : MonoBehaviour {

    public int tooth;
    public List<Collider2D> squareList;

    public SpriteMask spriteMask;
    public float current, target;
    public float slowDownValue;
    public float upSpeed, downSpeed;

    public float interval;

    // Use this for initialization
    void Awake ()
    {
        current = 1;
        target = 0;
        m_startTime = Time.time;
        spriteMask.alphaCutoff = 1 - current;
    }
    float m_startTime;

    private void FixedUpdate()
    {
        if (tooth!=0 && squareList.Count != 0&& GM.Instance.booster==1 && spriteMask.alphaCutoff<0.1f)
        {
            if (Time.time - m_startTime >interval)
            {
                // Example: slowDownValue 0.1 and power 4 give 0.1 - 0.1*4*0.05 = 0.08, and with
                // three squares target grows by 0.24; a power of 20 or more drops to the 0.01
                // floor.
                var speedDownValue = slowDownValue - slowDownValue * GM.Instance.power * 0.05f;
                if (speedDownValue < 0.01) speedDownValue = 0.01f;
                target += speedDownValue*squareList.Count;
                m_startTime = Time.time;
            }
        }
        else
            target = 0f;

        if (target>0.01f)
        {
                float t_downSpeed = Time.deltaTime * downSpeed;
                if (t_downSpeed > target) t_downSpeed = target;
                current -= t_downSpeed;
                if (current< 0.2)
                {
                    current = 0.2f;
                    target = 0;
                }
                else target -= t_downSpeed;
                spriteMask.alphaCutoff = 1 - current;
           
        }
        else
        {
            if (   current<0.99f)
            {
                // Recovery adds 0.5 per second and is capped at 1.
                current += 0.5f * Time.deltaTime;
                current = current > 1 ? 1 : current;
                spriteMask.alphaCutoff = 1 - current;
            }
            else
            {
                spriteMask.alphaCutoff = 0f;
            }

        }
          
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag(AppConst.k_tagTooths))
            tooth += 1;
        else
            squareList.Add(collision);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag(AppConst.k_tagTooths))
        {
            tooth -= 1;
            // Clamped so that an exit without a matching enter cannot make the count negative.
            if (tooth < 0) tooth = 0;
        }
        else
            squareList.Remove(collision);
    }

    public float GetCurrentSpeedDown()
    {
        return current;
    }
	
}
