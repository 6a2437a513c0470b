using UnityEngine;

public class RareAnimation : MonoBehaviour
{
    private SpriteRenderer m_sr;

    // Start is called before the first frame update
    void Start()
    {
        m_sr = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        //当GameObject不显示时，Update()不会被调用。
        Color c = Mathf.Sign(Mathf.Sin(Time.time * 10)) > 0 ? Color.white : AppConst.k_rareColor;
        // sin(10t) has a period of about 0.63 s, so the color flips about every 0.31 s; Sign(0) is
        // 1, which means white.
        if (c != m_sr.color)
        {
            m_sr.color = c;
        }
    }
}
