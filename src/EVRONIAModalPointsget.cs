using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Modules.Session;

/// <summary>
/// Empty behaviour with no logic of its own.
/// </summary>
public class EVRONIAModalPointsget : MonoBehaviour
{


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
