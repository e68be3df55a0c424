/*
 * Clamps an angle in degrees after mapping the angle, min and max into the range -180 to 180. For
 * example, Clamp(350, -30, 30) normalizes 350 to -10 and min to -30, then returns -10.
 */
using UnityEngine;

public class ClampAngle : MonoBehaviour {

    void Start() {}

    void Update() {}

    public static float Clamp(float angle, float min, float max) {
        angle = NormalizeAngle(angle);
        if (angle > 180) {
            angle -= 360;
        } else if (angle < -180) {
            angle += 360;
        }
        
        min = NormalizeAngle(min);
        if (min > 180) {
            min -= 360;
        } else if (min < -180) {
            min += 360;
        }
        
        max = NormalizeAngle(max);
        if (max > 180) {
            max -= 360;
        } else if (max < -180) {
            max += 360;
        }

        // The range must not cross ±180. For example, min 170 and max -170 would leave min above
        // max.
        return Mathf.Clamp(angle, min, max);
    }

    /// <summary>
    /// Maps into [0, 360] by repeated steps. Exactly 360 is left as is, and Clamp then turns it
    /// into 0. Very large inputs take many iterations.
    /// </summary>
    protected static float NormalizeAngle(float angle) {
        while (angle > 360) {
            angle -= 360;
        }
        while (angle < 0) {
            angle += 360;
        }
        return angle;
    }
}
