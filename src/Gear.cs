/*
 * Spins a gear every frame and manages its teeth, which are pooled Tooth objects spread evenly
 * around the gear. The turn speed is scaled by GM's current speed-up factor, and direction
 * multiplies the angle. AddTooths adds teeth and then re-spaces all of them, so repeated calls
 * keep the spacing even.
 */
using System.Collections.Generic;
using UnityEngine;

public class Gear : MonoBehaviour
{
    public float direction;
    public float speed;
    [SerializeField]
    private Transform m_toothParent;
    public Quaternion turn;

    public List<Tooth> tooths = new List<Tooth>();

    public static float speedUP = 1;//速度增加

	// Update is called once per frame
	void Update ()
	{
        //假设一秒转两圈，Time.deltaTime为一帧所用时间，
        //那么开始旋转角度是1 * 360 * Time.deltaTime
        //因此旋转角度 = 1 * 360 * Time.deltaTime  * 自己的速度 
        turn = Quaternion.AngleAxis(speed *  Time.deltaTime * direction * GM.Instance.GetCurrentSpeedUP(),Vector3.forward);
        // Applies this frame's small turn around z on top of the current rotation; e.g. speed 90,
        // direction 1, speed-up 1 at 0.02 s per frame turns 1.8 degrees.
        transform.rotation *= turn;
	}

    public void UpdateToothSize(float size)
    {
        foreach(var t in tooths)
        {
            t.UpdateSize(size);
        }
    }

    public void AddTooths(int count,Color color)
    {
        for(int i = 0; i < count; i++)
        {
            // The Tooth component may sit on a child of the pooled object; its parent transform is
            // the one rotated below.
            var g = GameObjectPoolManagerHelper.Allocate(AppConst.k_pfbTooths, m_toothParent, false);
            var tooth = g.GetComponentInChildren<Tooth>();
            tooth.gear = this;
            tooth.UpdateColor(color);
            tooths.Add(tooth);
        }
        int total = this.tooths.Count;
        // Spacing uses the total count; e.g. 6 teeth give 60 degrees each, at 0, 60 and so on up
        // to 300.
        float r = 360.0f / total;
        for(int i = 0; i != total; i++)
        {
            this.tooths[i].transform.parent.localEulerAngles = new Vector3(0, 0, r * i);
        }
    }

    public void UpdateToothColor(Color color)
    {
        foreach(var t in tooths)
        {
            t.UpdateColor(color);
        }
    }
}
