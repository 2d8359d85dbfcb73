/*
 * A MonoBehaviour whose Awake and Start are empty and do nothing.
 */
using UnityEngine;

public class AppTrackingTransparencyExample : MonoBehaviour
{
  void Awake()
  {
  }

  void Start()
  {
  }
}
