/*
 * A gear tooth that, on touching a solid square, hits it once and spawns a spark chosen by the
 * square's level. It then pushes the square, or its three split pieces, along the direction in
 * which the gear's turn moves the tooth.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tooth : MonoBehaviour
{
    static Vector3 t_back = new Vector3(0, 0, -1);
    [HideInInspector]
    public Gear gear;
    SpriteRenderer m_sr;
    /// <summary>
    /// Filled by Square.Awake and keyed by the square's GameObject.
    /// </summary>
    public static Dictionary<GameObject, Square> squareDict = new Dictionary<GameObject, Square>();
    public void UpdateColor(Color color)
    {
        m_sr.color = color;
    }
    public void UpdateSize(float size)
    {
        // Scales from the size captured in Awake, so a base of 0.5 with size 2 gives 1; z stays 1.
        transform.localScale = new Vector3(baseSize.x * size, baseSize.y * size, 1f);
    }
    Vector3 baseSize;
    // Use this for initialization
    void Awake()
    {
        m_sr = GetComponent<SpriteRenderer>();
        baseSize = transform.localScale;
    }

    /// <summary>
    /// Static scratch vectors shared by every tooth; they hold valid values only within one trigger
    /// call.
    /// </summary>
    static Vector3 t_turnedUp;
    static Vector3 t_toothUp;
    static Vector3 t_forceDir;
    static Vector3 t_finalForce;


    private void OnTriggerEnter2D(Collider2D collision)
    {
        Square t_square = null;
        // Square colliders that are triggers are ignored.
        if (squareDict.TryGetValue(collision.gameObject, out t_square) && !t_square.m_boxCollider.isTrigger)
        {
            t_toothUp = transform.parent.up;
            t_turnedUp = gear.turn * transform.parent.up;
            // The difference between the parent's up after gear.turn is applied and its up before
            // points the way the tooth moves.
            t_forceDir = t_turnedUp.normalized - t_toothUp;

            if (t_square.level==1)
                GM.Instance.sparkPool1.Allocate(transform.position, Quaternion.LookRotation(-t_forceDir, t_back));
            else if (t_square.level == 2)
                GM.Instance.sparkPool2.Allocate(transform.position, Quaternion.LookRotation(-t_forceDir, t_back));

            t_finalForce = t_forceDir.normalized * t_square.force * GM.Instance.forceMul;
            // A split pushes the three new pieces from Square.t_pieces; a rare square bursts
            // into none. Otherwise the damaged square itself is pushed.
            if (t_square.Crush(1))
            {
                if (!t_square.isRare)
                    foreach (var item in Square.t_pieces)
                    {
                        item.m_rigidbody.AddForce(t_finalForce);
                    }
            }
            else
            {
                t_square.m_rigidbody.AddForce(t_finalForce);
            }
        }
    }
}
