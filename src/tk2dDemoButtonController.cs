/*
 * Turns its object about its local up axis at 4 degrees per second for SpinLeft, -4 for SpinRight,
 * and stops on StopSpinning.
 */
using UnityEngine;

[AddComponentMenu("2D Toolkit/Demo/tk2dDemoButtonController")]
public class tk2dDemoButtonController : MonoBehaviour
{
    float spinSpeed = 0.0f;

    void Update() {
        transform.Rotate(Vector3.up, spinSpeed * Time.deltaTime);
    }

    void SpinLeft() {
        spinSpeed = 4.0f;
    }

    void SpinRight() {
        spinSpeed = -4.0f;
    }

    void StopSpinning() {
        spinSpeed = 0.0f;
    }
}
