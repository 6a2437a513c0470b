/*
 * Constants shared by gameplay scripts: tag strings checked in collision callbacks, prefab keys
 * passed to the object pool, and one color.
 */
using UnityEngine;

public class AppConst
{
    /// <summary>
    /// Each channel is a 0–255 value divided by 255 to fit Unity's 0–1 Color range; alpha defaults
    /// to 1.
    /// </summary>
    public static Color k_rareColor = new Color(121 / 255.0f, 113 / 255.0f, 246 / 255.0f);

    public const string k_tagTooths = "Tooths";
    public const string k_tagDownHelper = "DownHelper";
    public const string k_tagSquare = "Square";

    public const string k_pfbSpark1 = "Spark1";
    public const string k_pfbSpark2 = "Spark2";

    public const string k_pfbTooths = "Tooth";

    public const string k_pfbSquare = "Square";
    public const string k_pfbSquare1 = "Square1";
    public const string k_pfbSquare2 = "Square2";

    public const string k_strMAX = "MAX";
}
