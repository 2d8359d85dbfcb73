/*
 * Shows one played game as a history row. setHistory stripes the row, sets the game icon, date and
 * time, the bet, the net win and the rating change. It then subscribes to each player's
 * minimal-data event and queries it. Each time such an event arrives, onUsers rebuilds the
 * comma-separated player list, with winners in bold. onRetire removes every event subscription so
 * a retired cell no longer receives these callbacks.
 */
using System;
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
public class EVRONIAHistoryCell : EVRONIAObject
{
    /// <summary>
    /// Сборник
    /// </summary>
    protected VELDETOUserGame m_history;

    /// <summary>
    /// Игра
    /// </summary>
    [SerializeField]
    protected Image m_game;

    /// <summary>
    /// Дата
    /// </summary>
    [SerializeField]
    protected Text m_date;

    /// <summary>
    /// Время
    /// </summary>
    [SerializeField]
    protected Text m_time;

    /// <summary>
    /// Ставка
    /// </summary>
    [SerializeField]
    protected Text m_bet;

    /// <summary>
    /// Выигрыш
    /// </summary>
    [SerializeField]
    protected Text m_win;

    /// <summary>
    /// Рейтинг
    /// </summary>
    [SerializeField]
    protected Text m_rate;

    /// <summary>
    /// Изменение рейтинга
    /// </summary>
    [SerializeField]
    protected Text m_rateWin;

    /// <summary>
    /// Игроки
    /// </summary>
    [SerializeField]
    protected Text m_players;

    protected override void onRetire()
    {
        m_history = null;
        // Subscriptions are added in setHistory. Removing them here keeps onUsers from running
        // against the cleared m_history.
        eventUnsignAll();
        base.onRetire();
    }
    public void setHistory(VELDETOUserGame game, int index)
    {
        m_history = game;

        {
            Image image = GetComponent<Image>();
            if (image)
            {
                Color color = image.color;
                // Even indexes make the background transparent and odd ones give it alpha 0.1.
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

        if (m_history != null)
        {
            if (m_game != null)
            {
                // The icon key is "ui_game_icon_small_" plus the game id. When no sprite is found,
                // the icon is made fully transparent instead of keeping an old sprite.
                Sprite asset = EVRONIASpriteStorage.getInstance().getSprite("gameicon", "ui_game_icon_small_" + m_history.m_gameId.ToString());
                if (asset != null)
                {
                    m_game.overrideSprite = asset;
                    m_game.color = Color.white;
                }
                else
                {
                    m_game.overrideSprite = null;
                    m_game.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                }
            }

            if (m_date)
            {
                m_date.text = m_history.m_date;
            }
            if (m_time)
            {
                m_time.text = m_history.m_time;
            }

            // The net result is the payout minus the bet. With a bet of 100 and a win of 250 it
            // shows "<b>+150</b>", a break-even game shows "+0", and a loss of 100 shows "-100"
            // because ToString supplies the minus sign.
            int win = m_history.m_win - m_history.m_bet;
            // The rating change is the rating after minus the rating before, shown with two
            // decimals. A rise from 10.25 to 11.75 shows "<b>+1.50</b>", and no change shows
            // "+0.00".
            double winRate = m_history.m_rate_after - m_history.m_rate_before;

            if (m_bet)
            {
                m_bet.text = m_history.m_bet.ToString();
            }
            if (m_win)
            {
                if ( win > 0 )
                {
                    m_win.text = "<b>+" + win.ToString() + "</b>";
                }
                else
                {
                    m_win.text = (win < 0 ? "" : "+") + win.ToString();
                }
            }
            if (m_rate)
            {
                m_rate.text = m_history.m_rate_after.ToString("F2");
            }
            if (m_rateWin)
            {
                if (winRate > 0.0)
                {
                    m_rateWin.text = "<b>+" + winRate.ToString("F2") + "</b>";
                }
                else
                {
                    m_rateWin.text = (winRate < 0.0 ? "" : "+") + winRate.ToString("F2");

                }
            }

            // The subscription comes before the query, so a result raised during queryMinimal
            // still reaches onUsers.
            foreach ( var user in m_history.m_users )
            {
                eventSign(user.eventMinimal, onUsers);
                user.queryMinimal();
            }
        }
        else if (m_game)
        {
            m_game.overrideSprite = null;
        }
    }

    /// <summary>
    /// Заполнение имен игроков
    /// </summary>
    public void onUsers(LGEvent e)
    {
        // The handler is removed by event name before the list is rebuilt.
        eventUnsign(e.m_name, onUsers);

        string players = "";
        // Every call rebuilds the whole list from all users in m_history.m_users and separates
        // names with ", ". A user who is in m_winners is wrapped in bold tags.
        foreach ( var user in m_history.m_users )
        {
            if ( players.Length>0 )
            {
                players += ", ";
            }

            if (m_history.m_winners.Contains(user) )
            {
                players += "<b>" + user.m_nick + "</b>";
            }
            else
            {
                players += user.m_nick;
            }
        }

        m_players.text = players;
    }

}
