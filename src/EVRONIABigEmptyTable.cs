/*
 * Shows one of four table layouts by matching substrings of the room handle, and hides the other
 * three.
 */
using UnityEngine;
using VELDETO = SELSALIO.Models;

public class EVRONIABigEmptyTable : EVRONIAObject
{
    public GameObject m_p2;
    public GameObject m_p3;
    public GameObject m_p4;
    public GameObject m_p6;

    /// <summary>
    /// Checks run in order and the first match wins. A handle containing both "joker" and
    /// "pokers_texas" gets m_p4, and a handle that matches none of the substrings falls through to
    /// m_p3. string.Contains is ordinal and case-sensitive, and room must not be null.
    /// </summary>
    public void start(SELSALIO.Models.VELDETORoom room)
    {
        if (room.m_handle.Contains("bkozel2") || room.m_handle.Contains("bura") || room.m_handle.Contains("nardid") || room.m_handle.Contains("nardik") || room.m_handle.Contains("shahmati") || room.m_handle.Contains("shashki") || room.m_handle.Contains("poddavki") || room.m_handle.Contains("ugolki"))
        {
            m_p2.SetActive(true);
            m_p3.SetActive(false);
            m_p4.SetActive(false);
            m_p6.SetActive(false);
        }
        else if (room.m_handle.Contains("durak2") || room.m_handle.Contains("joker"))
        {
            m_p2.SetActive(false);
            m_p3.SetActive(false);
            m_p4.SetActive(true);
            m_p6.SetActive(false);
        }
        else if (room.m_handle.Contains("pokers_texas"))
        {
            m_p2.SetActive(false);
            m_p3.SetActive(false);
            m_p4.SetActive(false);
            m_p6.SetActive(true);
        }
        else
        {
            m_p2.SetActive(false);
            m_p3.SetActive(true);
            m_p4.SetActive(false);
            m_p6.SetActive(false);
        }
    }

}
