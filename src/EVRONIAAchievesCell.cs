/*
 * Fills one ranked row of a per-game award list. setStat shades the row by index parity, shows the
 * game icon and localized name when an icon sprite exists, and otherwise shows a live-games
 * marker. It then instantiates award cells under m_achievements in list order until a size budget
 * given by m_capacity is used up. onRetire clears the stat reference before the base class retires
 * the object.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO;
using SELSALIO.Config;
using SELSALIO.Common.Events;
using SELSALIO.Models;

using SELSALIO.Modules.Prefab;

/// <summary>
/// Ячейка результата для текущей игры
/// </summary>
public class EVRONIAAchievesCell : EVRONIAObject
{
    /// <summary>
    /// Текст позиции
    /// </summary>
    [SerializeField]
    protected Text m_pos;

    /// <summary>
    /// Текст ника
    /// </summary>
    [SerializeField]
    protected Text m_name;

    /// <summary>
    /// Сборник
    /// </summary>
    protected VELDETOUserAwardStat m_stat;

    /// <summary>
    /// Игра
    /// </summary>
    [SerializeField]
    protected Image m_game;

    /// <summary>
    /// Количество побед
    /// </summary>
    [SerializeField]
    protected RectTransform m_achievements;

    /// <summary>
    /// Префаб побед
    /// </summary>
    [SerializeField]
    protected EVRONIAObject m_achievementPrefab;

    /// <summary>
    /// Сколько побед 100
    /// </summary>
    [SerializeField]
    protected int m_capacity;

    [SerializeField]
    protected Image m_livegames;

    protected override void onRetire()
    {
        m_stat = null;
        base.onRetire();
    }
    public void setStat(VELDETOUserAwardStat stat, int index)
    {
        m_stat = stat;

        if (m_pos != null)
        {
            m_pos.text = index.ToString() + ".";
        }

        {
            Image image = GetComponent<Image>();
            if (image)
            {
                Color color = image.color;
                // Even indexes make the row background fully transparent and odd ones give it
                // alpha 0.1, so rows alternate: index 3 gets 0.1 and index 4 gets 0.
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

        if (m_stat != null)
        {
            if (m_game != null)
            {
                // The sprite key is built from the game id, so a game id of 5 looks up
                // "ui_game_icon_small_5" in the "gameicon" group; a null result selects the
                // live-games branch below.
                Sprite asset = EVRONIASpriteStorage.getInstance().getSprite("gameicon", "ui_game_icon_small_" + m_stat.m_gameId.ToString());
                if (asset != null)
                {
                    m_game.overrideSprite = asset;
                    if (m_livegames != null)
                    {
                        m_livegames.gameObject.SetActive(false);
                    }
                    // Resetting to white first clears any tint or zero alpha left by an earlier
                    // call, so the icon ends at (1, 1, 1, 0.7).
                    m_game.color = Color.white;
                    var color = m_game.color;
                    color.a = 0.7f;
                    m_game.color = color;

                    if ( m_name!=null )
                    {
                        m_name.text = localizable("games." + LGConfig.handle(m_stat.m_gameId));
                    }
                }
                else
                {
                    // With no sprite, the icon is hidden through zero alpha rather than
                    // deactivated, and the live-games marker takes its place.
                    m_game.overrideSprite = null;
                    m_game.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                    m_livegames.gameObject.SetActive(true);

                    if (m_name != null)
                    {
                        m_name.text = localizable("games.livegames");
                    }
                }
            }
        }
        else if ( m_game )
        {
            m_game.overrideSprite = null;
        }

        int count = 0;

        // The per-element cost limit comes from the prefab's own award cell, as its m_capacity
        // plus its m_textSize.
        int awardSize = m_achievementPrefab.GetComponent<EVRONIAUserAchievementCell>().m_capacity +
            m_achievementPrefab.GetComponent<EVRONIAUserAchievementCell>().m_textSize;

        // m_stat may be null, as the branch above allows, in which case no awards are shown.
        if ( m_stat == null )
        {
            return;
        }

        foreach ( VELDETOUserAwardStatElement element in m_stat.m_awards )
        {
            // Each element costs 1 plus its count clamped to awardSize. With m_capacity 10,
            // awardSize 4 and counts 3, 7, 2, the running totals are 4, 9, then 12. The third
            // element exceeds the budget, so the loop stops and nothing after it is shown, even
            // smaller elements.
            count += 1 + Mathf.Min(element.m_count, awardSize);
            if ( count > m_capacity )
            {
                break;
            }

            EVRONIAUserAchievementCell item = m_achievementPrefab.instantiate<EVRONIAUserAchievementCell>(m_achievements);
            item.setItem( element );
        }
    }

}
