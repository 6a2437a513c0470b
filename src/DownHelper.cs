/*
 * Lets a block drop through a slot tagged DownHelper. On entry the block is lined up with the
 * slot, sent straight down at its current speed, and made a trigger with gravity scale 1. On exit
 * it becomes solid again.
 */
using UnityEngine;

public class DownHelper : MonoBehaviour
{
    /// <summary>
    /// True between entering and leaving a DownHelper trigger.
    /// </summary>
    private bool m_full;
    private BoxCollider2D m_boxCollider;
    private Rigidbody2D m_rigidbody;


    private void Awake()
    {
        m_full = false;
        m_boxCollider = GetComponent<BoxCollider2D>();
        m_rigidbody = GetComponent<Rigidbody2D>();
    }


    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag(AppConst.k_tagDownHelper))
        {
            m_full = true;
            //速度方向改，大小不变
            m_rigidbody.velocity = Vector3.down * m_rigidbody.velocity.magnitude;
            //变成触发器
            m_boxCollider.isTrigger = true;
            //位置改
            Vector3 pos = this.transform.position;
            // Only x is snapped to the helper, so the block falls in the slot's column and keeps
            // its height.
            pos.x = collision.transform.position.x;
            this.transform.position = pos;
            //重力+
            m_rigidbody.gravityScale = 1;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // Skips the reset while this object is inactive, so it stays a trigger.
        if (!gameObject.activeSelf)
        {
            return;
        }
        if (collision.CompareTag(AppConst.k_tagDownHelper))
        {
            m_boxCollider.isTrigger = false;
            m_full = false;
        }
    }
}
