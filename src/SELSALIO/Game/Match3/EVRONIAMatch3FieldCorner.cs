/*
 * Shows a match-3 board as Unity UI images that mirror a model grid, turns clicks into selections,
 * boosters and swaps, and animates whatever the model reports. initField takes the model and game
 * logic from the window, prepares the template cell and two neighbour clones that measure spacing,
 * and subscribes to model and animation events. Model events (swap, cascade, double result, total
 * clear, turn end, instead-steps) queue steps and pauses into the anim handler; many steps finish
 * by sending an event named when they were queued. Falls and lightning count their running tweens
 * and send an end event when the last one finishes, with a timed fallback for falls. m_cells maps
 * each model coordinate to its view cell and must be kept in step as cells move.
 */
using SELSALIO.Slot.Match3;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common.Events;

namespace SELSALIO.Game.Match3
{
	/// <summary>
	/// Implements ILGVMatch3Field on top of EVRONIAObject; m_match3, m_cell and the effect
	/// templates must be assigned before initField runs, since it reads all of them.
	/// </summary>
	public class EVRONIAMatch3FieldCorner : EVRONIAObject, ILGVMatch3Field
	{
		public static float TIME_SWAP = 0.14f;
		/// <summary>
		/// Seconds per row of falling: a fall of 3 rows lasts 3 * 0.075 = 0.225 s, before the
		/// speed-up applied to long falls.
		/// </summary>
		public static float TIME_FALL_CELL = 0.075f;
		/// <summary>
		/// Seconds per unit of grid distance for a lightning bullet: a target at distance 5 is
		/// reached in 0.4 s, and its cell vanishes at 0.4 + 0.1 = 0.5 s.
		/// </summary>
		public static float TIME_LIGHTNING_CELL = 0.08f;

		/// <summary>
		/// Fallback spacing returned by cellWidth and cellHeight when the board or the neighbour
		/// clones do not exist yet.
		/// </summary>
		protected int m_cellWidth = 131;
		protected int m_cellHeight = 131;
		//  on view
		[SerializeField]
		protected float m_cellBetweenX = 1.0f;
		[SerializeField]
		protected float m_cellBetweenY = 1.0f;
		[SerializeField]
		protected Vector2 m_startBombInsteadSteps = new Vector2(-280f, 150f);

		/// <summary>
		/// Template cloned for every cell; its anchors mark column 0, row 0, and it stays hidden
		/// except while fillBoard clones from it.
		/// </summary>
		public Image m_cell = null;
		/// <summary>
		/// Hidden clone one column step to the right of the template; cellWidth reads the real
		/// spacing from it.
		/// </summary>
		protected Image m_cellNextX;
		/// <summary>
		/// Hidden clone one row step below the template; cellHeight reads the real spacing from it.
		/// </summary>
		protected Image m_cellNextY;
		/// <summary>
		/// Templates for the line, explosion and lightning-bullet effects; each effect is a fresh
		/// clone, and the templates stay inactive.
		/// </summary>
		public Image m_lineHor;
		public Image m_lineVert;
		public Image m_explosion;
		public Image m_bullet;

		//--- View fields
		[SerializeField]
		protected EVRONIAObject m_shadow = null;

		//--- Logiks fields
		private EVRONIAMatch3Cell[,] m_cells; // cells array
		private VELDETOMatch3Model m_model;
		private LGAMatch3 m_lgaMatch3; // Action game logic

		/// <summary>
		/// Optional; when null, click never applies a booster.
		/// </summary>
		public EVRONIAMatch3Boosters m_boosters = null;

		/// <summary>
		/// Ordered queue of animation steps and pauses fed by the model event handlers; several
		/// steps are queued with the name of the event this class sends when that step's animation
		/// ends.
		/// </summary>
		private EVRONIAAnimHandler m_animHandler;
		/// <summary>
		/// Mask on a parent object, switched off and on through maskEnable around the bomb flights.
		/// </summary>
		private Mask m_mask;

		/// <summary>
		/// Grid coordinates of the first and second clicked cells; swapCells writes them directly,
		/// and animSwap/animUnswap use them to index m_cells.
		/// </summary>
		private int m_firstX;
		private int m_firstY;
		private int m_secondX;
		private int m_secondY;
		/// <summary>
		/// Selection flags: no selection, first chosen, or both chosen, which triggers a swap.
		/// </summary>
		private bool m_isFirst;
		private bool m_isSecond;
		/// <summary>
		/// Finished moves of the two swapped cells in the current swap; reset to 0 by doSwapCells,
		/// and the second move ends the swap.
		/// </summary>
		private int m_nbSwaps;
		/// <summary>
		/// Fall tweens still running in the current cascade; shared by shifted and newly added
		/// cells so whichever finishes last ends the fall.
		/// </summary>
		private int m_countTweensFall;
		/// <summary>
		/// Lightning targets still to be reached; set to one per target cell when a lightning
		/// animation starts.
		/// </summary>
		private int m_countTweensLightning;
		/// <summary>
		/// Lightning targets within distance 2 of the source, reached by a direct bullet or a
		/// second hop from a far cell.
		/// </summary>
		private List<EVRONIAMatch3Cell> m_cellsNearLightning;
		/// <summary>
		/// Lightning targets hit by a direct bullet; index-aligned with the local bullets list
		/// while the animation is set up.
		/// </summary>
		private List<EVRONIAMatch3Cell> m_cellsFarLightning;
		/// <summary>
		/// Cells moved or created by the current fall, written back into m_cells only after every
		/// move has been computed.
		/// </summary>
		private List<EVRONIAMatch3Cell> m_cellsFall;
		/// <summary>
		/// Result of the latest fall, read by the animFallsTerminate fallback to name the fall-end
		/// event.
		/// </summary>
		private VELDETOMatch3CascadeResult m_lastResult;
		public LGWMatch3 m_match3;

		/// <summary>
		/// Running win of the turn: set to the model score when a swap arrives and raised by each
		/// animated combination, so pointsAdd can see when a bet threshold is crossed.
		/// </summary>
		protected float m_points;
		protected float m_doublewin;
		/// <summary>
		/// Upper bound for a fall, height + 1 rows: with 8 rows it is 9 * 0.075 = 0.675 s, after
		/// which the fall-end event is sent even if tweens have not reported.
		/// </summary>
		public float m_timeFallMax;
		/// <summary>
		/// Screen size seen last, compared by checkResize to detect a resize.
		/// </summary>
		protected int m_screenWidth;
		protected int m_screenHeight;

		void Awake()
		{
		}

		/// <summary>
		/// Builds or rebuilds the field; safe to call again, because it begins by retiring the old
		/// board and unsubscribing old handlers.
		/// </summary>
		public void initField()
		{
			// Runs first so a repeated init does not leave previous cells alive or register each
			// handler twice.
			clear();

			// The model and action logic come from the window, so m_match3 must be set beforehand.
			m_model = m_match3.model();
			m_lgaMatch3 = m_match3.lgaMatch3();

			m_animHandler = GetComponent<EVRONIAAnimHandler>();

			if (m_shadow)
			{
				m_shadow.hide();
			}
			// Searched on parents, so the mask may sit above this object in the hierarchy.
			m_mask = GetComponentInParent<Mask>();

			// Made active so its clones are copied in the active state; it is hidden again once
			// the neighbour clones exist.
			m_cell.gameObject.SetActive(true);

			// Indexed [x, y]: x is the column 0..width-1, y the row 0..height-1, with row 0 at the
			// top and rows growing downward.
			m_cells = new EVRONIAMatch3Cell[m_model.width(), m_model.height()];

			// recreate the sells aligning
			if (m_cellNextX != null)
			{
				Destroy(m_cellNextX);
			}
			// The X neighbour sits one m_cellBetweenX step to the right of the template; only the
			// distance between the two is used.
			m_cellNextX = Instantiate(m_cell, m_cell.transform.position, m_cell.transform.rotation, m_cell.transform.parent);
			m_cellNextX.rectTransform.anchorMin = new Vector2(m_cell.rectTransform.anchorMin.x + m_cellBetweenX, m_cell.rectTransform.anchorMin.y);
			m_cellNextX.rectTransform.anchorMax = new Vector2(m_cell.rectTransform.anchorMax.x + m_cellBetweenX, m_cell.rectTransform.anchorMax.y);
			m_cellNextX.rectTransform.anchoredPosition = new Vector2(0, 0);
			m_cellNextX.gameObject.SetActive(false);

			if (m_cellNextY != null)
			{
				Destroy(m_cellNextY);
			}
			// The Y neighbour sits one step below (anchors minus m_cellBetweenY), which is why
			// grid row numbers grow downward on screen.
			m_cellNextY = Instantiate(m_cell, m_cell.transform.position, m_cell.transform.rotation, m_cell.transform.parent);
			m_cellNextY.rectTransform.anchorMin = new Vector2(m_cell.rectTransform.anchorMin.x, m_cell.rectTransform.anchorMin.y - m_cellBetweenY);
			m_cellNextY.rectTransform.anchorMax = new Vector2(m_cell.rectTransform.anchorMax.x, m_cell.rectTransform.anchorMax.y - m_cellBetweenY);
			m_cellNextX.rectTransform.anchoredPosition = new Vector2(0, 0);
			m_cellNextY.gameObject.SetActive(false);

			m_cell.gameObject.SetActive(false);

			m_lineHor.gameObject.SetActive(false);
			m_lineVert.gameObject.SetActive(false);
			m_explosion.gameObject.SetActive(false);
			m_bullet.gameObject.SetActive(false);

			m_isFirst = false;
			m_isSecond = false;
			m_nbSwaps = 0;
			m_countTweensFall = 0;
			m_cellsFall = new List<EVRONIAMatch3Cell>();

			// Same bound that fillBoard computes; it depends only on the model height.
			m_timeFallMax = (m_model.height() + 1) * TIME_FALL_CELL;

			// Each subscription here has a matching unsubscribe in clear and in onRetire.
			eventSign("/event/m3/model/fill/board", onModelFillBoard);

			eventSign("/event/m3/eModelSwap", onModelSwap);
			eventSign("/event/m3/eModelCascadeResultFirst", onModelCascadeResultFirst);
			eventSign("/event/m3/eModelCascadeResult", onModelCascadeResult);
			eventSign("/event/m3/eModelDoubleResult", onModelDoubleResult);
			eventSign("/event/m3/eModelTotalClear", onModelTotalClear);
			eventSign("/event/m3/eModelTurnEnd", onModelTurnEnd);
			eventSign("/event/m3/eModelInsteadStepsResult", onModelInsteadStepsResult);

			eventSign("/event/m3/eAnimTurnEnd", onAnimTurnEnd);
			eventSign("/event/m3/eAnimChestTitle", onAnimChestTitle);
			eventSign("/event/m3/eAnimChestScore", onAnimChestScore);
			eventSign("/event/m3/eAnimChestEnd", onAnimChestEnd);
			eventSign("/event/m3/start/End", onStartEnd);

			// Starting size for checkResize, which re-arranges the board when it changes.
			m_screenWidth = Screen.width;
			m_screenHeight = Screen.height;

			StartCoroutine(checkResize());
		}

		/// <summary>
		/// The model asks for a full redraw, for example after it has filled a new board.
		/// </summary>
		protected void onModelFillBoard(LGEvent e)
		{
			fillBoard();
		}

		/// <summary>
		/// Retires every existing view cell and creates a new one for each model cell from its
		/// colour and feature, then resets the selection, the swap counter and the fall counter. It
		/// does nothing before initField has created m_cells. Each slot is overwritten, so no
		/// retired cell stays registered.
		/// </summary>
		protected void fillBoard()
		{
			if (m_cells == null)
				return;

			foreach (var cell in m_cells)
			{
				if (cell != null)
				{
					cell.retire(true);
				}
			}

			// The template is active only while the clones are made, then hidden again.
			m_cell.gameObject.SetActive(true);

			for (int y = 0; y < m_model.height(); y++)
			{
				for (int x = 0; x < m_model.width(); x++)
				{
					var cell = m_model.get(x, y);
					createAndSetCell(cell.color(), cell.feature(), x, y);
				}
			}

			m_cell.gameObject.SetActive(false);

			m_lineHor.gameObject.SetActive(false);
			m_lineVert.gameObject.SetActive(false);
			m_explosion.gameObject.SetActive(false);
			m_bullet.gameObject.SetActive(false);

			m_isFirst = false;
			m_isSecond = false;
			m_nbSwaps = 0;
			m_countTweensFall = 0;

			m_timeFallMax = (m_model.height() + 1) * TIME_FALL_CELL;

			if (m_shadow != null)
			{
				m_shadow.hide();
			}

		}

		/// <summary>
		/// Retires all view cells, forgets the grid, resets points, drops every event subscription
		/// and stops coroutines including checkResize. Until initField runs again, anything that
		/// indexes m_cells (getCell, normal, click) cannot be used.
		/// </summary>
		public void clear()
		{
			if (m_cells != null)
			{
				foreach (var cell in m_cells)
				{
					if (cell != null)
					{
						cell.retire(true);
					}
				}
			}

			m_cells = null;

			m_points = 0;

			eventUnsign("/event/m3/model/fill/board", onModelFillBoard);
			eventUnsign("/event/m3/eModelSwap", onModelSwap);
			eventUnsign("/event/m3/eModelCascadeResultFirst", onModelCascadeResultFirst);
			eventUnsign("/event/m3/eModelCascadeResult", onModelCascadeResult);
			eventUnsign("/event/m3/eModelDoubleResult", onModelDoubleResult);
			eventUnsign("/event/m3/eModelTotalClear", onModelTotalClear);
			eventUnsign("/event/m3/eModelTurnEnd", onModelTurnEnd);
			eventUnsign("/event/m3/eModelInsteadStepsResult", onModelInsteadStepsResult);

			eventUnsign("/event/m3/eAnimTurnEnd", onAnimTurnEnd);
			eventUnsign("/event/m3/eAnimChestTitle", onAnimChestTitle);
			eventUnsign("/event/m3/eAnimChestScore", onAnimChestScore);
			eventUnsign("/event/m3/eAnimChestEnd", onAnimChestEnd);
			eventUnsign("/event/m3/start/End", onStartEnd);

			StopAllCoroutines();
		}

		/// <summary>
		/// Drops the same subscriptions when the object itself is retired, so model events no
		/// longer reach a field that is gone.
		/// </summary>
		protected override void onRetire()
		{
			eventUnsign("/event/m3/model/fill/board", onModelFillBoard);
			eventUnsign("/event/m3/eModelSwap", onModelSwap);
			eventUnsign("/event/m3/eModelCascadeResultFirst", onModelCascadeResultFirst);
			eventUnsign("/event/m3/eModelCascadeResult", onModelCascadeResult);
			eventUnsign("/event/m3/eModelDoubleResult", onModelDoubleResult);
			eventUnsign("/event/m3/eModelTotalClear", onModelTotalClear);
			eventUnsign("/event/m3/eModelTurnEnd", onModelTurnEnd);
			eventUnsign("/event/m3/eModelInsteadStepsResult", onModelInsteadStepsResult);

			eventUnsign("/event/m3/eAnimTurnEnd", onAnimTurnEnd);
			eventUnsign("/event/m3/eAnimChestTitle", onAnimChestTitle);
			eventUnsign("/event/m3/eAnimChestScore", onAnimChestScore);
			eventUnsign("/event/m3/eAnimChestEnd", onAnimChestEnd);
			eventUnsign("/event/m3/start/End", onStartEnd);

			base.onRetire();
		}

		/// <summary>
		/// Polls the screen size every second frame and re-anchors the board only when width or
		/// height changed; it runs until clear stops all coroutines.
		/// </summary>
		protected IEnumerator checkResize()
		{
			while (true)
			{
				yield return null;
				yield return null;
				if (m_screenWidth == Screen.width)
				{
					if (m_screenHeight == Screen.height)
					{
						continue;
					}
				}

				m_screenWidth = Screen.width;
				m_screenHeight = Screen.height;
				
				arrangeBoard();
			}
		}

		/// <summary>
		/// Re-anchors every cell from its grid index: anchors = template anchors + (m_cellBetweenX
		/// * x, -m_cellBetweenY * y), so with default spacing the cell at x = 2, y = 1 is shifted
		/// by (+2, -1). Resetting anchoredPosition drops any tween offset, so each cell lands
		/// exactly on its slot.
		/// </summary>
		protected void arrangeBoard()
		{
			Debug.LogWarning("arrangeBoard");

			for (int y = 0; y < m_model.height(); y++)
			{
				for (int x = 0; x < m_model.width(); x++)
				{
					var cell = m_cells[x, y];
					if (cell == null)
						continue;

					var rect = cell.transform as RectTransform;
					if (rect == null)
						continue;

					rect.anchorMin = new Vector2(m_cell.rectTransform.anchorMin.x + m_cellBetweenX * x, m_cell.rectTransform.anchorMin.y - m_cellBetweenY * y);
					rect.anchorMax = new Vector2(m_cell.rectTransform.anchorMax.x + m_cellBetweenX * x, m_cell.rectTransform.anchorMax.y - m_cellBetweenY * y);
					rect.anchoredPosition = new Vector2(0, 0);
				}
			}
		}

		/// <summary>
		/// Switches both the Mask and the Image it clips with; without a parent mask it does
		/// nothing.
		/// </summary>
		public void maskEnable(bool en)
		{
			if (m_mask == null)
				return;

			m_mask.enabled = en;
			m_mask.GetComponent<Image>().enabled = en;
		}

		public LGWMatch3 match3Window()
		{
			return m_match3;
		}

		/// <summary>
		/// Once the board exists, the spacing is the local x distance from the template to its X
		/// neighbour, so it follows the real layout after anchors or screen size change; before
		/// that it is the fixed 131.
		/// </summary>
		public float cellWidth()
		{
			if ((m_cells != null) && (m_cells.Length > 0))
			{
				if ((m_cell != null) && (m_cellNextX != null))
				{
					return m_cellNextX.transform.localPosition.x - m_cell.transform.localPosition.x;
				}
			}

			return m_cellWidth;
		}

		// distance between the cells depending on current offset
		public float cellHeight()
		{
			if ((m_cells != null) && (m_cells.Length > 0))
			{
				if ((m_cell != null) && (m_cellNextY != null))
				{
					// Template minus the lower neighbour gives a positive spacing, because rows
					// lie at decreasing local y.
					return m_cell.transform.localPosition.y - m_cellNextY.transform.localPosition.y;
				}
			}

			return m_cellHeight;
		}

		/// <summary>
		/// No bounds check: callers must pass coordinates inside the board, and the slot may be
		/// null.
		/// </summary>
		public EVRONIAMatch3Cell getCell(int x, int y)
		{
			return m_cells[x, y];
		}

		/// <summary>
		/// Updates the cell's own grid position and the registry together; any cell previously in
		/// that slot is neither retired nor moved.
		/// </summary>
		public void setCell(EVRONIAMatch3Cell cell, int x, int y)
		{
			cell.setPosition(x, y);
			m_cells[x, y] = cell;
		}

		/// <summary>
		/// Clone placed at a grid slot through its anchors but not registered in m_cells. posY may
		/// be negative: addAndDown creates new cells above row 0 so they can fall in.
		/// </summary>
		public EVRONIAMatch3Cell createCell(int color, int feature, int posX, int posY)
		{
			// create new cell
			Image newImg = Instantiate(m_cell, m_cell.transform.position, m_cell.transform.rotation, m_cell.transform.parent);
			newImg.rectTransform.anchorMin = new Vector2(m_cell.rectTransform.anchorMin.x + m_cellBetweenX * posX, m_cell.rectTransform.anchorMin.y - m_cellBetweenY * posY);
			newImg.rectTransform.anchorMax = new Vector2(m_cell.rectTransform.anchorMax.x + m_cellBetweenX * posX, m_cell.rectTransform.anchorMax.y - m_cellBetweenY * posY);
			newImg.rectTransform.anchoredPosition = new Vector2(0, 0);

			EVRONIAMatch3Cell script = newImg.GetComponent<EVRONIAMatch3Cell>();
			script.setContent(color, feature);

			script.gameObject.SetActive(true);

			return script;
		}

		/// <summary>
		/// Same placement as createCell, then registers the cell, overwriting any occupant of the
		/// slot without retiring it.
		/// </summary>
		public EVRONIAMatch3Cell createAndSetCell(int color, int feature, int x, int y)
		{
			// create new cell
			Image newImg = Instantiate(m_cell, m_cell.transform.position, m_cell.transform.rotation, m_cell.transform.parent);
			newImg.rectTransform.anchorMin = new Vector2(m_cell.rectTransform.anchorMin.x + m_cellBetweenX * x, m_cell.rectTransform.anchorMin.y - m_cellBetweenY * y);
			newImg.rectTransform.anchorMax = new Vector2(m_cell.rectTransform.anchorMax.x + m_cellBetweenX * x, m_cell.rectTransform.anchorMax.y - m_cellBetweenY * y);
			newImg.rectTransform.anchoredPosition = new Vector2(0, 0);

			EVRONIAMatch3Cell script = newImg.GetComponent<EVRONIAMatch3Cell>();
			script.setContent(color, feature);

			script.gameObject.SetActive(true);

			script.setPosition(x, y);
			m_cells[x, y] = script;

			return script;
		}

		/// <summary>
		/// Rebuilds a cell in its own slot from the next colour and feature it stores, used once a
		/// cell holding a new feature has vanished.
		/// </summary>
		public EVRONIAMatch3Cell createNextCell(EVRONIAMatch3Cell cell)
		{
			return createAndSetCell(cell.colorNext(), cell.featureNext(), cell.posX(), cell.posY());
		}


		/// <summary>
		/// Handles a tap at grid x, y, only while the state machine is waiting. An active booster
		/// acts at once: 1 deletes the model cell, and 2, 3 and 4 turn the cell into a horizontal
		/// line, bomb or lightning while keeping its colour; chest and freezing cells refuse
		/// boosters. Any other positive booster value goes on to the two-click selection, where
		/// booster 5 allows a swap with any cell rather than only a neighbour.
		/// </summary>
		public void click(int x, int y)
		{
			if (!MState.isWait())
			{
				return;
			}

			var mc = m_model.get(x, y);
			int booster = 0;

			if (m_boosters != null)
			{
				booster = m_boosters.toggleOn();
				// A positive number selects a booster; zero leaves the tap to the normal selection
				// below.
				if (booster > 0)
				{
					if(mc.isFeatureChest() || mc.isFeatureFreezing())
					{
						return;
					}

					var cell = m_cells[x, y];
					normal();
					if (booster == 1)
					{
						// Moves to swap state before the model deletes the cell, so further taps
						// are ignored until the state returns to wait.
						MState.swapSet();

						m_model.cellDel(x, y);

						m_boosters.boosterUse(booster);
						return;
					}
					else if (booster == 2)
					{
						// Model and view are changed together so they agree; no swap follows and
						// the state stays waiting.
						m_model.setCell(x, y, cell.color(), (int)VELDETOMatch3Cell.FEATURE.HorLine);
						cell.setContent(cell.color(), (int)VELDETOMatch3Cell.FEATURE.HorLine);

						m_boosters.boosterUse(booster);
						return;
					}
					else if (booster == 3)
					{
						m_model.setCell(x, y, cell.color(), (int)VELDETOMatch3Cell.FEATURE.Bomb);
						cell.setContent(cell.color(), (int)VELDETOMatch3Cell.FEATURE.Bomb);

						m_boosters.boosterUse(booster);
						return;
					}
					else if (booster == 4)
					{
						m_model.setCell(x, y, cell.color(), (int)VELDETOMatch3Cell.FEATURE.Lightning);
						cell.setContent(cell.color(), (int)VELDETOMatch3Cell.FEATURE.Lightning);

						m_boosters.boosterUse(booster);
						return;
					}
				}
			}

			if (!m_isFirst)
			{
				// Frozen cells cannot be picked as the first cell of a swap.
				if(mc.isFeatureFreezing())
				{
					return;
				}

				m_isFirst = true;
				m_isSecond = false;
				normal();

				m_firstX = x;
				m_firstY = y;
				m_cells[x, y].select(true);
			}
			else if (m_isFirst && (!m_isSecond))
			{
				if(mc.isFeatureFreezing())
				{
					return;
				}

				m_isSecond = true;
				m_secondX = x;
				m_secondY = y;

				// Tapping the selected cell again cancels the selection.
				if ((m_secondX == m_firstX) && (m_secondY == m_firstY))
				{
					m_cells[x, y].normal();
					m_isFirst = false;
					m_isSecond = false;

					return;
				}

				if (booster == 5)
				{
					// The model is told about the far swap before doSwapCells asks it to swap the
					// pair.
					m_model.setBoosterSwapFar(true);

					doSwapCells();

					if (m_boosters != null)
					{
						m_boosters.boosterUse(booster);
					}
				}
				else if (m_model.isNeighbours(m_firstX, m_firstY, m_secondX, m_secondY))
				{
					doSwapCells();
				}
				else
				{
					// A second tap on a non-adjacent cell without booster 5 makes that cell the
					// new first selection.
					m_isFirst = true;
					m_isSecond = false;
					normal();

					m_firstX = x;
					m_firstY = y;
					m_cells[x, y].select(true);
				}
			}  // end if ... swap two cells
		}  // end click()

		/// <summary>
		/// Clears the highlight of every view cell; every slot must hold a cell, as it does after
		/// fillBoard.
		/// </summary>
		public void normal()
		{
			for (int y = 0; y < m_model.height(); y++)
			{
				for (int x = 0; x < m_model.width(); x++)
				{
					m_cells[x, y].normal();
				}
			}
		}

		/// <summary>
		/// Swap started by code rather than taps; any coordinate outside the board aborts, e.g. (0,
		/// 0, -1, 0) returns without changes.
		/// </summary>
		public void swapCells(int fx, int fy, int sx, int sy)
		{
			if ((fx < 0) || (fy < 0) || (sx < 0) || (sy < 0))
			{
				return;
			}
			if ((fx >= m_model.width()) || (sx >= m_model.width()) || (fy >= m_model.height()) || (sy >= m_model.height()))
			{
				return;
			}

			m_firstX = fx;
			m_firstY = fy;
			m_secondX = sx;
			m_secondY = sy;

			doSwapCells();
		}

		/// <summary>
		/// Enters swap state, clears the selection, empties the animation queue and resets the swap
		/// counter, then either bounces the pair back or lets the model try the swap. If the model
		/// rejects it (returns false), the two cells are animated back to their slots.
		/// </summary>
		protected void doSwapCells()
		{
			MState.swapSet();

			m_isFirst = false;
			m_isSecond = false;

			m_animHandler.clear();
			m_nbSwaps = 0;

			normal();
			// HACK 30.01.18
			if (m_lgaMatch3.isOneStep() && m_lgaMatch3.isMoneyLessBet())
			{
				// With one step left and money below the bet, the model is never asked; the cells
				// only bounce back, and nbSwapIncrement later reports the low money.
				animUnswap();
				return;
			}

			// when balls are swapped, the model check combinations of balls, if there are not combinations,
			// the balls should be unswapped
			if (!m_model.swapBallsWithDifficulty(m_firstX, m_firstY, m_secondX, m_secondY))
			{
				// animation of move balls on their positions
				animUnswap();
			}
		}

		/// <summary>
		/// Plays the unswap sound and starts the return tweens of both cells; the pair in
		/// m_firstX/Y and m_secondX/Y must still be valid.
		/// </summary>
		protected void animUnswap()
		{
			m_match3.m_sounds.playUnswap();

			var f = m_cells[m_firstX, m_firstY];
			var s = m_cells[m_secondX, m_secondY];

			f.unswapTo(s.posX(), s.posY());
			s.unswapTo(f.posX(), f.posY());
		}

		/// <summary>
		/// Same as animUnswap for a real swap; it runs as a queued step from onModelSwap, and its
		/// end is marked by eSwapEnd.
		/// </summary>
		protected void animSwap()
		{
			m_match3.m_sounds.playSwap();

			var f = m_cells[m_firstX, m_firstY];
			var s = m_cells[m_secondX, m_secondY];

			f.swapTo(s.posX(), s.posY());
			s.swapTo(f.posX(), f.posY());
		}

		/// <summary>
		/// Counts finished moves of the two swapped cells; the second ends the swap. After an
		/// unswap the state returns to wait, and in the one-step, low-money case moneyLessBet is
		/// sent. After a real swap eSwapEnd is sent, the event the animSwap step was queued with.
		/// Example: the first call sets 1 and does nothing, the second sets 2 and fires.
		/// </summary>
		public void nbSwapIncrement(bool unswap=false)
		{
			if (unswap)
			{
				m_nbSwaps++;

				if (m_nbSwaps >= 2)
				{
					MState.waitSet();

					if(m_lgaMatch3.isOneStep() && m_lgaMatch3.isMoneyLessBet())
					{
						eventSend("/event/m3/moneyLessBet");
					}
				}

				return;
			}

			m_nbSwaps++;
			if (m_nbSwaps >= 2)
			{
				eventSend("/event/m3/eSwapEnd");
			}
		}

		public int nbSwaps()
		{
			return m_nbSwaps;
		}

		protected void onModelSwap(LGEvent e)
		{
			// Points for this turn start from the model's current score, so pointsAdd measures the
			// crossing of the bet from there.
			m_points = m_model.score();

			VELDETOMatch3CascadeResult result = e.m_data as VELDETOMatch3CascadeResult;

			// A booster deletion has no pair of cells to move, so only the combinations are
			// queued.
			if (!m_model.isCellDel())
			{
				m_animHandler.add(animSwap, null, "/event/m3/eSwapEnd");
			}

			animCombsAdd(result);
		}

		/// <summary>
		/// Queues only the refill; unlike onModelCascadeResult it adds no combination animations.
		/// </summary>
		protected void onModelCascadeResultFirst(LGEvent e)
		{
			VELDETOMatch3CascadeResult result = e.m_data as VELDETOMatch3CascadeResult;

			Debug.Log("onModelCascadeResultFirst level="+result.level());
			animFallsAdd(result);
		}

		/// <summary>
		/// Later cascade levels: combinations of the level first, then the fall that refills the
		/// board.
		/// </summary>
		protected void onModelCascadeResult(LGEvent e)
		{
			VELDETOMatch3CascadeResult result = e.m_data as VELDETOMatch3CascadeResult;

			animCombsAdd(result);
			animFallsAdd(result);
		}

		/// <summary>
		/// Double result sequence: feature cells pulse, a 2.2 s pause, the combinations in double
		/// order, then a fall with no new cells that ends on the fall-end event of this level.
		/// </summary>
		protected void onModelDoubleResult(LGEvent e)
		{
			VELDETOMatch3CascadeResult result = e.m_data as VELDETOMatch3CascadeResult;

			m_animHandler.add(animDoubleResultStart, result);

			m_animHandler.pause(2200);

			animCombsAddDouble(result);

			m_animHandler.add(animFallsDouble, result, "/event/m3/eAnimCascadeFallEnd_" + result.level());
		}

		protected void onModelTotalClear(LGEvent e)
		{
			// The score arrives as a boxed int and is passed on unchanged to animTotalClear.
			int score = (int)e.m_data;

			m_animHandler.add(animTotalClear, score);
			m_animHandler.pause(2800);
		}

		protected void animTotalClear(int score)
		{
			eventSend("/event/m3/eAnimTotalClear", score);
		}

		protected void onModelTurnEnd(LGEvent e)
		{
			// Queued behind everything already queued, so the turn ends only after all cascade
			// animations.
			m_animHandler.add(animTurnEnd);
		}

		/// <summary>
		/// Adds combination score * model price to the running points and inserts a 1.4 s pause
		/// once, when the total first reaches the bet (twice the bet with super game). Example: bet
		/// 10, points 8, delta 3 gives 11 and a pause; the next combination starts from 11 and adds
		/// none. The pause lands right after the step just queued for this combination.
		/// </summary>
		protected void pointsAdd(VELDETOMatch3Combination comb)
		{
			float delta = comb.score() * m_model.price();

			var oldPoints = m_points;
			m_points += delta;

			if (m_lgaMatch3.isSupportSuperGame())
			{
				if ((m_points >= m_lgaMatch3.bet() * 2) && (oldPoints < m_lgaMatch3.bet() * 2))
				{
					m_animHandler.pause(1400);
				}
			}
			else
			{
				if ((m_points >= m_lgaMatch3.bet()) && (oldPoints < m_lgaMatch3.bet()))
				{
					m_animHandler.pause(1400);
				}
			}
		}

		// Anim add
		protected void animCombsAdd(VELDETOMatch3CascadeResult result)
		{
			// Queues a cascade start, a 200 ms pause on levels above 1, then the combinations
			// grouped by type in a fixed order: lightning, plain, lines, bombs, each group
			// scanning the full list in its order. Lightning, line and bomb steps end on their own
			// events; plain ones get a fixed 400 ms pause. Combinations of any other type get
			// neither animation nor points.
			m_animHandler.add(animCascadeStart, result);

			if (result.level() > 1)
			{
				m_animHandler.pause(200);
			}

			VELDETOMatch3Combination comb = null;

			//LIGHTNING
			for (int c = 0; c < result.combinations().Count; c++)
			{
				comb = result.combinations()[c];
				if(comb.isTypeLightning())
				{
					m_animHandler.add(animCombLightning, comb, "/event/m3/eAnimLightningEnd");
					pointsAdd(comb);
				}
			}
			//TYPE 1
			for (int c = 0; c < result.combinations().Count; c++)
			{
				comb = result.combinations()[c];
				if(comb.isType1())
				{
					m_animHandler.add(animCombType1, comb);
					m_animHandler.pause(400);

					pointsAdd(comb);
				}
			}
			//LINES
			for (int c = 0; c < result.combinations().Count; c++)
			{
				comb = result.combinations()[c];
				if ((comb.isTypeHorLine()) || (comb.isTypeVertLine()))
				{
					m_animHandler.add(animCombLine, comb, "/event/m3/eAnimLineEnd_" + comb.id());
					pointsAdd(comb);
				}
			}
			//BOMBS
			for (int c = 0; c < result.combinations().Count; c++)
			{
				comb = result.combinations()[c];
				if (comb.isTypeBomb())
				{
					m_animHandler.add(animCombBomb, comb, "/event/m3/eAnimExplosionEnd_" + comb.id());
					pointsAdd(comb);
				}
			}
		}

		// Anim add
		protected void animCombsAddDouble(VELDETOMatch3CascadeResult result)
		{
			// Double-result order differs from animCombsAdd: lines, then bombs, then lightning
			// with 500 ms before each lightning and 500 ms at the end; plain combinations are not
			// animated here.
			m_animHandler.add(animCascadeStart, result);

			if (result.level() > 1)
			{
				m_animHandler.pause(200);
			}

			VELDETOMatch3Combination comb = null;
			//LINES
			for (int c = 0; c < result.combinations().Count; c++)
			{
				comb = result.combinations()[c];
				if ((comb.isTypeHorLine()) || (comb.isTypeVertLine()))
				{
					m_animHandler.add(animCombLine, comb, "/event/m3/eAnimLineEnd_" + comb.id());
					pointsAdd(comb);
				}
			}
			//BOMBS
			for (int c = 0; c < result.combinations().Count; c++)
			{
				comb = result.combinations()[c];
				if (comb.isTypeBomb())
				{
					m_animHandler.add(animCombBomb, comb, "/event/m3/eAnimExplosionEnd_" + comb.id());
					pointsAdd(comb);
				}
			}
			//LIGHTNING
			for (int c = 0; c < result.combinations().Count; c++)
			{
				comb = result.combinations()[c];
				if(comb.isTypeLightning())
				{
					m_animHandler.pause(500);
					m_animHandler.add(animCombLightning, comb, "/event/m3/eAnimLightningEnd");
					pointsAdd(comb);
				}
			}

			m_animHandler.pause(500);
		}

		/// <summary>
		/// A result without a fill board queues no fall.
		/// </summary>
		protected void animFallsAdd(VELDETOMatch3CascadeResult result)
		{
			if (result.boardFill() != null)
			{
				m_animHandler.add(animFalls, result, "/event/m3/eAnimCascadeFallEnd_" + result.level());
			}
		}

		/// <summary>
		/// Takes object because the anim handler passes the queued argument untyped.
		/// </summary>
		protected void animCascadeStart(object res)
		{
			VELDETOMatch3CascadeResult result = res as VELDETOMatch3CascadeResult;
			eventSend("/event/m3/eAnimCascadeStart", result);
		}

		/// <summary>
		/// Also pulses every cell that holds a feature.
		/// </summary>
		protected void animDoubleResultStart(object res)
		{
			VELDETOMatch3CascadeResult result = res as VELDETOMatch3CascadeResult;
			eventSend("/event/m3/eAnimDoubleResultStart", result);

			animCellsWithFeature();
		}

		/// <summary>
		/// Moves existing cells down into gaps, spawns new cells above the board, picks the sound
		/// from the tallest column of new cells (3 or fewer short, more long), then registers moved
		/// cells. Registration waits until all moves are computed because shiftEmptiness reads
		/// cells from m_cells row by row, and writing a moved cell into its new slot early would
		/// overwrite a cell not yet moved. The timed fallback sends the fall-end event if no tween
		/// reports.
		/// </summary>
		protected void animFalls(object res)
		{
			VELDETOMatch3CascadeResult result = res as VELDETOMatch3CascadeResult;

			m_countTweensFall = 0;
			m_cellsFall.Clear();

			shiftEmptiness(result);

			if(fillEmptiness(result) <= 3)
			{
				m_match3.m_sounds.playFall();
			}
			else
			{
				m_match3.m_sounds.playFallLong();
			}

			for (int i = 0; i < m_cellsFall.Count; i++)
			{
				var cell = m_cellsFall[i];
				setCell(cell, cell.posX(), cell.posY());
			}

			m_lastResult = result;
			Invoke("animFallsTerminate", m_timeFallMax);
		}

		/// <summary>
		/// Like animFalls but only shifts existing cells and never spawns new ones, with the short
		/// fall sound.
		/// </summary>
		protected void animFallsDouble(object res)
		{
			VELDETOMatch3CascadeResult result = res as VELDETOMatch3CascadeResult;

			m_countTweensFall = 0;
			m_cellsFall.Clear();

			shiftEmptiness(result);

			m_match3.m_sounds.playFall();

			for (int i = 0; i < m_cellsFall.Count; i++)
			{
				var cell = m_cellsFall[i];
				setCell(cell, cell.posX(), cell.posY());
			}

			m_lastResult = result;
			Invoke("animFallsTerminate", m_timeFallMax);
		}

		/// <summary>
		/// Timed fallback, called by name through Invoke, so renaming it breaks the Invoke and
		/// CancelInvoke calls; onShift and onAddAndDown cancel it when the last tween finishes
		/// first.
		/// </summary>
		protected void animFallsTerminate()
		{
			m_countTweensFall = 0;
			eventSend("/event/m3/eAnimCascadeFallEnd_" + m_lastResult.level());
		}

		/// <summary>
		/// Pulses each view cell that holds a feature; empty slots are skipped.
		/// </summary>
		protected void animCellsWithFeature()
		{
			for (int y = 0; y < m_model.height(); y++)
			{
				for (int x = 0; x < m_model.width(); x++)
				{
					var cell = getCell(x, y);
					if (cell == null)
						continue;
					if (cell.isFeature())
					{
						cell.scaleAnim(4);
					}
				}
			}
		}

		/// <summary>
		/// For every non-empty cell, the shift is the number of empty cells below it in its column.
		/// Example, a column from top to bottom [A, empty, B, empty]: A shifts 2 to row 2, B shifts
		/// 1 to row 3.
		/// </summary>
		protected void shiftEmptiness(VELDETOMatch3CascadeResult result)
		{
			var boardEmptiness = result.boardEmptiness();

			for (int x = 0; x < boardEmptiness.width(); x++)
			{
				for (int y = 0; y < boardEmptiness.height(); y++)
				{
					if (boardEmptiness.empty(x, y))
						continue;

					int shift = 0;

					for (int underY = y + 1; underY < boardEmptiness.height(); underY++)
					{
						if (boardEmptiness.empty(x, underY))
						{
							shift++;
						}
					}

					if (shift > 0)
					{
						downShiftOneCell(result, x, y, shift);
					}
				}
			}
		}

		/// <summary>
		/// Fall time is TIME_FALL_CELL * shift, divided by 1.5 above 5 rows: shift 2 takes 0.15 s,
		/// shift 6 takes 0.3 s. The object moves down shift * cellHeight, its grid position is
		/// updated at once, and the registry update waits for animFalls. The result is kept as
		/// context so onShift can name the level.
		/// </summary>
		protected void downShiftOneCell(VELDETOMatch3CascadeResult result, int x, int y, int shift)
		{
			var cell = getCell(x, y);

			cell.bringToFront();
			var mc = cell.obj();

			float coeff_shift = (shift > 5) ? 1.5f : 1.0f;
			float time = TIME_FALL_CELL * shift / coeff_shift;

			m_countTweensFall++;

			mc.onMoveEnd = onShift;
			mc.context(result);
			mc.moveTo(mc.x(), mc.y() - shift * cellHeight(), time);

			cell.setPosition(x, y + shift);

			m_cellsFall.Add(cell);
		}

		/// <summary>
		/// Shares the counter with onAddAndDown; when it reaches zero the fallback is cancelled and
		/// the fall-end event of this level is sent.
		/// </summary>
		protected void onShift(MonoBehaviour ob)
		{
			m_countTweensFall--;

			if (m_countTweensFall == 0)
			{
				var result = (ob as EVRONIAObject).context() as VELDETOMatch3CascadeResult;

				CancelInvoke("animFallsTerminate");
				eventSend("/event/m3/eAnimCascadeFallEnd_" + result.level());
			}
		}

		/// <summary>
		/// Counts unoccupied cells per column of the emptiness board, refills each column with that
		/// many new cells and returns the largest count. Example: counts 0, 2 and 4 give 4, so
		/// animFalls plays the long sound.
		/// </summary>
		protected int fillEmptiness(VELDETOMatch3CascadeResult result)
		{
			var board = result.boardEmptiness();

			int max_add = 0;

			for (int x = 0; x < board.width(); x++)
			{
				int count = 0;
				for (int y = 0; y < board.height(); y++)
				{
					if (!board.occupied(x, y))
					{
						count++;
					}
				}

				if (count > 0)
				{
					if (count > max_add)
					{
						max_add = count;
					}

					addAndDown(result, x, count);
				}
			}

			return max_add;
		}

		/// <summary>
		/// Takes the first count rows of column x on the fill board and creates each new cell at
		/// row i - count, above the board: with count 3 they start at rows -3, -2, -1. Each moves
		/// to local y = -i * cellHeight, its target row, in a time based on count alone, so all new
		/// cells of a column move for the same duration.
		/// </summary>
		protected void addAndDown(VELDETOMatch3CascadeResult result, int x, int count)
		{
			var board = result.boardFill();

			for (int i = 0; i < count; i++)
			{
				var mc = board.get(x, i);
				var cell = createCell(mc.color(), mc.feature(), x, i - count);
				var ob = cell.obj();

				float coeff_shift = (count > 5) ? 1.5f : 1.0f;
				float time = TIME_FALL_CELL * count / coeff_shift;

				m_countTweensFall++;

				ob.context(result);
				ob.onMoveEnd = onAddAndDown;
				ob.moveTo(ob.x(), -i * cellHeight(), time);

				cell.setPosition(x, i);

				m_cellsFall.Add(cell);
			}

		}

		/// <summary>
		/// Same as onShift, plus the fall-end sound when the last tween finishes.
		/// </summary>
		protected void onAddAndDown(MonoBehaviour ob)
		{
			m_countTweensFall--;
			if (m_countTweensFall == 0)
			{
				m_match3.m_sounds.playFallEnd();

				var result = (ob as EVRONIAObject).context() as VELDETOMatch3CascadeResult;

				CancelInvoke("animFallsTerminate");
				eventSend("/event/m3/eAnimCascadeFallEnd_" + result.level());
			}
		}



		// Anim combination
		protected void animCombType1(object combination)
		{
			// Coordinates are linear, y * width + x: with width 7, coord 16 gives y = 2, x = 2.
			// Where the emptiness board still holds a feature, the cell vanishes and is rebuilt
			// with it; frozen cells and cells without a feature at the start vanish; cells that
			// started with another feature are left for their own animation.
			VELDETOMatch3Combination comb = combination as VELDETOMatch3Combination;
			eventSend("/event/m3/eAnimCombStart", comb);

			VELDETOMatch3CascadeResult result = comb.cascadeResult();
			VELDETOMatch3Board boardStart = result.boardStart();
			VELDETOMatch3Board boardEmptiness = result.boardEmptiness();
			{
				for (int j = 0; j < comb.count(); j++)
				{
					int coord = comb.coord(j);
					int y = coord / m_model.width();
					int x = coord % m_model.width();

					var cell = getCell(x, y);

					var mc_start = boardStart.get(x, y);

					var mc = boardEmptiness.get(x, y);

					if ((mc.isFeature()))
					{
						var color = mc.color();
						var feature = mc.feature();
						var xx = x;
						var yy = y;

						cell.setNext(color, feature, xx, yy);
						cell.onDestroy = onDisappearCellWithFeature;

						cell.disappear();
					}
					else if ((mc_start.isFeatureFreezing()))
					{
						cell.disappear();
					}
					else if (!mc_start.isFeature())
					{
						cell.disappear();
					}
				}
			}

		}

		/// <summary>
		/// Called when a cell vanishes; rebuilds it in place with the next colour and feature it
		/// stores.
		/// </summary>
		protected void onDisappearCellWithFeature(MonoBehaviour ob)
		{
			var cell = ob as EVRONIAMatch3Cell;
			createNextCell(cell);
		}

		/// <summary>
		/// Cells that still hold a feature take it on directly, except during the instead-steps
		/// phase; other cells vanish unless they are bombs, or lightning in a double combination.
		/// The line effect uses the row or column of the last coordinate processed.
		/// </summary>
		protected void animCombLine(object combination)
		{
			VELDETOMatch3Combination comb = combination as VELDETOMatch3Combination;
			eventSend("/event/m3/eAnimCombStart", comb);

			VELDETOMatch3Board boardEmptiness = comb.cascadeResult().boardEmptiness();
			{
				int x = 0;
				int y = 0;

				for (int j = 0; j < comb.count(); j++)
				{
					int coord = comb.coord(j);
					y = coord / m_model.width();
					x = coord % m_model.width();

					var cell = getCell(x, y);

					var mc = boardEmptiness.get(x, y);

					if ((mc.isFeature()) && !m_model.isInsteadSteps())
					{
						cell.setContent(mc.color(), mc.feature());
					}
					else if(!cell.isFeatureBomb())
					{
						if((!cell.isFeatureLightning()) || (!comb.isDouble()))
						{
							cell.disappear();
						}
					}
				}

				if(comb.isTypeHorLine())
				{
					animHorLine(y, comb);
				}
				else if(comb.isTypeVertLine())
				{
					animVertLine(x, comb);
				}
			}
		}

		/// <summary>
		/// Clone shifted down y rows; the combination is stored as its context so onLineDestroy can
		/// send the end event named by that combination's id.
		/// </summary>
		protected void animHorLine(int y, VELDETOMatch3Combination comb)
		{
			Image anim = Instantiate(m_lineHor, m_lineHor.transform.position, m_lineHor.transform.rotation, m_lineHor.transform.parent);
			anim.rectTransform.anchorMin = new Vector2(anim.rectTransform.anchorMin.x, anim.rectTransform.anchorMin.y - m_cellBetweenY * y);
			anim.rectTransform.anchorMax = new Vector2(anim.rectTransform.anchorMax.x, anim.rectTransform.anchorMax.y - m_cellBetweenY * y);

			anim.gameObject.SetActive(true);

			EVRONIAMatch3Line logik = anim.GetComponent<EVRONIAMatch3Line>();
			logik.context(comb);
			logik.onDestroy = onLineDestroy;

			anim.GetComponent<Animator>().Play("hor");
		}

		/// <summary>
		/// Clone shifted right x columns; otherwise the same as animHorLine.
		/// </summary>
		protected void animVertLine(int x, VELDETOMatch3Combination comb)
		{
			Image anim = Instantiate(m_lineVert, m_lineVert.transform.position, m_lineVert.transform.rotation, m_lineVert.transform.parent);
			anim.rectTransform.anchorMin = new Vector2(anim.rectTransform.anchorMin.x + m_cellBetweenX * x, anim.rectTransform.anchorMin.y);
			anim.rectTransform.anchorMax = new Vector2(anim.rectTransform.anchorMax.x + m_cellBetweenX * x, anim.rectTransform.anchorMax.y);

			anim.gameObject.SetActive(true);

			EVRONIAMatch3Line logik = anim.GetComponent<EVRONIAMatch3Line>();
			logik.context(comb);
			logik.onDestroy = onLineDestroy;

			anim.GetComponent<Animator>().Play("vert");
		}

		/// <summary>
		/// The id in the event name lets only the queued step for this line end.
		/// </summary>
		protected void onLineDestroy(MonoBehaviour ob)
		{
			var comb = (ob as EVRONIAObject).context() as VELDETOMatch3Combination;
			eventSend("/event/m3/eAnimLineEnd_" + comb.id());
		}

		/// <summary>
		/// Cells that did not start as a bomb or chest vanish, except lightning in a double
		/// combination; then the cell at the first coordinate always vanishes and the explosion is
		/// placed there.
		/// </summary>
		protected void animCombBomb(object combination)
		{
			VELDETOMatch3Combination comb = combination as VELDETOMatch3Combination;
			eventSend("/event/m3/eAnimCombStart", comb);

			int posX = 0;
			int posY = 0;
			EVRONIAMatch3Cell cell = null;
			VELDETOMatch3Cell cellMStart = null;
			VELDETOMatch3CascadeResult result = comb.cascadeResult();
			for (int j = 0; j < comb.count(); j++)
			{
				int coord = comb.coord(j);
				posX = coord % m_model.width();
				posY = coord / m_model.width();

				cell = getCell(posX, posY);

				cellMStart = result.boardStart().get(posX, posY);

				if (!cellMStart.isFeatureBomb() && (!cellMStart.isFeatureChest()))
				{
					if((!cell.isFeatureLightning()) || (!comb.isDouble()))
					{
						cell.disappear();
					}
				}
			}

			int pos = comb.coord(0);
			posX = pos % m_model.width();
			posY = pos / m_model.width();
			cell = getCell(posX, posY);

			cell.disappear();

			animExplosion(posX, posY, comb);
		}

		protected void animExplosion(int x, int y, VELDETOMatch3Combination comb)
		{
			Image anim = Instantiate(m_explosion, m_explosion.transform.position, m_explosion.transform.rotation, m_explosion.transform.parent);
			// Offset from the template in local units: x = 3, y = 2 with 131 spacing gives (393,
			// -262).
			anim.rectTransform.anchoredPosition = new Vector2(cellWidth() * x, -cellHeight() * y);

			anim.gameObject.SetActive(true);

			EVRONIAMatch3Explosion logik = anim.GetComponent<EVRONIAMatch3Explosion>();
			logik.context(comb);
			logik.onDestroy = onExplosionDestroy;

			anim.GetComponent<Animator>().Play("explosion");
		}

		protected void onExplosionDestroy(MonoBehaviour ob)
		{
			var comb = (ob as EVRONIAObject).context() as VELDETOMatch3Combination;
			eventSend("/event/m3/eAnimExplosionEnd_" + comb.id());
		}

		/// <summary>
		/// The first coordinate is the source and vanishes at once. Cells farther than 2 get a
		/// direct bullet now and vanish after 0.08 * distance + 0.1 s; farther than 4 they go to
		/// the front of the lists. Cells at distance above 0 up to 2 are kept as near. The counter
		/// starts at one per target cell.
		/// </summary>
		protected void animCombLightning(object combination)
		{
			VELDETOMatch3Combination comb = combination as VELDETOMatch3Combination;
			eventSend("/event/m3/eAnimCombStart", comb);

			int posX = 0;
			int posY = 0;

			float distX = 0;
			float dist = 0;
			float len = 0;
			float ang = 0;

			EVRONIAMatch3Cell cell = null;
			EVRONIAObject oCell = null;

			EVRONIAMatch3Cell cellToDisappear = null;

			EVRONIAObject oBullet = null;

			m_cellsNearLightning = new List<EVRONIAMatch3Cell>();
			m_cellsFarLightning = new List<EVRONIAMatch3Cell>();

			List<EVRONIAObject> bullets = new List<EVRONIAObject>();

			// Each target cell later removes one from this count; a chained bullet removes one on
			// each of its two hops.
			m_countTweensLightning = comb.count() - 1;

			int coord = comb.coord(0);

			var pX = coord % m_model.width();
			var pY = coord / m_model.width();

			Debug.Log("animCombLightning: " + pX + "::" + pY);

			for (int j = 0; j < comb.count(); j++)
			{
				coord = comb.coord(j);
				posX = coord % m_model.width();
				posY = coord / m_model.width();

				cell = getCell(posX, posY);
				oCell = cell.GetComponent<EVRONIAObject>();

				if (j == 0)
				{
					cellToDisappear = cell;

					cell.disappear();
				}

				dist = Vector2.Distance(new Vector2(cell.posX(), cell.posY()), new Vector2(cellToDisappear.posX(), cellToDisappear.posY()));

				if (dist > 2)
				{
					Image anim = Instantiate(m_bullet, m_bullet.transform.position, m_bullet.transform.rotation, m_bullet.transform.parent);
					anim.rectTransform.anchoredPosition = new Vector2(cellWidth() * pX, -cellHeight() * pY);

					anim.gameObject.SetActive(true);

					distX = cellToDisappear.posX() - cell.posX();

					ang = Mathf.Atan2(cell.posY() - cellToDisappear.posY(), distX);
					float degrees = ang / Mathf.PI * 180f;
					anim.rectTransform.eulerAngles = new Vector3( 0, 0, degrees );

					len = anim.rectTransform.rect.width * 0.8f;

					anim.GetComponent<Animator>().SetBool("start", true);

					oBullet = anim.GetComponent<EVRONIAObject>();

					// Target at distance 3: the cell vanishes after 0.08 * 3 + 0.1 = 0.34 s.
					float time = TIME_LIGHTNING_CELL * dist + 0.1f;

					// The bullet stops half of 80% of its width past the cell centre along its
					// angle.
					oBullet.moveTo(oCell.x() + len * Mathf.Cos(ang) / 2f, oCell.y() + len * Mathf.Sin(ang) / 2f, TIME_LIGHTNING_CELL * dist, 0.1f, EVRONIATweenBase.Method.Linear);

					cell.disappear(time);

					if (dist > 4)
					{
						m_cellsFarLightning.Insert(0, cell);
						bullets.Insert(0, oBullet);
					}
					else
					{
						m_cellsFarLightning.Add(cell);
						bullets.Add(oBullet);
					}
				}
				else if(dist > 0)
				{
					m_cellsNearLightning.Add(cell);
				}
			}  // LOOP

			// While near cells outnumber far ones, the last near cell gets its own direct bullet,
			// so at most as many near cells remain as there are far bullets to chain from.
			while (m_cellsNearLightning.Count > m_cellsFarLightning.Count)
			{
				cell = m_cellsNearLightning[m_cellsNearLightning.Count - 1];
				oCell = cell.GetComponent<EVRONIAObject>();

				dist = Vector2.Distance(new Vector2(cell.posX(), cell.posY()), new Vector2(cellToDisappear.posX(), cellToDisappear.posY()));

				Image anim = Instantiate(m_bullet, m_bullet.transform.position, m_bullet.transform.rotation, m_bullet.transform.parent);
				anim.rectTransform.anchoredPosition = new Vector2(cellWidth() * pX, -cellHeight() * pY);

				anim.gameObject.SetActive(true);

				distX = cellToDisappear.posX() - cell.posX();

				ang = Mathf.Atan2( cell.posY() - cellToDisappear.posY(), distX );
				float degrees = ang / Mathf.PI * 180f;
				anim.rectTransform.eulerAngles = new Vector3( 0, 0, degrees );

				len = anim.rectTransform.rect.width * 0.8f;

				anim.GetComponent<Animator>().SetBool("start", true);

				oBullet = anim.GetComponent<EVRONIAObject>();

				float time = TIME_LIGHTNING_CELL * dist + 0.1f;

				oBullet.moveTo(oCell.x() + len * Mathf.Cos(ang) / 2f, oCell.y() + len * Mathf.Sin(ang) / 2f, TIME_LIGHTNING_CELL * dist, 0.1f, EVRONIATweenBase.Method.Linear);

				cell.disappear(time);

				m_cellsFarLightning.Add(cell);
				m_cellsNearLightning.Remove(cell);
				bullets.Add(oBullet);
			}

			// Each bullet keeps its far cell as context; the first bullets, one per remaining near
			// cell, chain a second hop, and the others end there.
			for (int i = 0; i < m_cellsFarLightning.Count; i++)
			{
				cell = m_cellsFarLightning[i];
				oBullet = bullets[i];

				oBullet.context(cell);
				if (i < m_cellsNearLightning.Count)
				{
					oBullet.onMoveEnd = onBulletOutEnd;
				}
				else
				{
					oBullet.onMoveEnd = onBulletEnd;
				}
			}
		}

		/// <summary>
		/// Reuses the arriving bullet for a second hop from its far cell to the first remaining
		/// near cell, rotating it and timing the vanish the same way, then lets onBulletEnd finish
		/// it.
		/// </summary>
		protected void onBulletOutEnd(MonoBehaviour ob)
		{
			m_countTweensLightning--;

			if (m_cellsNearLightning.Count == 0)
				return;

			EVRONIAObject obj = ob as EVRONIAObject;

			Image anim = ob.GetComponent<Image>();
			EVRONIAMatch3Cell cell = m_cellsNearLightning[0];
			EVRONIAMatch3Cell cellToDisappear = obj.context() as EVRONIAMatch3Cell;
			EVRONIAObject oCell = cell.GetComponent<EVRONIAObject>();

			m_cellsNearLightning.RemoveAt(0);

			float distX, dist, ang;

			dist = Vector2.Distance(new Vector2(cell.posX(), cell.posY()), new Vector2(cellToDisappear.posX(), cellToDisappear.posY()));

			distX = cellToDisappear.posX() - cell.posX();

			ang = Mathf.Atan2( cell.posY() - cellToDisappear.posY(), distX );
			float degrees = ang / Mathf.PI * 180f;
			anim.rectTransform.eulerAngles = new Vector3( 0, 0, degrees );

			float len = anim.rectTransform.rect.width * 0.8f;

			anim.GetComponent<Animator>().SetBool("start", true);

			float time = TIME_LIGHTNING_CELL * dist + 0.1f;

			obj.moveTo(oCell.x() + len * Mathf.Cos(ang) / 2f, oCell.y() + len * Mathf.Sin(ang) / 2f, TIME_LIGHTNING_CELL * dist, 0.1f, EVRONIATweenBase.Method.Linear);
			cell.disappear(time);

			obj.onMoveEnd = onBulletEnd;

			// Checked here as well, in case this hop was the last count.
			if (m_countTweensLightning <= 0)
			{
				Invoke("animLightningEnd", 0.5f);
			}
		}

		/// <summary>
		/// Destroys the bullet; at zero the end event follows after 0.5 s, ending the queued
		/// lightning step.
		/// </summary>
		protected void onBulletEnd(MonoBehaviour ob)
		{
			Destroy(ob.gameObject);

			m_countTweensLightning--;

			if (m_countTweensLightning <= 0)
			{
				Invoke("animLightningEnd", 0.5f);
			}
		}

		protected void animLightningEnd()
		{
			eventSend("/event/m3/eAnimLightningEnd");
		}

		/// <summary>
		/// With no steps left the game stops, otherwise input is accepted again. When a chest has
		/// reached the bottom the model computes the instead-steps and the turn-end events are left
		/// to animInsteadStepsEnd.
		/// </summary>
		private void animTurnEnd()
		{
			if (m_model.step() == 0)
			{
				MState.nogameSet();
			}
			else
			{
				MState.waitSet();
			}

			if (m_model.isChestDown())
			{
				//OVERTIME HACK
				MState.nogameSet();

				// start when bomb is down on bottom
				m_model.calcInsteadSteps();
				return;
			}

			eventSend("/event/m3/eAnimTurnEnd", m_model.step());
			eventSend("/event/m3/eAnimProgressMulti", m_model.multi());
		}

		/// <summary>
		/// Replaces the queue: a 1 s pause, the chest step (ending on eAnimChestEnd), 2.3 s, one
		/// bomb per coordinate with 0.8 s each, 1.5 s, the mask step, then lines (ending on their
		/// events) and bombs (a fixed 1 s each), and finally the turn-end events. No points are
		/// added here.
		/// </summary>
		protected void onModelInsteadStepsResult(LGEvent e)
		{
			VELDETOMatch3CascadeResult result = e.m_data as VELDETOMatch3CascadeResult;

			VELDETOMatch3Combination comb = null;

			m_animHandler.clear();

			m_animHandler.pause(1000);

			m_animHandler.add(animChestDown, null, "/event/m3/eAnimChestEnd");

			m_animHandler.pause(2300);

			for (int i = 0; i < result.insteadSteps().Count; ++i)
			{
				int coord = result.insteadSteps()[i];

				m_animHandler.add(animStepBomb, coord);

				m_animHandler.pause(800);
			}

			m_animHandler.pause(1500);

			m_animHandler.add(animStepBombEnd);

			//LINES
			for (int c = 0; c < result.combinations().Count; c++)
			{
				comb = result.combinations()[c];
				if ((comb.isTypeHorLine()) || (comb.isTypeVertLine()))
				{
					m_animHandler.add(animCombLine, comb, "/event/m3/eAnimLineEnd_" + comb.id());
					m_animHandler.pause(200);
				}
				else if (comb.isTypeBomb())
				{
					m_animHandler.add(animCombBomb, comb);
					m_animHandler.pause(1000);
				}
			}

			m_animHandler.add(animInsteadStepsEnd);
		}

		/// <summary>
		/// Coordinate is linear like combination coords; once the cell vanishes,
		/// onStepBombCellDestroy puts a bomb in its slot.
		/// </summary>
		protected void animStepBomb(int coord)
		{
			int x = coord % m_model.width();
			int y = coord / m_model.width();

			EVRONIAMatch3Cell cell = m_cells[x, y];
			cell.onDestroy = onStepBombCellDestroy;

			cell.disappear();
		}

		/// <summary>
		/// Turns the mask back on after the bombs have flown in.
		/// </summary>
		protected void animStepBombEnd()
		{
			maskEnable(true);
			eventSend("/event/m3/eAnimInsteadStepsBombEnd");
		}

		/// <summary>
		/// Puts a bomb of the same colour in the slot; it starts at m_startBombInsteadSteps at 0.01
		/// scale, grows to full size and moves to (column * width, -row * height) over 0.7 s. The
		/// mask is off so the bomb stays visible outside the board while it travels.
		/// </summary>
		protected void onStepBombCellDestroy(MonoBehaviour obj)
		{
			eventSend("/event/m3/eAnimInsteadStepsBomb");

			var cell = obj as EVRONIAMatch3Cell;

			EVRONIAMatch3Cell newCell = createAndSetCell(cell.color(), (int)VELDETOMatch3Cell.FEATURE.Bomb, cell.posX(), cell.posY());

			newCell.move(m_startBombInsteadSteps.x, m_startBombInsteadSteps.y);
			newCell.scaleTo(0.01f, 0.01f);
			newCell.scaleTo(1f, 1f, 0.1f, 0.2f, EVRONIATweenBase.Method.EaseInOut);
			newCell.move(cell.posX() * cellWidth(), -cell.posY() * cellHeight(), 0.7f);
			maskEnable(false);
		}

		/// <summary>
		/// Checks the bottom row for chests; for each one that the model says scores, it enters the
		/// chest state and sends the chest title, once per chest cell.
		/// </summary>
		protected void animChestDown()
		{
			int y = m_model.height() - 1;
			for (int x = 0; x < m_model.width(); x++)
			{
				if (m_model.get(x, y).isFeatureChest())
				{
					if (m_model.isChestScore())
					{
						MState.chestSet();

						eventSend("/event/m3/eAnimChestTitle");
					}
				}
			}
		}

		/// <summary>
		/// Each bottom-row chest cell is reparented next to the shadow and brought to front so it
		/// shows over it, grows 1.4x and rises a third of a cell, then vanishes; without a shadow
		/// parent it just vanishes.
		/// </summary>
		protected void onAnimChestScore(LGEvent e)
		{
			int y = m_model.height() - 1;
			for (int x = 0; x < m_model.width(); x++)
			{
				if (m_model.get(x, y).isFeatureChest())
				{
					EVRONIAMatch3Cell cell = m_cells[x, y];

					if ((m_shadow != null) && (m_shadow.transform.parent != null))
					{
						cell.transform.SetParent(m_shadow.transform.parent);
						cell.bringToFront();
						cell.scaleTo(1.4f, 1.4f, 1f);
						cell.moveTo(cell.x(), cell.y() + (cellHeight() / 3f), 0.9f);
					}

					cell.disappear();
				}
			}
		}

		protected void onAnimTurnEnd(LGEvent e)
		{
			// Darkens the field 0.3 s after the last step, except in one-step mode.
			if ((m_model.step() == 0) && (!m_lgaMatch3.isOneStep()))
			{
				Invoke("shadowField", 0.3f);
			}
		}

		/// <summary>
		/// Shows the shadow, resets it to transparent, then fades it in over 0.4 s.
		/// </summary>
		public void shadowField()
		{
			if (m_shadow != null)
			{
				m_shadow.show();

				m_shadow.alphaTo(0f, 0f, 0f);
				m_shadow.alphaTo(1f, 0.4f);
			}
		}

		/// <summary>
		/// Same pair of events that animTurnEnd skips while a chest is down.
		/// </summary>
		private void animInsteadStepsEnd()
		{
			eventSend("/event/m3/eAnimTurnEnd", m_model.step());
			eventSend("/event/m3/eAnimProgressMulti", m_model.multi());
		}

		/// <summary>
		/// The sound plays only if the top-left slot holds a cell; points reset, and each cell
		/// falls height + 1 rows in height * 0.8 * TIME_FALL_CELL (8 rows: 0.48 s) and is destroyed
		/// after 0.5 s.
		/// </summary>
		public void fallDownAll()
		{
			if (m_cells[0, 0] != null)
			{
				m_match3.m_sounds.playFallAll();
			}

			m_points = 0;

			for (int y = 0; y < m_model.height(); y++)
			{
				for (int x = 0; x < m_model.width(); x++)
				{
					EVRONIAMatch3Cell cell = m_cells[x, y];
					if (cell == null)
						continue; 

					EVRONIAObject ob = cell.GetComponent<EVRONIAObject>();
					cell.move(ob.x(), ob.y() - (m_model.height() + 1) * cellHeight(), TIME_FALL_CELL * m_model.height() * 0.8f, 0, EVRONIATweenBase.Method.EaseInOut);
					cell.destroyWithDelay(0.5f);
				}
			}
		}

		/// <summary>
		/// The chest title darkens the field behind it.
		/// </summary>
		protected void onAnimChestTitle(LGEvent e)
		{
			shadowField();
		}

		protected void onAnimChestEnd(LGEvent e)
		{
			// The shadow from the chest title or from the turn end is hidden when the chest
			// animation finishes.
			if (m_shadow != null)
			{
				m_shadow.hide();
			}
		}

		protected void onStartEnd(LGEvent e)
		{
			// The start sequence ending also hides any shadow left on the field.
			if (m_shadow != null)
			{
				m_shadow.hide();
			}
		}
	}
}
