/*
 * Runs a color-placement bonus round: the player moves colors from a row of buttons onto a row of
 * shelf cells, the server reports which placements were right, and the result is animated and
 * passed on. onBonusInit starts the round with a "start" request, and its response goes through
 * setData, which parses an info node into the shared lists (free colors, known cells, working
 * shelf, history). setStateInfo then redraws every widget from those lists. selectColor and
 * deselectColor edit the working shelf until every cell is filled, and then sendResult posts it.
 * onScriptResult stores the reply and plays it through the playShelf coroutine, and bonusExit
 * reports the win and level events and hides the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;
using SELSALIO.Common.Http;
using SELSALIO.Game.Slots;
using SELSALIO.Models;
using SELSALIO.Solreria.Slots;
using SELSALIO.Solreria.Slots.Elixir;

namespace SELSALIO.Solreria.Bonus
{
	public class EVRONIASlotBonusColorSelect : EVRONIAObject, ILGVSlotBonus
	{
		//--------------------------------------
		// VARIABLES
		//--------------------------------------
		protected LGASlotTemplate m_lgaSlot;
		/// <summary>
		/// Taken from the serialized slot in onCreate; it supplies the handle, log id, script URL
		/// and bonus params for requests.
		/// </summary>
		protected VELDETOSlotModel m_model;
		protected LGData m_bonus;
		
		[SerializeField]						protected InputField m_inputField;
		[SerializeField]						protected EVRONIASlotBonusWitch m_bonusWitch;
		[SerializeField]						protected EVRONIASlotElixirLevel m_level;
		
		[SerializeField]						protected Text m_txtAttempts;
		[SerializeField]						protected Text m_txtWin;
		
		[SerializeField]						protected LGGameButton[] m_downButtons;
		/// <summary>
		/// Index of the down button whose Outline is lit by the idle animation; it is -1 once a
		/// hover has stopped that animation.
		/// </summary>
		protected int m_indexAnimDownButton;
		[SerializeField]						protected Image[] m_downContent;
		
		[SerializeField]						protected LGGameButton[] m_shelfButtons;
		[SerializeField]						protected Image[] m_shelfContent;
		[SerializeField]						protected Image[] m_shelfHole;
		[SerializeField]						protected Image[] m_shelfLabels;
		
		/// <summary>
		/// These three arrays are indexed by color number minus one, so color 1 uses element 0.
		/// </summary>
		[SerializeField]						protected Sprite[] m_sprytesItem;
		[SerializeField]						protected Sprite[] m_sprytesFilled;
		[SerializeField]						protected Sprite[] m_sprytesHole;
		[SerializeField]						protected Sprite m_spryteOpacity;
		[SerializeField]						protected Sprite m_spryteButton;
		[SerializeField]						protected Sprite m_spryteLabelLeft;
		[SerializeField]						protected Sprite m_spryteLabelCenter;
		[SerializeField]						protected Sprite m_spryteLabelRight;
		[SerializeField]						protected Sprite m_spryteLabelDone;
		
		[SerializeField]						protected Sprite[] m_sprytesHistoryYes;
		[SerializeField]						protected Sprite[] m_sprytesHistoryNo;
		
		[SerializeField]						protected RectTransform m_foregroundRect;
		
		[SerializeField]						protected List<Transform> m_historyContent;
		/// <summary>
		/// History rows parsed from the info string in reversed order, so row i of this list is
		/// drawn into row i of m_historyListImage.
		/// </summary>
		protected List<List<int>> m_historyListInt;
		protected List<List<Image>> m_historyListImage;
		
		/// <summary>
		/// Colors not yet fixed on the shelf; entry i is shown on m_downButtons[i], so
		/// deselectColor finds a button by looking its color up here.
		/// </summary>
		protected List<int> m_listColors;
		/// <summary>
		/// Cells as last sent by the server, where 0 marks a cell not yet solved and any other
		/// value is a color already fixed there.
		/// </summary>
		protected List<int> m_listCells;
		/// <summary>
		/// The player's working copy of m_listCells; selectColor and deselectColor write placements
		/// here, and sendResult posts it as it stands.
		/// </summary>
		protected List<int> m_listShelf;
		protected List<int> m_listDone;
		protected List<int> m_listDoneIndexes;
		/// <summary>
		/// Kept as a float so that m_done / m_colors gives a fraction without integer truncation.
		/// </summary>
		protected float m_done;
		protected int m_colors;
		protected int m_colorsAdd;
		/// <summary>
		/// Next shelf cell to fill; it equals m_listCells.Count once every cell holds a color.
		/// </summary>
		protected int m_shelfIndex;

		protected string m_handle;
		protected int m_win;
		
		protected int m_step;
		protected int m_steps = 1;

		protected int m_cell;
		protected int m_id;
		protected int m_winSteps;
		
		[SerializeField]						protected Image m_bgBonus;
		[SerializeField]						protected Sprite m_spriteBgBonus;

		[SerializeField]						protected LGWSlot m_slot;
		/// <summary>
		/// Set from the start and result responses; bonusExit reads the "done", "colors", "history"
		/// and "win_level" attributes from it.
		/// </summary>
		protected LGData m_infoData;
		protected LGData m_levelData;
		protected LGData m_bonusData;
		
		[SerializeField]						protected Animator m_witchAnimator;

		protected override void onCreate()
		{
			base.onCreate();

			// m_context must be an LGASlotTemplate, because gameHandle() is called on the cast
			// result without a null check.
			m_lgaSlot = m_context as LGASlotTemplate;
			m_model = m_slot.m_modelSlot;
			m_handle = m_lgaSlot.gameHandle();
			
			m_id = VELDETOSlotModel.BONUS_TYPE_COLOR_SELECT;
			
			m_step = 0;
			m_txtAttempts.text = "";
			m_txtWin.text = "";
			
			// Each transform in m_historyContent is one history row, and its children that carry
			// an Image become that row's cells; children without one are skipped, so a row may
			// hold fewer cells than children.
			m_historyListImage = new List<List<Image>>();
			if (m_historyContent != null)
			{
				foreach (Transform tr in m_historyContent)
				{
					int count = tr.childCount;
					List<Image> list = new List<Image>();
					for (int i = 0; i < count; i++)
					{
						Image img = tr.GetChild(i).GetComponent<Image>();
						if (img != null)
						{
							list.Add(img);
						}
					}
					m_historyListImage.Add(list);
				}
			}
			
			if (m_level != null)
			{
				m_level.create();
			}
			if (m_bonusWitch != null)
			{
				m_bonusWitch.create();
			}

			// Fills the view and the input field with a built-in sample state, so the layout is
			// drawn before any server data arrives.
			setInfoStr();

			bonusDataSet();

			eventSign("/event/slot/bonus/data/update", onBonusDataUpdate);
			
			eventSign("/event/slot/bonus/gamble/init", onBonusInit);

			// The bonus background stays hidden until onScriptStart shows it.
			if (m_bgBonus != null)
			{
				m_bgBonus.gameObject.SetActive(false);
			}
		}
		
		public override void hide()
		{
			base.hide();
		}
		protected void onBonusDataUpdate( LGEvent e )
		{
			bonusDataSet();
		}
		protected void bonusDataSet()
		{
			VELDETOSlotBonusParam param = m_model.bonusParamFromId(m_id);
			if (param == null)
			{
				// Bonus is disabled.
				return;
			}
			
			LGData data = param.data();
			
			if (data == null)
			{
				// no data.
				return;
			}
		}
		
		protected void onBonusInit( LGEvent e )
		{
			// The event payload is the bonus id as an int, and only the id of this bonus starts
			// the round.
			int bonusId = (int)e.m_data;
			if (m_id == bonusId)
			{
				bonusStart();
			}
		}
		protected override void onRetire()
		{
			// Unsubscribes and cancels the repeating outline animation before the witch and level
			// children are retired and the base retire runs.
			eventUnsignAll();
			CancelInvoke();

			if (m_bonusWitch != null)
			{
				m_bonusWitch.retire(true);
			}

			if (m_level != null)
			{
				m_level.retire(true);
			}
			
			base.onRetire();
		}
		protected void bonusStart()
		{
			// The user fields built here are repeated in sendResult, which adds bonus_act "result"
			// and the cells.
			LGData data = new LGData("data");
			data.nodeAdd("user");
			data.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);
			data.attrAdd("user.act", "bonus");
			data.attrAdd("user.bonus_id", m_id);
			data.attrAdd("user.bonus_act", "start");
			data.attrAdd("user.key", LGApplication.app().session().key());
			data.attrAdd("user.handle", m_model.handle());
			data.attrAdd("user.log_id", m_model.logId());
			
			Debug.LogWarning("bonusStart bonus_id=" + m_id);
			
			LGApplication.app().session().httpSend(m_model.scriptUrl(), data, onScriptStart);
		}
		protected void onScriptStart(LGEvent e)
		{
			// The reply's "info" node has the same shape as the string in setInfoStr, and setData
			// redraws the board from it.
			LGData data = (e.m_data as LGHttpData).responseData();
			
			Debug.LogWarning("onScriptStart data=" + data.toPrettyString());
			
			this.show();

			m_slot.m_sounds.playBonusLoop(0.8f);

			if (m_bgBonus != null)
			{
				m_bgBonus.gameObject.SetActive(true);
				if (m_spriteBgBonus != null)
				{
					m_bgBonus.sprite = m_spriteBgBonus;
				}
			}

			m_infoData = data.node("info");
			if (m_infoData != null)
			{
				setData(m_infoData);
			}
		}
		public void testData()
		{
			// Applies whatever info markup is typed into m_inputField, using the same path as a
			// server reply.
			string value = m_inputField.text;
			
			LGData data = new LGData("info");
			data.fromString(value);
			
			setData(data);
		}
		protected void setInfoStr()
		{
			string infoStr = "<info colors='6' history='1,2,3,4,5,6;6,2,1,3,4,5' cells='0,2,0,0,0,0' done='1'/>";
			
			LGData data = new LGData("info");
			data.fromString(infoStr);
			
			m_inputField.text = infoStr;
			
			setData(data);
		}
		/// <summary>
		/// Example with the sample string: cells 0,2,0,0,0,0 and colors 6 give m_listColors
		/// [1,3,4,5,6], m_listDone [2], m_listDoneIndexes [1] and m_shelfIndex 0, and the counter
		/// then shows 0/5.
		/// </summary>
		protected void setData(LGData info)
		{
			m_done = info.attrInt("done");
			m_colors = info.attrInt("colors");
			
			m_colorsAdd = 0;
			
			string[] cellsArr = info.attrStr("cells").Split(",");
			m_listCells = LGCommon.arrayToListInt(cellsArr);
			
			m_listColors = new List<int>();
			// The candidate colors are 1 through the cell count, so their number follows the
			// length of "cells" and not the "colors" attribute.
			for (int i = 0; i < m_listCells.Count; i++)
			{
				m_listColors.Add(i + 1);
			}

			m_listShelf = new List<int>();
			for (int i = 0; i < m_listCells.Count; i++)
			{
				m_listShelf.Add(m_listCells[i]);
			}

			m_listDone = new List<int>();
			m_listDoneIndexes = new List<int>();
			m_shelfIndex = -1;
			// m_shelfIndex becomes the first cell equal to 0, and it stays -1 when every cell is
			// already filled.
			for (int i = 0; i < m_listCells.Count; i++)
			{
				if (m_listCells[i] > 0)
				{
					m_listDone.Add(m_listCells[i]);
					m_listDoneIndexes.Add(i);
				}
				else if (m_shelfIndex == -1)
				{
					m_shelfIndex = i;
				}
			}
			
			for (int i = 0; i < m_listDone.Count; i++)
			{
				m_listColors.Remove(m_listDone[i]);
			}
			
			m_historyListInt = new List<List<int>>();
			if (info.attrStr("history") != null && info.attrStr("history").Length > 0)
			{
				foreach (string txt in info.attrStr("history").Split(";"))
				{
					List<int> list = LGCommon.arrayToListInt(txt.Split(","));
					m_historyListInt.Add(list);
				}
			}
			// Reversing puts the last ";"-separated history entry into the first history row.
			m_historyListInt.Reverse();
			
			setStateInfo();
		}
		protected void setStateInfo()
		{
			int i = 0;
			
			if (m_level != null)
			{
				// Shows the level progress as done out of colors, for example 1 of 6, with the
				// last argument false.
				m_level.setProgress((int)m_done, m_colors, false);
			}
			
			i = 0;
			// The first m_listColors.Count down buttons show the free colors at full opacity, and
			// the remaining buttons and contents are hidden.
			for (; i < m_listColors.Count; i++)
			{
				m_downButtons[i].setActive(true);
				m_downButtons[i].enable(true);
				m_downContent[i].gameObject.SetActive(true);
				m_downContent[i].sprite = m_sprytesItem[m_listColors[i] - 1];
				m_downContent[i].color = new Color(1, 1, 1, 1);
			}
			for (; i < m_downButtons.Length; i++)
			{
				m_downButtons[i].setActive(false);
				m_downButtons[i].enable(false);
				m_downContent[i].gameObject.SetActive(false);
			}
			
			i = 0;
			// Solved cells show their color item and unsolved cells the transparent sprite; every
			// shelf button starts disabled and is enabled only when selectColor places a color in
			// it.
			for (; i < m_listCells.Count; i++)
			{
				m_shelfButtons[i].setActive(true);
				m_shelfContent[i].GetComponent<Animator>().enabled = false;
				m_shelfContent[i].gameObject.SetActive(true);
				m_shelfHole[i].gameObject.SetActive(false);
				m_shelfHole[i].sprite = m_spryteOpacity;
				if (m_listCells[i] == 0)
				{
					m_shelfContent[i].sprite = m_spryteOpacity;
					m_shelfContent[i].color = new Color(1, 1, 1, 1);
					m_shelfButtons[i].enable(false);
					m_shelfButtons[i].m_image.sprite = m_spryteOpacity;
				}
				else
				{
					m_shelfContent[i].sprite = m_sprytesItem[m_listCells[i] - 1];
					m_shelfContent[i].color = new Color(1, 1, 1, 1);
					m_shelfButtons[i].enable(false);
					m_shelfButtons[i].m_image.sprite = m_spryteButton;
				}
			}
			for (; i < m_downButtons.Length; i++)
			{
				m_shelfButtons[i].setActive(false);
				m_shelfContent[i].gameObject.SetActive(false);
			}
			
			// When there is one label per cell, the ends get the left and right sprites and the
			// rest the center one, and otherwise every visible label is centered; a solved index
			// always gets the done sprite.
			if (m_shelfLabels.Length == m_listCells.Count)
			{
				i = 0;
				for (; i < m_listCells.Count; i++)
				{
					m_shelfLabels[i].gameObject.SetActive(true);
				}
				m_shelfLabels[0].sprite = m_listDoneIndexes.Contains(0) ? m_spryteLabelDone : m_spryteLabelLeft;
				i = 1;
				for (; i < m_listCells.Count - 1; i++)
				{
					m_shelfLabels[i].sprite = m_listDoneIndexes.Contains(i) ? m_spryteLabelDone : m_spryteLabelCenter;
				}
				m_shelfLabels[m_listCells.Count - 1].sprite = m_listDoneIndexes.Contains(m_listCells.Count - 1) ? m_spryteLabelDone : m_spryteLabelRight;
			}
			else
			{
				i = 0;
				for (; i < m_listCells.Count; i++)
				{
					m_shelfLabels[i].gameObject.SetActive(true);
					m_shelfLabels[i].sprite = m_listDoneIndexes.Contains(i) ? m_spryteLabelDone : m_spryteLabelCenter;
				}
				for (; i < m_shelfLabels.Length; i++)
				{
					m_shelfLabels[i].gameObject.SetActive(false);
				}
			}
			
			if (m_bonusWitch != null)
			{
				// Moves the foreground's left edge by cell count: 7 cells to -80, 8 to -180, 9 to
				// -280, and any other count to 0.
				if (m_listCells.Count == 7)
				{
					m_foregroundRect.offsetMin = new Vector2(-80, m_foregroundRect.offsetMin.y);
				}
				else if (m_listCells.Count == 8)
				{
					m_foregroundRect.offsetMin = new Vector2(-180, m_foregroundRect.offsetMin.y);
				}
				else if (m_listCells.Count == 9)
				{
					m_foregroundRect.offsetMin = new Vector2(-280, m_foregroundRect.offsetMin.y);
				}
				else
				{
					m_foregroundRect.offsetMin = new Vector2(0, m_foregroundRect.offsetMin.y);
				}
			}
			
			i = 0;
			for (; i < m_historyListInt.Count; i++)
			{
				List<int> list = m_historyListInt[i];
				if (i < m_historyListImage.Count)
				{
					List<Image> imageList = m_historyListImage[i];
					int j = 0;
					for (j = 0; j < list.Count; j++)
					{
						int index = list[j];
						if (j < imageList.Count)
						{
							imageList[j].gameObject.SetActive(true);
							// A history entry is drawn as "yes" only when it equals the solved
							// color in the same cell; with cells 0,2,0,0,0,0 the row 6,2,1,3,4,5
							// gets "yes" only at position 1.
							imageList[j].sprite = m_listCells[j] == index ? m_sprytesHistoryYes[index - 1] : m_sprytesHistoryNo[index - 1];
						}
						else
						{
							break;
						}
					}
					for (; j < imageList.Count; j++)
					{
						imageList[j].gameObject.SetActive(false);
					}
				}
				else
				{
					break;
				}
			}
			// Rows with no history left are hidden entirely.
			for (; i < m_historyListImage.Count; i++)
			{
				List<Image> imageList = m_historyListImage[i];
				for (int j = 0; j < imageList.Count; j++)
				{
					imageList[j].gameObject.SetActive(false);
				}
			}
			
			if (m_bonusWitch != null)
			{
				m_bonusWitch.progressSet((int)m_done / (float)m_colors);
			}
			
			// The counter reads placed out of remaining; 6 colors with 1 done gives 0/5.
			m_txtAttempts.text = "0" + "/" + (m_colors - m_done).ToString();
			m_txtWin.text = "";
			
			// InvokeRepeating every 0.6 s; a new state, onRetire, bonusExit or the server result
			// stops it.
			CancelInvoke("buttonDownAnimate");
			// The idle animation starts only when there are at least two free colors, because
			// buttonDownAnimate keeps drawing until it gets an index different from the current
			// one.
			if (m_listColors.Count > 1)
			{
				m_indexAnimDownButton = 0;
				InvokeRepeating("buttonDownAnimate", 0.1f, 0.6f);
			}
		}
		/// <summary>
		/// Each tick moves the Outline from the current down button to a randomly chosen different
		/// one.
		/// </summary>
		protected void buttonDownAnimate()
		{
			int newIndex = 0;
			do
			{
				newIndex = UnityEngine.Random.Range(0, m_listColors.Count);
			}
			while (newIndex == m_indexAnimDownButton);
			
			m_downButtons[newIndex].GetComponent<Outline>().enabled = true;
			m_downButtons[m_indexAnimDownButton].GetComponent<Outline>().enabled = false;
			
			m_indexAnimDownButton = newIndex;
		}
		protected string listShelf()
		{
			return string.Join(",", m_listShelf);
		}
		/// <summary>
		/// Returns a placed color from shelf cell index to its down button; cells that hold 0 are
		/// ignored.
		/// </summary>
		public void deselectColor(int index)
		{
			Debug.LogWarning("deselectColor index=" + index + " m_listShelf=" + listShelf() + " m_shelfIndex" + m_shelfIndex);
			
			int colorIndex = m_listShelf[index];
			if (colorIndex == 0)
			{
				return;
			}

			m_slot.m_sounds.playBonusAttempt(false);
			
			int downIndex = m_listColors.IndexOf(colorIndex);
			
			m_downButtons[downIndex].enable(true);
			m_downContent[downIndex].sprite = m_sprytesItem[colorIndex - 1];
			m_downContent[downIndex].color = new Color(1, 1, 1, 1);
			
			m_shelfContent[index].sprite = m_spryteOpacity;
			m_shelfButtons[index].enable(false);
			m_shelfButtons[index].m_image.sprite = m_spryteOpacity;
			
			m_listShelf[index] = 0;
			
			// Moves the insertion point back when the freed cell comes earlier, so the next
			// selection fills the earliest gap.
			if (m_shelfIndex > index)
			{
				m_shelfIndex = index;
			}
			
			m_colorsAdd--;
			m_txtAttempts.text = m_colorsAdd.ToString() + "/" + (m_colors - m_done).ToString();
		}
		public void onPointerEnter(int index)
		{
			// Colors already on the shelf get no preview, and no preview is drawn once every cell
			// is filled.
			if (m_listShelf.Contains(m_listColors[index]))
			{
				return;
			}
			if (m_shelfIndex >= m_listCells.Count)
			{
				return;
			}
			
			m_shelfContent[m_shelfIndex].sprite = m_sprytesFilled[m_listColors[index] - 1];
			
			// The first hover stops the idle animation for good; only the next setStateInfo starts
			// it again.
			if (m_indexAnimDownButton >= 0)
			{
				CancelInvoke("buttonDownAnimate");
				m_downButtons[m_indexAnimDownButton].GetComponent<Outline>().enabled = false;
				m_indexAnimDownButton = -1;
			}
		}
		public void onPointerExit(int index)
		{
			if (m_listShelf.Contains(m_listColors[index]))
			{
				return;
			}
			if (m_shelfIndex >= m_listCells.Count)
			{
				return;
			}
			
			m_shelfContent[m_shelfIndex].sprite = m_spryteOpacity;
		}
		/// <summary>
		/// Puts free color number index into cell m_shelfIndex and advances to the next cell that
		/// is neither solved nor filled.
		/// </summary>
		public void selectColor(int index)
		{
			if (m_shelfIndex > m_listCells.Count)
			{
				return;
			}

			m_slot.m_sounds.playBonusAttempt(false);
			
			m_downButtons[index].enable(false);
			// The used color stays visible on its down button but at half alpha and disabled.
			m_downContent[index].sprite = m_sprytesFilled[m_listColors[index] - 1];
			m_downContent[index].color = new Color(1, 1, 1, 0.5f);
			
			m_shelfContent[m_shelfIndex].gameObject.SetActive(true);
			m_shelfContent[m_shelfIndex].sprite = m_sprytesItem[m_listColors[index] - 1];
			m_shelfContent[m_shelfIndex].color = new Color(1, 1, 1, 1);
			m_shelfHole[m_shelfIndex].sprite = m_sprytesHole[m_listColors[index] - 1];
			m_shelfHole[m_shelfIndex].gameObject.SetActive(false);
			// Enabling the shelf button lets a click on it call deselectColor for this cell.
			m_shelfButtons[m_shelfIndex].enable(true);
			m_shelfButtons[m_shelfIndex].m_image.sprite = m_spryteButton;
			
			m_listShelf[m_shelfIndex] = m_listColors[index];
			m_shelfIndex++;
			
			m_colorsAdd++;
			m_txtAttempts.text = m_colorsAdd.ToString() + "/" + (m_colors - m_done).ToString();
			
			if (m_shelfIndex >= m_listCells.Count)
			{
				sendResult();
				return;
			}
			// Skips solved and already-filled cells; running past the last cell means the shelf is
			// complete, and the result is sent.
			while (m_listDoneIndexes.Contains(m_shelfIndex) || m_listShelf[m_shelfIndex] > 0)
			{
				m_shelfIndex++;
				if (m_shelfIndex >= m_listCells.Count)
				{
					sendResult();
					return;
				}
			}
		}
		public void sendResult()
		{
			LGData data = new LGData("data");
			data.nodeAdd("user");
			data.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);
			data.attrAdd("user.act", "bonus");
			data.attrAdd("user.bonus_id", m_id);
			data.attrAdd("user.bonus_act", "result");
			data.attrAdd("user.key", LGApplication.app().session().key());
			data.attrAdd("user.handle", m_model.handle());
			data.attrAdd("user.log_id", m_model.logId());
			
			// The whole shelf is posted, solved cells included; for example 1,2,3,4,5,6.
			string cells = string.Join(",", m_listShelf);
			data.attrAdd("user.cells", cells);
			
			Debug.LogWarning("sendResult cells=" + cells);
			
			LGApplication.app().session().httpSend(m_model.scriptUrl(), data, onScriptResult);
			
			// Shelf buttons are disabled while the request is pending, so placements can no longer
			// be undone.
			for (int i = 0; i < m_listCells.Count; i++)
			{
				m_shelfButtons[i].enable(false);
				m_shelfButtons[i].m_image.sprite = m_spryteOpacity;
			}
		}
		protected void onScriptResult(LGEvent e)
		{
			LGData data = (e.m_data as LGHttpData).responseData();
			
			m_infoData = data.node("info");
			m_levelData = data.node("lvl");
			// Among the "lvl" children, the one whose id is this bonus type becomes m_bonusData,
			// and a later match replaces an earlier one.
			for (int i = 0; i < m_levelData.nodeCount(); i++)
			{
				LGData node = m_levelData.node(i);
				if (node.attrInt("id") == VELDETOSlotModel.BONUS_TYPE_COLOR_SELECT)
				{
					m_bonusData = node;
				}
			}
			
			Debug.LogWarning("onScriptResult data=" + data.toPrettyString());
			
			if (m_infoData != null)
			{
				m_win = m_infoData.attrInt("win");
				// The model gets the "win" attribute as a long, while m_win is set again from zero
				// by playShelf.
				m_model.bonusWinSet(m_infoData.attrLong("win"));
			}
			playResult();

			// For states "spin" and "bonus" the model is told to make the turn after the game, and
			// any repeating invokes are cancelled.
			if (m_infoData != null && m_infoData.attrStr("state") == "spin")
			{
				m_model.sendTurnMakeAfterGame();
				CancelInvoke();
			}
            if (m_infoData != null && m_infoData.attrStr("state") == "bonus")
            {
                m_model.sendTurnMakeAfterGame();
                CancelInvoke();
            }
        }
        public void playResult()
		{
			StartCoroutine(playShelf());
		}
		protected IEnumerator playShelf()
		{
			List<int> listAdd = new List<int>();
			// "add" lists the colors confirmed this round and "add_win" the win for each one at
			// the same position; a missing or empty attribute leaves the list empty.
			if (m_infoData.isAttr("add") && m_infoData.attrStr("add").Length > 0)
			{
				string[] arrAdd = m_infoData.attrStr("add").Split(",");
				listAdd = LGCommon.arrayToListInt(arrAdd);
			}
			
			List<int> listAddWin = new List<int>();
			if (m_infoData.isAttr("add_win") && m_infoData.attrStr("add_win").Length > 0)
			{
				string[] arrAdd = m_infoData.attrStr("add_win").Split(",");
				listAddWin = LGCommon.arrayToListInt(arrAdd);
			}
			
			m_win = 0;
			m_txtWin.text = "0";
			for (int i = 0; i < m_listCells.Count; i++)
			{
				// Only cells that were unsolved before this result are animated, from left to
				// right.
				if (m_listCells[i] == 0)
				{
					m_shelfButtons[i].enable(false);
					m_shelfButtons[i].m_image.sprite = m_spryteOpacity;
					
					Animator animator = m_shelfContent[i].GetComponent<Animator>();
					Text appendText = m_shelfContent[i].GetComponentInChildren<Text>(true);
					animator.enabled = true;

					int index = 0;
					// A placed color found in "add" counts as a hit, and its win is taken from
					// add_win at the index where it appears in "add".
					if (listAdd.Contains(m_listShelf[i]))
					{
						animator.Play("yes", 0, 0);
						m_slot.m_sounds.playBonusAttemptWin(i + 1, false);

						index = listAdd.IndexOf(m_listShelf[i]);
						// The win is divided by 100 with integer division, so an add_win of 250
						// adds 2.
						m_win += listAddWin[index] / 100;
						m_txtWin.text = "+" + (listAddWin[index] / 100).ToString();
						appendText.text = (listAddWin[index] / 100).ToString();
						m_txtWin.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
						yield return new WaitForSeconds(0.35f);
						m_txtWin.transform.localScale = new Vector3(1, 1, 1);
						m_shelfLabels[i].sprite = m_spryteLabelDone;
						m_txtWin.text = VELDETOSlotUtil.points(m_win);
						yield return new WaitForSeconds(0.15f);
					}
					else
					{
						animator.Play("no", 0, 0);
						m_slot.m_sounds.playBonusAttemptLose(i + 1, false);
						yield return new WaitForSeconds(0.35f);
					}
				}
			}
			
			yield return new WaitForSeconds(0.3f);
			
			// The witch progress goes from the old fraction to the new one over 1.4 seconds; done
			// 1, 2 hits and colors 6 go from about 0.17 to 0.5.
			float start = m_done / m_colors;
			float end = (m_done + listAdd.Count) / m_colors;
			m_bonusWitch.progressAnim(start, end, 1.4f);
			
			yield return new WaitForSeconds(1);

			if (m_level != null)
			{
				m_level.setProgress((int)(m_done + listAdd.Count), m_colors, true);
			}
		}
		public void bonusExit()
		{
			m_slot.m_sounds.stopBonusLoop();

			CancelInvoke();

			// m_win is already in whole units after playShelf.
			VELDETOSlotBonusOrGambleResult info = new VELDETOSlotBonusOrGambleResult(m_id, m_win);
			
			eventSend("/event/slot/bonus/end", info);
			eventSend("/event/slot/bonus/accum/show", m_bonusData);
			
			// The level number comes from the "lvl" node of the last result, so bonusExit runs
			// after onScriptResult.
			int levelNum = m_levelData.attrInt("num");
			eventSend("/event/slot/level/set", levelNum);
			
			LGFileString file;
			
			int done = m_infoData.attrInt("done");
			int c = m_infoData.attrInt("colors");
			// When done equals colors, the level is complete: the level result gets win_level
			// divided by 100, the level number and the count of history entries, and that count is
			// also saved to a file.
			if (done == c)
			{
				string[] arrHistory = m_infoData.attrStr("history").Split(";");
				VELDETOSlotLevelResult r = new VELDETOSlotLevelResult(m_infoData.attrLong("win_level") / 100, levelNum, arrHistory.Length);
				
				eventSend("/event/slot/level/result", r);
				
				file = new LGFileString();
				file.contentStringSet(arrHistory.Length.ToString());
				file.save("bonus_color_select_count_on_level");
			}
			
			// If the model's current bonus is the three jackpot wheel, that bonus is started right
			// away; otherwise only the background is hidden.
			if (m_model.bonusId() == VELDETOSlotModel.BONUS_TYPE_JACKPOT_WHEEL_THREE)
			{
				hide();
				eventSend("/event/slot/bonus/start", m_model.bonusId());
			}
			else
			{
				hide();
				if (m_bgBonus != null)
				{
					m_bgBonus.gameObject.SetActive(false);
				}
			}
		}
	}
}
