/*
 * When a collider tagged as a square enters this 2D trigger, credits the money amount and returns
 * that object to the square pool.
 */
using UnityEngine;

/// <summary>
/// 回收正方形
/// </summary>
public class RecycleSquare : MonoBehaviour
{
    public const string k_tagSquare = "Square";
    public int money;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag(k_tagSquare))
        {
            GM.Instance.GetMoney(money);
            GM.Instance.squarePool.Recycle(collision.gameObject);
        }
    }
}
