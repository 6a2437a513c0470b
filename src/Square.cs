/*
 * A breakable block: each hit lowers hp, and at zero a normal square splits into three smaller
 * ones from a pool while a rare one bursts into effects. Either way it is recycled and the game is
 * told of the crush.
 */
using UnityEngine;

public class Square : MonoBehaviour
{
    public int level;
    public float hspace;
    public float vspace;
    public float force;
    public int hp;
    public bool isRare;
    public BoxCollider2D m_boxCollider;
    [SerializeField]
    private float m_invulnerableTime;
    /// <summary>
    /// Shared by all squares and overwritten on every split, so a caller must read the three new
    /// pieces right after the Crush that made them.
    /// </summary>
    public static Square[] t_pieces = new Square[3];

    private float m_startTime;
    public Rigidbody2D m_rigidbody;

    // Use this for initialization
    void Awake()
    {
        m_boxCollider = GetComponent<BoxCollider2D>();
        m_rigidbody = GetComponent<Rigidbody2D>();

        // Registering here lets Tooth find the Square from a collider's GameObject without calling
        // GetComponent.
        Tooth.squareDict.Add(this.gameObject, this);
    }

    private void OnEnable()
    {
        // Integer division: at level 12, hp is 3 + 2 = 5.
        hp = 3 + GM.Instance.CurrentLevel / 5;
    }

    public void OnClickRareSquare()
    {
        GM.Instance.OpenRarePanel();
        GM.Instance.squareRarePool.Recycle(gameObject);

        GM.Instance.FBLog_Click_Special();
    }

    public void Crush()
    {
        Crush(1);
    }

    public bool Crush(int power)
    {
        // Level 0 squares take no damage and never split.
        if (level == 0) return false;

        hp = hp - power;


        if (hp <=0)
        {
            if (isRare)
            {
                GM.Instance.sparkPoolRare.Allocate(transform.position, transform.rotation);
                GM.Instance.boomPool.Allocate(transform.position, transform.rotation);
            }
            else
            {
                // Pieces sit at the (-h,-v), (h,-v) and (-h,v) offsets, rotated with the square;
                // level 2 draws from squarePool1, and other levels draw from squarePool.
                Vector3 t_pos = transform.rotation * new Vector3(-hspace, -vspace, 0) + transform.position;
                GameObjectPool t_squarePool = level == 2 ? GM.Instance.squarePool1 : GM.Instance.squarePool;
                t_pieces[0] = t_squarePool.Allocate(t_pos, transform.rotation).GetComponent<Square>();
                t_pos = transform.rotation * new Vector3(hspace, -vspace, 0) + transform.position;

                t_pieces[1] = t_squarePool.Allocate(t_pos, transform.rotation).GetComponent<Square>();
                t_pos = transform.rotation * new Vector3(-hspace, vspace, 0) + transform.position;

                t_pieces[2] = t_squarePool.Allocate(t_pos, transform.rotation).GetComponent<Square>();

            }



            if (isRare)
            {
                GM.Instance.squareRarePool.Recycle(gameObject);
            }
            else
            {
                // A non-rare square whose level is neither 1 nor 2 is not returned to any pool.
                switch (level)
                {
                    case 2:
                        GM.Instance.squarePool2.Recycle(gameObject);
                        break;
                    case 1:
                        GM.Instance.squarePool1.Recycle(gameObject);
                        break;
                    default:
                        break;
                }
            }
            GM.Instance.OnCrushSucceed(m_boxCollider);


            // True only when this hit destroyed the square; a hit that leaves hp above zero
            // returns false.
            return true;
        }
        return false;
    }
}
