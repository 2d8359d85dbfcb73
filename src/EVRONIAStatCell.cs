/*
 * Fills one row of a per-game statistics table from a user stat record. It shades alternate rows
 * and shows dashes when no record is given.
 */
using System;
using SELSALIO.Common;
using SELSALIO.Common.Media;
using SELSALIO.Common.Events;
using SELSALIO.Config;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Prefab;
using SELSALIO.Modules.Modal;
using SELSALIO.Models;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIAStatCell : EVRONIAObject
{
	protected VELDETOUserStat m_stat;

	[SerializeField]
	protected Image m_game;

	[SerializeField]
	protected Text m_win;

	[SerializeField]
	protected Text m_draw;

	[SerializeField]
	protected Text m_lose;

	[SerializeField]
	protected Text m_rate;

	[SerializeField]
	protected Text m_name;

	/// <summary>
	/// Drops the stat reference when the cell is retired, so a retired cell holds no record.
	/// </summary>
	protected override void onRetire()
	{
		m_stat = null;
		base.onRetire();
	}

	public void setStat(VELDETOUserStat stat, int index)
	{
		m_stat = stat;
		Image component = GetComponent<Image>();
		if ((bool)component)
		{
			Color color = component.color;
			// Even rows are transparent and odd rows get alpha 0.1, so index 0 gives 0 and index 3
			// gives 0.1.
			color.a = ((index % 2 == 0) ? 0f : 0.1f);
			component.color = color;
		}
		if (m_stat != null)
		{
			if (m_game != null)
			{
				// For game id 7 the key is ui_game_icon_small_7. The name label is filled only
				// when that sprite exists.
				string key = "ui_game_icon_small_" + m_stat.m_gameId;
				if (EVRONIASpriteStorage.getInstance().getSprite("gameicon", key) != null)
				{
					m_game.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("gameicon", key);
					m_game.color = Color.white;
					if (m_name != null)
					{
						m_name.text = localizable("games." + LGConfig.handle(m_stat.m_gameId));
					}
				}
				else
				{
					// Without a sprite, the icon is cleared and made fully transparent.
					m_game.overrideSprite = null;
					m_game.color = new Color(1f, 1f, 1f, 0f);
				}
			}
			if ((bool)m_win)
			{
				// Appending string.Empty turns each numeric count into text.
				m_win.text = m_stat.m_win + string.Empty;
			}
			if ((bool)m_draw)
			{
				m_draw.text = m_stat.m_draw + string.Empty;
			}
			if ((bool)m_lose)
			{
				m_lose.text = m_stat.m_lose + string.Empty;
			}
			if ((bool)m_rate)
			{
				m_rate.text = m_stat.m_rate + string.Empty;
			}
		}
		else
		{
			// With no record, only the sprite is cleared; the icon colour and the name text are
			// left as they were.
			if ((bool)m_game)
			{
				m_game.overrideSprite = null;
			}
			if ((bool)m_win)
			{
				m_win.text = "-";
			}
			if ((bool)m_draw)
			{
				m_draw.text = "-";
			}
			if ((bool)m_lose)
			{
				m_lose.text = "-";
			}
			if ((bool)m_rate)
			{
				m_rate.text = "-";
			}
		}
	}
}
