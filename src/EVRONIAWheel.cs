using System.Collections;
using System.Collections.Generic;
using SELSALIO.Models;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Animates the wheel image so it stops on the sector in m_win.
/// </summary>
public class EVRONIAWheel : MonoBehaviour
{
    // Elements
    public List<TMP_Text> m_sectors;    // List of elements
    const float c_circle = 360f;        // Circle value
    private float m_time = 0f;          // Time value

    // Animation
    public AnimationCurve m_curve;      // Animation curve
    public float c_rotateTime = 10f;    // Rotate time
    public int c_spins = 5;             // Count of full wheel spins

    public Image m_wheel;               // Link to wheel
    public int m_win = 0;               // Win sector index
    private float m_angleOne;           // Angle of 1 sector of the wheel

    public LGSWheel m_window;           // Link to parent window

    void Start()
    {
        // Sector angle comes from the label count, e.g. 8 labels give 45 degrees.
        m_angleOne = c_circle / m_sectors.Count;
    }

    // Start spin
    public void spin() {
        // A non-zero angle resets the wheel instead of spinning, so a second spin needs a reset
        // first.
        if (m_wheel.transform.eulerAngles.z == 0f) {
            StartCoroutine(RotateWheel());
        } else {
            m_wheel.transform.eulerAngles = Vector3.zero;
        }
    }

    // Rotation Coroutine
    private IEnumerator RotateWheel() {
        // Whole turns plus the offset that brings sector m_win under the pointer, e.g. 5 spins, 8
        // sectors, win 2: 1800 + 45*6 = 2070 degrees.
        float finish = c_circle*c_spins + m_angleOne*(m_sectors.Count-m_win);
        m_time = 0f;
        
        while (m_time < c_rotateTime) {
            yield return new WaitForEndOfFrame();
            m_time += Time.deltaTime;
            // The curve should end at 1 so the final angle equals finish.
            float curValue = finish * m_curve.Evaluate(m_time / c_rotateTime);
            // The angle is negated so the wheel turns clockwise.
            m_wheel.transform.eulerAngles = new Vector3(0,0,-curValue);
        }

        m_window.rotateWheelEnd();
    }
}
