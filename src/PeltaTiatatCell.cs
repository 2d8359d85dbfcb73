/*
 * Shows one row of score statistics against another user, either for one game or for all games.
 * setStat picks the per-game element for gameId when the stat has one and otherwise falls back to
 * the stat's overall totals. It then fills won and lost points, the percentage, the game count and
 * a formatted balance, each only into its assigned text field. The row is striped by index parity,
 * and onRetire clears the stat reference before base retirement.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

using SELSALIO.Modules.Prefab;

/// <summary>
/// Результат
/// </summary>
public class PeltaTiatatCell : EVRONIAObject
{
    /// <summary>
    /// Сборник
    /// </summary>
    protected VELDETOUserGameStat m_stat;

    /// <summary>
    /// This holds the element for the requested game, or null when the stat has no entry for that
    /// game id. A null value makes setStat use the overall totals.
    /// </summary>
    protected VELDETOUserGameStatElement m_statGame;

    /// <summary>
    /// Профиль
    /// </summary>
    [SerializeField]
    protected EVRONIAUser m_user;

    /// <summary>
    /// Место
    /// </summary>
    [SerializeField]
    protected Text m_place;

    /// <summary>
    /// Выигранные очки
    /// </summary>
    [SerializeField]
    protected Text m_win;

    /// <summary>
    /// Проигранные очки
    /// </summary>
    [SerializeField]
    protected Text m_lose;

    /// <summary>
    /// Хваты
    /// </summary>
    [SerializeField]
    protected Text m_power;

    /// <summary>
    /// Количество игр
    /// </summary>
    [SerializeField]
    protected Text m_games;

    /// <summary>
    /// Рейтинг
    /// </summary>
    [SerializeField]
    protected Text m_rate;

    protected override void onRetire()
    {
        m_stat = null;
        base.onRetire();
    }
    public void setStat(VELDETOUserGameStat stat, int index, int gameId)
    {
        m_stat = stat;

        // A game id missing from m_games leaves m_statGame null, so the else-branch below shows
        // the totals instead of stale per-game values.
        if (m_stat.m_games.ContainsKey(gameId))
        {
            m_statGame = m_stat.m_games[gameId];
        }
        else
        {
            m_statGame = null;
        }


        m_user.setUser(stat.m_userWith, false);
        {
            Image image = GetComponent<Image>();
            if ( image)
            {
                Color color = image.color;
                // Even indexes get a transparent background and odd indexes get alpha 0.1.
                if (index % 2 == 0)
                {
                    color.a = 0.0f;
                }
                else
                {
                    color.a = 0.1f;
                }

                image.color = color;
            }
        }
        if(m_place)
        {
            m_place.text = index.ToString() + ".";
        }
        if (m_statGame != null)
        {
            if (m_win)
            {
                // The "0.0" format gives one decimal place, so 12.345 shows as "12.3" and 7 shows
                // as "7.0".
                m_win.text = m_statGame.m_scoreUser.ToString("0.0");
            }
            if ( m_lose )
            {
                m_lose.text = m_statGame.m_score.ToString("0.0");
            }
            if ( m_power )
            {
                // The value is printed as is with a "%" suffix appended, so 45 shows as "45%".
                m_power.text = m_statGame.m_power.ToString() + "%";
            }
            if ( m_games)
            {
                m_games.text = m_statGame.m_gameCount.ToString();
            }
            if ( m_rate )
            {
                m_rate.text = LGCommon.moneyFormatted4(m_statGame.m_balance);
            }
        }
        else if (m_stat != null)
        {
            // These totals mirror the per-game fields above, using the same formats.
            if (m_win)
            {
                m_win.text = m_stat.m_scoreUser.ToString("0.0");
            }
            if (m_lose)
            {
                m_lose.text = m_stat.m_score.ToString("0.0");
            }
            if (m_power)
            {
                m_power.text = m_stat.m_power.ToString() + "%";
            }
            if (m_games)
            {
                m_games.text = m_stat.m_gameCount.ToString();
            }
            if (m_rate)
            {
                m_rate.text = LGCommon.moneyFormatted4(m_stat.m_balance);
            }
        }
    }
}
