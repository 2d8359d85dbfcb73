/*
 * Holds one seat's visuals: a man figure and a rating view, each either assigned or created from a
 * prefab under its anchor on awake. The setters choose what the seat shows and leave the marker
 * choice to the man figure. Only setUser shows the rating.
 */
using SELSALIO.Models;
using SELSALIO.Common;
using UnityEngine;
using UnityEngine.UI;


using SELSALIO.Modules.Prefab;
using System.Collections.Concurrent;

public class EVRONIAQuickUserPlace : EVRONIAObject {


    [HideInInspector]
    public EVRONIAQuickMan m_man;

    [SerializeField]
    protected RectTransform m_manPlace;

    [SerializeField]
    protected EVRONIAObject m_manPrefab;

    [HideInInspector]
    public EVRONIARating m_rating;

    [SerializeField]
    protected RectTransform m_ratingPlace;

    [SerializeField]
    protected EVRONIAObject m_ratingPrefab;


    /// <summary>
    /// Instantiation is skipped when the view already exists or its anchor or prefab is missing.
    /// The seat then starts hidden through setEmpty, which needs both views present.
    /// </summary>
    protected override void onAwake() {
        if (m_man == null && m_manPlace != null && m_manPrefab != null) {

            GameObject man = m_manPrefab.instantiate();
            man.transform.SetParent(m_manPlace, false);
            m_man = man.GetComponent<EVRONIAQuickMan>();
        }
        if (m_rating == null && m_ratingPlace != null && m_ratingPrefab != null) {

            GameObject rating = m_ratingPrefab.instantiate();
            rating.transform.SetParent(m_ratingPlace, false);
            m_rating = rating.GetComponent<EVRONIARating>();
        }
        setEmpty();
    }

    /// <summary>
    /// A null user leaves the seat unchanged. The user's status is passed along so the figure can
    /// fall back to a status marker, and the rating gets star and rate values for the given game.
    /// </summary>
    public void setUser(VELDETOUser user, int gameId) {
        if (user == null)   return;
        m_man.gameObject.SetActive(true);
        m_rating.gameObject.SetActive(true);
        m_man.setRelation(user.m_relation, user.m_ignore, user.m_status);
        m_rating.setRating(user.rateStar(gameId), user.rate(gameId), -1);
    }

	/// <summary>
	/// Exiter, free and plus seats show the figure without a rating.
	/// </summary>
	public void setExiter() {
        m_man.gameObject.SetActive(true);
        m_rating.gameObject.SetActive(false);
        m_man.setExiter();
    }

    public void setFree() {
        m_man.gameObject.SetActive(true);
        m_rating.gameObject.SetActive(false);
        m_man.setFree();
    }

    public void setPlus() {
        m_man.gameObject.SetActive(true);
        m_rating.gameObject.SetActive(false);
        m_man.setPlus();
    }

    /// <summary>
    /// Hides both views; every setter assumes m_man and m_rating exist.
    /// </summary>
    public void setEmpty() {
        m_man.gameObject.SetActive(false);
        m_rating.gameObject.SetActive(false);
    }
}
