/*
 * Counts down from maxTime each time the button is shown and hides it when time runs out, while
 * draining its fill image and pulsing its scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusButton : MonoBehaviour
{
    public float maxTime;
    private float m_timeCount;
    public Image image;

    private Vector3 baseScale;
    public Vector3 scaleRate;
    public float speed;
    private void Awake()
    {
        baseScale = transform.localScale;
    }

    private void OnEnable()
    {
        // The countdown restarts each time the button is shown.
        this.m_timeCount = maxTime;
    }

    private void Update()
    {
        m_timeCount -= Time.deltaTime;

        if(m_timeCount < 0)
        {
            gameObject.SetActive(false);
        }

        // Fill drops from 1 toward 0; e.g. maxTime 5 with 2 seconds left gives 0.4.
        image.fillAmount = m_timeCount / maxTime;
        // Scale swings around the scale captured in Awake by up to plus or minus scaleRate on each
        // axis.
        transform.localScale = baseScale + scaleRate * Mathf.Sin(Time.time * speed);
    }
}
