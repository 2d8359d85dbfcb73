/*
 * Renders a match-3 board as UI Image cells that mirror the model taken from m_match3. It turns
 * clicks into selections, swaps or booster actions, and plays the model's cascade results as
 * queued animations. initField clones the m_cell template once per model cell, placing each clone
 * by shifting its anchors m_cellBetweenX per column and m_cellBetweenY per row, then subscribes
 * the event handlers. Model events queue steps on the EVRONIAAnimHandler, and many steps carry an
 * event name that this class sends itself when the matching tween or effect object finishes. The
 * counters m_countTweensFall and m_countTweensLightning track running tweens so that only the last
 * one to finish sends the completion event, and Invoke timers act as a fallback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;

namespace SELSALIO.Slot.Match3
{
	/// <summary>
	/// m_cells is indexed [x, y], where x is the column counted from the left and y is the row
	/// counted from the top. createCell subtracts m_cellBetweenY per row, so a larger y sits lower
	/// on screen.
	/// </summary>
	public class EVRONIAMatch3FieldCorner : EVRONIAObject, ILGVMatch3Field
	{

		/// <summary>
		/// These are public statics, so a change affects every instance. Fall durations scale with
		/// TIME_FALL_CELL per row travelled: a shift of 3 rows takes 3 * 0.075 = 0.225 s.
		/// </summary>
		public static float TIME_SWAP            = 0.14f;
		public static float TIME_FALL_CELL       = 0.075f;
		public static float TIME_LIGHTNING_CELL  = 0.08f;

		/// <summary>
		/// Fixed pixel sizes returned by cellWidth and cellHeight when no grid exists yet or a
		/// measuring clone is missing.
		/// </summary>
		protected int m_cellWidth  = 131;
		protected int m_cellHeight = 131;
		/// <summary>
		/// Anchor offsets added once per column or row, in normalized parent units, by every method
		/// that places cells, lines or measuring clones.
		/// </summary>
		[SerializeField] protected float m_cellBetweenX = 1f;
		[SerializeField] protected float m_cellBetweenY = 1f;

		/// <summary>
		/// Template for every cell and both measuring clones. It is hidden at the end of initField,
		/// so only the clones are visible.
		/// </summary>
		public Image m_cell;
		/// <summary>
		/// Hidden clones placed one column to the right and one row down. cellWidth and cellHeight
		/// measure the pixel pitch from them.
		/// </summary>
		protected Image m_cellNextX;
		protected Image m_cellNextY;

		/// <summary>
		/// Effect templates. Each combination animation instantiates its own copy and leaves the
		/// template hidden.
		/// </summary>
		public UnityEngine.UI.Image m_lineHor;
		public UnityEngine.UI.Image m_lineVert;
		public UnityEngine.UI.Image m_explosion;
		public UnityEngine.UI.Image m_bullet;

		public EVRONIAMatch3Boosters m_boosters;
		public LGWMatch3         m_match3;


		/// <summary>
		/// View grid. It is null before initField and after clear, and in that state any indexing
		/// throws.
		/// </summary>
		private EVRONIAMatch3Cell[,] m_cells;
		private VELDETOMatch3Model  m_model;
		private EVRONIAAnimHandler  m_animHandler;
		private Mask            m_mask;

		/// <summary>
		/// Click selection state: the coordinates of the first and second click, plus flags telling
		/// which clicks have happened.
		/// </summary>
		private int  m_firstX;
		private int  m_firstY;
		private int  m_secondX;
		private int  m_secondY;
		private bool m_isFirst;
		private bool m_isSecond;
		/// <summary>
		/// Counts swap-tween completions reported through nbSwapIncrement. doSwapCells resets it
		/// for each swap.
		/// </summary>
		private int  m_nbSwaps;

		/// <summary>
		/// Fallback delay for the fall animation. With 8 rows it is (8 + 1) * 0.075 = 0.675 s,
		/// enough for a cell to fall the whole board.
		/// </summary>
		public float m_timeFallMax;
		/// <summary>
		/// Number of fall tweens still running. Shifted cells and new cells share this counter, and
		/// whichever finishes last sends the cascade fall end event.
		/// </summary>
		private int                 m_countTweensFall;
		private int                 m_countTweensLightning;
		/// <summary>
		/// Lightning targets: near cells (grid distance above 0 and up to 2) and far cells, which
		/// each get a bullet directly from the source.
		/// </summary>
		private List<EVRONIAMatch3Cell> m_cellsNearLightning;
		private List<EVRONIAMatch3Cell> m_cellsFarLightning;
		private List<EVRONIAMatch3Cell> m_cellsFall;
		/// <summary>
		/// Cascade result of the latest animFalls, read by animFallsTerminate to build the
		/// level-specific event name.
		/// </summary>
		private VELDETOMatch3CascadeResult m_lastResult;
		/// <summary>
		/// Pixel position the instead-steps bombs fly in from before they move to their cells.
		/// </summary>
		[SerializeField] protected Vector2 m_startBombInsteadSteps = new Vector2(-280f, 150f);
		[SerializeField] protected EVRONIAObject m_shadow;
		/// <summary>
		/// Running score of the combinations queued since clear. It is compared against m_doublewin
		/// in pointsAdd.
		/// </summary>
		protected long         m_points;
		protected long         m_doublewin;

		//--------------------------------------------------
		private void Awake()
		{
		}


		//--------------------------------------------------
		public void initField()
		{
			// Calling clear first retires the cells of any earlier board and removes the event
			// subscriptions, so a repeated initField neither leaks cells nor registers handlers
			// twice.
			clear();

			m_model    = m_match3.model();
			m_animHandler = GetComponent<EVRONIAAnimHandler>();
			if(m_shadow)
			{
				m_shadow.hide();
			}
			// The mask may be absent, in which case maskEnable does nothing.
			m_mask = GetComponentInParent<UnityEngine.UI.Mask>();			
			// The template is made active while it is cloned and is hidden again further down.
			m_cell.gameObject.SetActive(true);
			// The grid size comes from the model, and every slot is filled row by row from the
			// model's current cells.
			m_cells    = new EVRONIAMatch3Cell[m_model.width(), m_model.height()];
			for(int y = 0; y < m_model.height(); y++)
			{
				for(int x = 0; x < m_model.width(); x++)
				{
					VELDETOMatch3Cell cell = m_model.get(x, y);
					createAndSetCell(cell.color(), cell.feature(), x, y);
				}
			}

			if(m_cellNextX != null)
			{
				Destroy(m_cellNextX);
			}
			// Uses the same anchor arithmetic as createCell with posX = 1, so the difference in
			// local x between this clone and the template equals the real column pitch.
			m_cellNextX = Instantiate(m_cell, m_cell.transform.position, m_cell.transform.rotation, m_cell.transform.parent);
			m_cellNextX.rectTransform.anchorMin = new Vector2(m_cell.rectTransform.anchorMin.x + m_cellBetweenX, m_cell.rectTransform.anchorMin.y);
			m_cellNextX.rectTransform.anchorMax = new Vector2(m_cell.rectTransform.anchorMax.x + m_cellBetweenX, m_cell.rectTransform.anchorMax.y);
			m_cellNextX.rectTransform.anchoredPosition = new Vector2(0f, 0f);
			m_cellNextX.gameObject.SetActive(false);

			if(m_cellNextY != null)
			{
				Destroy(m_cellNextY);
			}
			// The same as above with posY = 1, which gives the row pitch.
			m_cellNextY = Instantiate(m_cell, m_cell.transform.position, m_cell.transform.rotation, m_cell.transform.parent);			
			m_cellNextY.rectTransform.anchorMin = new Vector2(m_cell.rectTransform.anchorMin.x, m_cell.rectTransform.anchorMin.y - m_cellBetweenY);
			m_cellNextY.rectTransform.anchorMax = new Vector2(m_cell.rectTransform.anchorMax.x, m_cell.rectTransform.anchorMax.y - m_cellBetweenY);
			m_cellNextX.rectTransform.anchoredPosition = new Vector2(0f, 0f);
			m_cellNextY.gameObject.SetActive(false);
			
			// Hides the templates so that only the instantiated copies are visible.
			m_cell.gameObject.SetActive(false);
			m_lineHor   .gameObject.SetActive(false);
			m_lineVert  .gameObject.SetActive(false);
			m_explosion .gameObject.SetActive(false);
			m_bullet    .gameObject.SetActive(false);		
			m_isFirst   = false;
			m_isSecond  = false;
			m_nbSwaps   = 0;

			m_countTweensFall = 0;
			m_cellsFall       = new List<EVRONIAMatch3Cell>();
			// The fall fallback covers one row more than the board height.
			m_timeFallMax     = (m_model.height()+1) * TIME_FALL_CELL;

			// The double-win threshold is read once per initField and is used by pointsAdd.
			m_doublewin       = m_model.doublewin();

			//----------------	
			eventSign  ("/event/match3/eModelSwap",              onModelSwap);
			eventSign  ("/event/match3/eModelCascadeResultFirst",onModelCascadeResultFirst);
			eventSign  ("/event/match3/eModelCascadeResult",     onModelCascadeResult);
			eventSign  ("/event/match3/eModelTurnEnd",           onModelTurnEnd);
			eventSign  ("/event/match3/eModelInsteadStepsResult",onModelInsteadStepsResult);
			eventSign  ("/event/match3/eAnimTurnEnd",            onAnimTurnEnd);
			eventSign  ("/event/match3/eAnimChestTitle",         onAnimChestTitle);
			eventSign  ("/event/match3/eAnimChestScore",         onAnimChestScore);
			eventSign  ("/event/match3/eAnimChestEnd",           onAnimChestEnd);
		}

		//--------------------------------------------------
		public void clear()
		{
			// Every non-null view cell is retired before the grid is dropped.
			if(m_cells != null)
			foreach(EVRONIAMatch3Cell cell in m_cells)
			{
				if(cell != null)
				{
					cell.retire(true);
				}
			}
			// Once the grid is null, cellWidth and cellHeight fall back to the fixed sizes.
			// Methods that index m_cells need initField to run first.
			m_cells = null;
			
			m_points = 0L;

			eventUnsign("/event/match3/eModelSwap",              onModelSwap);
			eventUnsign("/event/match3/eModelCascadeResultFirst",onModelCascadeResultFirst);
			eventUnsign("/event/match3/eModelCascadeResult",     onModelCascadeResult);
			eventUnsign("/event/match3/eModelTurnEnd",           onModelTurnEnd);
			eventUnsign("/event/match3/eModelInsteadStepsResult",onModelInsteadStepsResult);
			eventUnsign("/event/match3/eAnimTurnEnd",            onAnimTurnEnd);
			eventUnsign("/event/match3/eAnimChestTitle",         onAnimChestTitle);
			eventUnsign("/event/match3/eAnimChestScore",         onAnimChestScore);
			eventUnsign("/event/match3/eAnimChestEnd",           onAnimChestEnd);
		}

		/// <summary>
		/// Removes the handlers listed here before the base retire logic runs.
		/// </summary>
		protected override void onRetire()
		{
			eventUnsign("/event/match3/eModelCascadeResultFirst",onModelCascadeResultFirst);
			eventUnsign("/event/match3/eModelCascadeResult",     onModelCascadeResult);
			eventUnsign("/event/match3/eModelTurnEnd",           onModelTurnEnd);
			eventUnsign("/event/match3/eModelInsteadStepsResult",onModelInsteadStepsResult);
			eventUnsign("/event/match3/eAnimTurnEnd",            onAnimTurnEnd);
			eventUnsign("/event/match3/eAnimChestTitle",         onAnimChestTitle);
			eventUnsign("/event/match3/eAnimChestScore",         onAnimChestScore);
			eventUnsign("/event/match3/eAnimChestEnd",           onAnimChestEnd);
			base.onRetire();
		}

		//--------------------------------------------------
		public void maskEnable(bool en)
		{
			// Toggles both the clipping and the mask's own Image together. This assumes the mask
			// object carries an Image.
			if(m_mask == null)
			{
				return;
			}
			m_mask.enabled = en;
			m_mask.GetComponent<Image>().enabled = en;
		}

		//--------------------------------------------------
		public LGWMatch3 match3Window()
		{
			return m_match3;
		}

		//--------------------------------------------------
		public float cellWidth()
		{
			// Anchors are in normalized units, so the pixel pitch depends on the layout and is
			// measured from the clones. For example, a template at local x 10 and a clone at x 141
			// give 131.
			if(m_cells != null && m_cells.Length > 0)
			{
				if(m_cell != null && m_cellNextX != null) // процент не работает, считаем напрямую
				{
					return m_cellNextX.transform.localPosition.x - m_cell.transform.localPosition.x;
				}
				else
				{
					return m_cellWidth;
				}
			}
			return m_cellWidth;
		}

		//--------------------------------------------------
		public float cellHeight()
		{
			if(m_cells != null && m_cells.Length > 0)
			{
				if(m_cell != null && m_cellNextY != null) // процент не работает, считаем напрямую
				{
					// Template y minus clone y is positive because the clone lies one row below.
					return m_cell.transform.localPosition.y - m_cellNextY.transform.localPosition.y;
				}
				else
				{
					return m_cellHeight;
				}
			}
			return m_cellHeight;
		}

		//--------------------------------------------------
		public EVRONIAMatch3Cell getCell(int x, int y)
		{
			// There is no bounds check, so an out-of-range x or y throws IndexOutOfRangeException.
			return m_cells[x, y];
		}

		//--------------------------------------------------
		public void setCell(EVRONIAMatch3Cell cell, int x, int y)
		{
			// Updates both the cell's own coordinates and the grid slot. The slot the cell came
			// from is not cleared, so moving several cells needs every destination written.
			cell.setPosition(x, y);
			m_cells[x, y] = cell;
		}

		//--------------------------------------------------
		public EVRONIAMatch3Cell createCell(int color, int feature, int posX, int posY)
		{
			//---------------------------
			Image cell = Instantiate(m_cell, m_cell.transform.position, m_cell.transform.rotation, m_cell.transform.parent);
			// The clone is positioned only by anchors. posY may be negative, as in addAndDown, to
			// start above the board. The clone is neither registered in m_cells nor given a
			// position, so the caller must do both.
			cell.rectTransform.anchorMin = new Vector2(m_cell.rectTransform.anchorMin.x + m_cellBetweenX * posX, m_cell.rectTransform.anchorMin.y - m_cellBetweenY * posY);
			cell.rectTransform.anchorMax = new Vector2(m_cell.rectTransform.anchorMax.x + m_cellBetweenX * posX, m_cell.rectTransform.anchorMax.y - m_cellBetweenY * posY);
			cell.rectTransform.anchoredPosition = new Vector2(0f, 0f);
			EVRONIAMatch3Cell matchCell = cell.GetComponent<EVRONIAMatch3Cell>();
			matchCell.setContent(color, feature);
			matchCell.gameObject.SetActive(true);
			return matchCell;
		}

		//--------------------------------------------------
		public EVRONIAMatch3Cell createAndSetCell(int color, int feature, int x, int y)
		{
			//---------------------------
			Image cell = Instantiate(m_cell, m_cell.transform.position, m_cell.transform.rotation, m_cell.transform.parent);
			// Like createCell, but also stores the cell at [x, y], replacing any previous
			// reference there without retiring it.
			cell.rectTransform.anchorMin = new Vector2(m_cell.rectTransform.anchorMin.x + m_cellBetweenX * x, m_cell.rectTransform.anchorMin.y - m_cellBetweenY * y);
			cell.rectTransform.anchorMax = new Vector2(m_cell.rectTransform.anchorMax.x + m_cellBetweenX * x, m_cell.rectTransform.anchorMax.y - m_cellBetweenY * y);
			cell.rectTransform.anchoredPosition = new Vector2(0f, 0f);
			EVRONIAMatch3Cell matchCell = cell.GetComponent<EVRONIAMatch3Cell>();
			matchCell.setContent(color, feature);
			matchCell.gameObject.SetActive(true);
			matchCell.setPosition(x, y);
			m_cells[x, y] = matchCell;
			return matchCell;
		}

		//--------------------------------------------------
		public EVRONIAMatch3Cell createNextCell(EVRONIAMatch3Cell cell)
		{
			// Builds the replacement from the pending next color and feature of a cell that has
			// just disappeared, at that cell's coordinates.
			return createAndSetCell(cell.colorNext(), cell.featureNext(), cell.posX(), cell.posY());
		}


		//--------------------------------------------------
		public void click(int x, int y)
		{
			// Clicks count only while MState.isWait() is true. animTurnEnd sets that state when
			// steps remain.
			if(!MState.isWait())
			{
				return;
			}
			//---------------------
			VELDETOMatch3Cell cell = m_model.get(x, y);
			// Without a boosters panel, boosterOn stays 0 and only the selection logic runs.
			int boosterOn = 0;
			if(m_boosters != null)
			{
				// Any positive id other than the four handled below, including BOOSTER_SWAP_FAR,
				// falls through to the selection logic. The far swap is consumed at the second
				// click.
				boosterOn = m_boosters.toggleOn();
				if(boosterOn > 0)
				{
					// Chest and freezing cells cannot be booster targets. The click is consumed
					// without any change.
					if(cell.isFeatureChest() || cell.isFeatureFreezing())
					{
						return;
					}
					EVRONIAMatch3Cell chcell = m_cells[x, y];
					normal();
					// Deletion changes the move state and leaves the result to the model.
					// onModelSwap checks isCellDel and then skips the swap tween, because there is
					// no second cell.
					if(boosterOn == VELDETOMatch3Model.BOOSTER_CELL_DEL)
					{
						MState.swapSet();
						m_model.cellDel(x, y);
						m_boosters.boosterUse(boosterOn);
						return;
					}
					else if(boosterOn == VELDETOMatch3Model.BOOSTER_LINE)
					{
						// The line, bomb and lightning boosters only rewrite the cell's feature,
						// in both the model and the view, keeping its color. Nothing cascades
						// here.
						m_model.setCell(x, y, chcell.color(), VELDETOMatch3ModelBase.F_HOR_LINE);
						chcell.setContent(chcell.color(), VELDETOMatch3ModelBase.F_HOR_LINE);
						m_boosters.boosterUse(boosterOn);
						return;
					}
					else if(boosterOn == VELDETOMatch3Model.BOOSTER_BOMB)
					{
						m_model.setCell(x, y, chcell.color(), VELDETOMatch3ModelBase.F_BOMB);
						chcell.setContent(chcell.color(), VELDETOMatch3ModelBase.F_BOMB);
						m_boosters.boosterUse(boosterOn);
						return;
					}
					else if(boosterOn == VELDETOMatch3Model.BOOSTER_LIGHTNING)
					{
						m_model.setCell(x, y, chcell.color(), VELDETOMatch3ModelBase.F_LIGHTNING);
						chcell.setContent(chcell.color(), VELDETOMatch3ModelBase.F_LIGHTNING);
						m_boosters.boosterUse(boosterOn);
						return;
					}
				}
			}
			// Selection walkthrough: clicking (2,3) then (2,4) swaps them. Clicking (2,3) then
			// (5,5) makes (5,5) the new first selection. Clicking (2,3) twice clears the
			// selection.
			if(!m_isFirst) // first click (select)
			{
				// Frozen cells cannot be selected on either click.
				if(cell.isFeatureFreezing())
				{
					return;
				}
				m_isFirst   = true;
				m_isSecond  = false;
				normal();
				m_firstX = x;
				m_firstY = y;
				m_cells[x,y].select(true);
				return;
			}
			if(m_isFirst && !m_isSecond) // second click (select)
			{
				if(cell.isFeatureFreezing())
				{
					return;
				}
				m_isSecond = true;
				m_secondX  = x;
				m_secondY  = y;
				// Clicking the selected cell again deselects it and resets both flags.
				if(m_secondX == m_firstX &&
				   m_secondY == m_firstY)
				{
					m_cells[x,y].normal();
					m_isFirst  = false;
					m_isSecond = false;
					return;
				}
				// The far-swap booster skips the neighbour check. The model is told about it
				// before the swap is requested.
				if(boosterOn == VELDETOMatch3Model.BOOSTER_SWAP_FAR)
				{
					m_model.setBoosterSwapFar(true);
					doSwapCells();
					if(m_boosters != null)
					{
						m_boosters.boosterUse(boosterOn);
					}
					return;
				}

				// Adjacency is decided by the model, not by the view.
				if(m_model.isNeighbours(m_firstX, m_firstY, m_secondX, m_secondY))
				{
					doSwapCells();
				}
				else // not neighbour
				{
					// A non-adjacent second click restarts the selection at the newly clicked
					// cell.
					m_isFirst   = true;
					m_isSecond  = false;
					normal();
					m_firstX    = x;
					m_firstY    = y;
					m_cells[x,y].select(true);
				}
			}
		}

		//--------------------------------------------------
		public void normal()
		{
			// Removes the highlight from every cell. This needs a fully populated grid, because a
			// null entry throws.
			for(int y = 0; y < m_model.height(); y++)
			{
				for(int x = 0; x < m_model.width(); x++)
				{
					m_cells[x,y].normal();
				}
			}
		}

		//--------------------------------------------------
		public void swapCells(int fx, int fy, int sx, int sy)
		{
			// External swap entry point. Out-of-range coordinates are ignored silently. There is
			// no MState or neighbour check here.
			if(fx < 0 || fy < 0 || sx < 0 || sy < 0)
			{
				return;
			}
			if(fx >= m_model.width() || sx >= m_model.width() ||
			   fy >= m_model.height() || sy >= m_model.height())
			{
				return;
			}
			m_firstX = fx;
			m_firstY = fy;
			m_secondX = sx;
			m_secondY = sy;
			doSwapCells();
		}

		//--------------------------------------------------
		protected void doSwapCells()
		{
			// Resets the selection, the queued animations and the swap counter before asking the
			// model, so old steps cannot run after the new swap.
			MState.swapSet();
			m_isFirst  = false;
			m_isSecond = false;
			m_animHandler.clear();
			m_nbSwaps = 0;
			normal();
			// When swapBalls returns true, nothing is done here. The swap animation is queued by
			// onModelSwap when that event arrives.
			if(m_model.swapBalls(m_firstX, m_firstY, m_secondX, m_secondY))
			{
			}
			else // обратный свап
			{
				// A rejected swap plays the unswap tween on both cells and leaves m_cells
				// unchanged.
				animUnswap();
			}
		}

		//--------------------------------------------------
		protected void animUnswap()
		{
			m_match3.m_sounds.playUnswap();
			EVRONIAMatch3Cell firstCell  = m_cells[m_firstX, m_firstY];
			EVRONIAMatch3Cell secondCell = m_cells[m_secondX, m_secondY];
			firstCell .unswapTo(secondCell.posX(), secondCell.posY());
			secondCell.unswapTo(firstCell .posX(), firstCell .posY());
		}

		//--------------------------------------------------
		protected void animSwap()
		{
			m_match3.m_sounds.playSwap();
			EVRONIAMatch3Cell firstCell  = m_cells[m_firstX, m_firstY];
			EVRONIAMatch3Cell secondCell = m_cells[m_secondX, m_secondY];
			firstCell .swapTo(secondCell.posX(), secondCell.posY());
			secondCell.swapTo(firstCell .posX(), firstCell .posY());
		}

		//--------------------------------------------------
		public void nbSwapIncrement()
		{
			// At the second call, eSwapEnd is sent. This is the event named by the animSwap step
			// in onModelSwap. Because the check is >=, a third call sends it again.
			m_nbSwaps++;
			if(m_nbSwaps >= 2)
			{
				eventSend("/event/match3/eSwapEnd", null);
			}
		}

		//--------------------------------------------------
		public int nbSwaps()
		{
			return m_nbSwaps;
		}


		#region eModel...

		//--------------------------------------------------
		protected void onModelSwap(LGEvent e)
		{
			// The model swap carries the swap's cascade result, and its combinations are queued
			// either way.
			VELDETOMatch3CascadeResult result = e.m_data as VELDETOMatch3CascadeResult;
			//------------------
			if(!m_model.isCellDel())
			{
				m_animHandler.add(animSwap, null, "/event/match3/eSwapEnd");
			}
			//------------------
			animCombsAdd(result);
		}


		//--------------------------------------------------
		protected void onModelCascadeResultFirst(LGEvent e)
		{
			// The first cascade level queues only the refill. Its combinations are already queued
			// by onModelSwap.
			VELDETOMatch3CascadeResult result = e.m_data as VELDETOMatch3CascadeResult;
			Debug.Log("onModelCascadeResultFirst level=" + result.level());
			animFallsAdd(result);
		}


		//--------------------------------------------------
		protected void onModelCascadeResult(LGEvent e)
		{
			// Later levels queue their removals before their falls, so cells disappear before the
			// column refills.
			VELDETOMatch3CascadeResult result = e.m_data as VELDETOMatch3CascadeResult;
			//------------------
			animCombsAdd(result);
			animFallsAdd(result);
		}


		//--------------------------------------------------
		protected void onModelTurnEnd(LGEvent e)
		{
			LGES.Log("onModelTurnEnd");
			// Appended after everything queued so far, so the turn ends only after all cascade
			// animations.
			m_animHandler.add(animTurnEnd);
		}

		#endregion



		//--------------------------------------------------
		protected void pointsAdd(VELDETOMatch3Combination comb)
		{
			// Points are counted when the combination is queued, not when it plays. With doublewin
			// 1000, m_points 900 and score 5 at price 30, the total becomes 1050. That crosses the
			// threshold, so a 1.8 s pause is inserted once. The next combination starts from 1050,
			// and 1050 is not below 1000, so it adds no pause.
			long cpoint = comb.score() * m_model.price();
			long spoints = m_points;
			m_points = m_points + cpoint;								


			if(m_model.isGamble() && m_points >= m_doublewin && spoints < m_doublewin)
			{
				m_animHandler.pause(1800);
			}
		}

		//--------------------------------------------------
		protected void animCombsAdd(VELDETOMatch3CascadeResult result)
		{
			// Each pass scans all combinations for one type. Whatever the list order, all
			// lightning steps come first, then type 1, then lines, then bombs. Levels above 1 get
			// an extra 200 ms pause up front.
			m_animHandler.add(animCascadeStart , result);
			if(result.level() > 1)
			{
				m_animHandler.pause(200);
			}
			VELDETOMatch3Combination comb = null;
			// lightning
			for(int i = 0; i < result.combinations().Count; i++)
			{
				comb = result.combinations()[i];
				//-------------------
				if(comb.isTypeLightning())
				{
					// The step is tied to eAnimLightningEnd, which animLightningEnd sends 0.5 s
					// after the last bullet arrives.
					m_animHandler.add(animCombLightning, comb, "/event/match3/eAnimLightningEnd");
					pointsAdd(comb);
				}
			}

			// type 1
			for(int i = 0; i < result.combinations().Count; i++)
			{
				comb = result.combinations()[i];
				//-------------------
				if(comb.isType1())
				{
					// Type 1 has no end event. A fixed 400 ms pause follows it instead.
					m_animHandler.add(animCombType1, comb);
					m_animHandler.pause(400);
					pointsAdd(comb);
				}
			}

			// lines
			for(int i = 0; i < result.combinations().Count; i++)
			{
				comb = result.combinations()[i];
				//-------------------
				if(comb.isTypeHorLine() || comb.isTypeVertLine())
				{
					// The combination id makes each line's end event unique. onLineDestroy sends
					// this exact name.
					m_animHandler.add(animCombLine, comb, "/event/match3/eAnimLineEnd_" + comb.id());
					pointsAdd(comb);
				}
			}

			// bombs
			for(int i = 0; i < result.combinations().Count; i++)
			{
				comb = result.combinations()[i];
				//-------------------
				if(comb.isTypeBomb())
				{
					// The same scheme is used for bombs, and onExplosionDestroy sends the matching
					// name.
					m_animHandler.add(animCombBomb, comb, "/event/match3/eAnimExplosionEnd_" + comb.id());
					pointsAdd(comb);
				}
			}
		}

		//--------------------------------------------------
		protected void animFallsAdd(VELDETOMatch3CascadeResult result)
		{
			//-----------------
			if(result.boardFill() != null)
			{
				// Falls are queued only when the result carries a fill board. For level 2 the
				// event is "..._2", sent by onShift, onAddAndDown or animFallsTerminate.
				m_animHandler.add(animFalls, result, "/event/match3/eAnimCascadeFallEnd_" + result.level());
			}
		}


		//--------------------------------------------------
		protected void animCascadeStart(object res)
		{
			//----------------------
			VELDETOMatch3CascadeResult result = res as VELDETOMatch3CascadeResult;
			// Forwards the result to other listeners when the cascade's step starts playing.
			eventSend("/event/match3/eAnimCascadeStart", result);
		}

		//--------------------------------------------------
		protected void animFalls(object res)
		{
			//----------------------
			VELDETOMatch3CascadeResult result = res as VELDETOMatch3CascadeResult;
			// The counter and the list are reset for this fall, because both are shared with the
			// tween callbacks.
			m_countTweensFall = 0;
			m_cellsFall.Clear();


			// Grid slots are written only after all moves are computed, because shiftEmptiness
			// reads m_cells while scanning. In a column with A at row 0, B at row 1 and an empty
			// row 2, writing A into row 1 at once would make the scan read A instead of B.
			shiftEmptiness(result);
			// fillEmptiness returns the largest number of new cells in any column. Up to 3 plays
			// the short fall sound.
			if(fillEmptiness(result) <=3)
			{
				m_match3.m_sounds.playFall();
			}
			else
			{
				m_match3.m_sounds.playFallLong();
			}
			for(int i = 0; i < m_cellsFall.Count; i++)
			{
				//------------------
				EVRONIAMatch3Cell cell = m_cellsFall[i];
				setCell(cell, cell.posX(), cell.posY());
			}
			m_lastResult = result;
			// If the tweens never report, the end event is still sent after m_timeFallMax. If no
			// tween was started at all, only this timer sends it.
			Invoke("animFallsTerminate", m_timeFallMax);
		}


		//--------------------------------------------------
		protected void animFallsTerminate()
		{
			// Resetting to 0 makes late tween callbacks drop the counter below zero instead of
			// reaching zero, so the end event is not sent a second time.
			m_countTweensFall = 0;
			eventSend("/event/match3/eAnimCascadeFallEnd_" + m_lastResult.level());
		}

		//--------------------------------------------------
		protected void shiftEmptiness(VELDETOMatch3CascadeResult result)
		{
			//---------------------------------------------
			// сдвиг ячеек вниз по столбцам
			//---------------------------------------------
			VELDETOMatch3Board b = result.boardEmptiness();
			// Each non-empty cell falls by the number of empty cells below it in its column. With
			// 5 rows and empties at rows 1 and 3, row 0 moves to row 2, row 2 moves to row 3, and
			// row 4 stays.
			for(int x = 0; x < b.width(); x++)
			{
				for(int y = 0; y < b.height(); y++)
				{
					if(!b.empty(x, y))
					{
						int shift = 0;
						for(int ity = y+1; ity < b.height(); ity++)
						{
							if(b.empty(x, ity))
							{
								shift++;
							}
						}
						if(shift > 0)
						{
							downShiftOneCell(result, x, y, shift);
						}
					}
				}
			}
		}

		//--------------------------------------------------
		protected void downShiftOneCell(VELDETOMatch3CascadeResult result, int x, int y, int shift)
		{
			// Long falls run 1.5 times faster. A shift of 6 takes 0.075 * 6 / 1.5 = 0.3 s instead
			// of 0.45 s. The cell's coordinates change at once, but its grid slot waits for
			// animFalls.
			EVRONIAMatch3Cell lcell = getCell(x, y);
			lcell.bringToFront();
			EVRONIAObject      lcellob = lcell.obj();
			float speedBoost = shift > 5 ? 1.5f : 1f;
			float dur = TIME_FALL_CELL * shift / speedBoost;
			m_countTweensFall++;
			//------------------
			lcellob.onMoveEnd = onShift;
			lcellob.context(result);
			lcellob.moveTo(lcellob.x(), lcellob.y() - shift * cellHeight(), dur);
			lcell.setPosition(x, y + shift);
			m_cellsFall.Add(lcell);
		}


		//--------------------------------------------------
		protected void onShift(MonoBehaviour ob)
		{
			// Only the tween that brings the shared counter to zero sends the event and cancels
			// the fallback timer.
			m_countTweensFall--;
			if(m_countTweensFall == 0)
			{
				VELDETOMatch3CascadeResult result = ((ob as EVRONIAObject).context()) as VELDETOMatch3CascadeResult;
				CancelInvoke("animFallsTerminate"); // он всегда сработает после этого
				eventSend("/event/match3/eAnimCascadeFallEnd_" + result.level());
			}
		}

		//--------------------------------------------------
		protected int fillEmptiness(VELDETOMatch3CascadeResult result)
		{
			// Counts unoccupied slots per column. A column with 2 gets 2 new cells, and the
			// largest column count is returned for the sound choice.
			VELDETOMatch3Board b = result.boardEmptiness();
			int maxcount = 0;
			for(int x = 0; x < b.width(); x++)
			{
				int cellcount = 0;
				for(int y = 0; y < b.height(); y++)
				{
					//------------------
					if(!b.occupied(x, y)) // empty
					{
						cellcount++;
					}
				}
				if(cellcount > 0) // падает вверх
				{
					if(cellcount > maxcount)
					{
						maxcount = cellcount;
					}
					addAndDown(result, x, cellcount);
				}
			}
			return maxcount;
		}

		//--------------------------------------------------
		protected void addAndDown(VELDETOMatch3CascadeResult result, int x, int count)
		{
			// New row y takes its content from fill-board row y and starts at row y - count, above
			// the board. With count 2, rows 0 and 1 start at rows -2 and -1. Both move count rows
			// with the same duration, so they keep their spacing. The target local y is -y *
			// cellHeight().
			VELDETOMatch3Board fl = result.boardFill();
			for(int y = 0; y < count; y++)
			{
				//------------------
				VELDETOMatch3Cell cellModel = fl.get(x, y);
				EVRONIAMatch3Cell cell = createCell(cellModel.color(), cellModel.feature(), x, y - count);
				EVRONIAObject cellob = cell.obj();
				float speedBoost = count > 5 ? 1.5f : 1f;
				float dur = TIME_FALL_CELL * count / speedBoost;
				m_countTweensFall++;
				//------------------
				cellob.context(result);
				cellob.onMoveEnd = onAddAndDown;
				cellob.moveTo(cellob.x(), - y * cellHeight(), dur);
				cell.setPosition(x, y);
				m_cellsFall.Add(cell);
			}
		}


		//--------------------------------------------------
		protected void onAddAndDown(MonoBehaviour ob)
		{
			// The same as onShift, plus the landing sound, which plays only when the final tween
			// belongs to a new cell.
			m_countTweensFall--;
			if(m_countTweensFall == 0)
			{
				m_match3.m_sounds.playFallEnd();
				VELDETOMatch3CascadeResult result = ((ob as EVRONIAObject).context()) as VELDETOMatch3CascadeResult;
				CancelInvoke("animFallsTerminate"); // он всегда сработает после этого
				eventSend("/event/match3/eAnimCascadeFallEnd_" + result.level());
			}
		}


		//--------------------------------------------------
		protected void animCombType1(object combination)
		{
			//----------------
			VELDETOMatch3Combination comb = combination as VELDETOMatch3Combination;
			// Coordinates are flat indices. With width 7, index 17 gives x = 3, y = 2.
			eventSend("/event/match3/eAnimCombStart", comb);
			VELDETOMatch3CascadeResult result = comb.cascadeResult();
			VELDETOMatch3Board boardStart     = result.boardStart();
			VELDETOMatch3Board boardEmptiness = result.boardEmptiness();
			//----------------------------------
			for(int i = 0; i < comb.count(); i++)
			{
				//------------
				int   cind = comb.coord(i);
				int x = cind % m_model.width();
				int y = cind / m_model.width();
				//------------
				EVRONIAMatch3Cell    cell      = getCell(x, y);
				VELDETOMatch3Cell    modelCell = boardStart.get(x, y);
				VELDETOMatch3Cell    emptiness = boardEmptiness.get(x, y);
				// When the emptiness board keeps a feature at this spot, the cell disappears and
				// onDisappearCellWithFeature recreates it with its next content. Freezing and
				// plain cells just disappear. Cells that had another feature in the start board
				// are left untouched here.
				if(emptiness.isFeature())
				{
					int color   = emptiness.color();
					int feature = emptiness.feature();
					int x1 = x;
					int y1 = y;
					cell.setNext(color, feature, x1, y1);
					cell.onDestroy = onDisappearCellWithFeature;
					cell.disappear();
				}
				else if(modelCell.isFeatureFreezing())
				{
					cell.disappear(); // просто уничтожается
				}
				else if(!modelCell.isFeature()) // не уничтожается, но и не появляется
				{
					cell.disappear();
				}
			}
		}

		//--------------------------------------------------
		protected void onDisappearCellWithFeature(MonoBehaviour ob)
		{
			//------------------
			EVRONIAMatch3Cell cell = ob as EVRONIAMatch3Cell;
			createNextCell(cell);
		}


		//--------------------------------------------------
		protected void animCombLine(object combination)
		{
			//----------------
			VELDETOMatch3Combination comb = combination as VELDETOMatch3Combination;
			// When the emptiness board keeps a feature at the spot and the model is not in
			// instead-steps mode, the cell changes content in place. Otherwise it disappears,
			// except for bombs.
			eventSend("/event/match3/eAnimCombStart", comb);
			VELDETOMatch3Board boardEmptiness = comb.cascadeResult().boardEmptiness();
			//----------------------------------
			int x = 0;
			int y = 0;
			Debug.Log("m_model.isInsteadSteps ()=" + m_model.isInsteadSteps());
			for(int i = 0; i < comb.count(); i++)
			{
				//------------
				int   cind = comb.coord(i);
				x = cind % m_model.width();
				y = cind / m_model.width();
				//------------
				EVRONIAMatch3Cell    cell = getCell(x, y);
				VELDETOMatch3Cell emptiness = boardEmptiness.get(x, y);
				if(emptiness.isFeature() && !m_model.isInsteadSteps())
				{
					cell.setContent(emptiness.color(), emptiness.feature());
				}
				else
				{
					if(!cell.isFeatureBomb()) // бомбы сами разлетятся на линии
					{
						cell.disappear();
					}
				}
			}

			// The direction uses the x or y left over from the last coordinate in the loop. All
			// cells of a horizontal line share y, and all cells of a vertical line share x.
			if(comb.isTypeHorLine())
			{
				animHorLine(y, comb);
			}
			else if(comb.isTypeVertLine())
			{
				animVertLine(x, comb);
			}
		}

		//--------------------------------------------------
		protected void animHorLine(int y, VELDETOMatch3Combination comb)
		{
			// The effect is shifted by rows with the same anchor offset as cells, and only its y
			// changes.
			Image line = Instantiate(m_lineHor, m_lineHor.transform.position, m_lineHor.transform.rotation, m_lineHor.transform.parent);
			line.rectTransform.anchorMin = new Vector2(line.rectTransform.anchorMin.x, line.rectTransform.anchorMin.y - m_cellBetweenY * y);
			line.rectTransform.anchorMax = new Vector2(line.rectTransform.anchorMax.x, line.rectTransform.anchorMax.y - m_cellBetweenY * y);
			line.gameObject.SetActive(true);
			EVRONIAMatch3Line lb = line.GetComponent<EVRONIAMatch3Line>();
			lb.context(comb);
			// When the effect object is destroyed, onLineDestroy sends the id-specific end event
			// for this line's step.
			lb.onDestroy = onLineDestroy;
			line.GetComponent<Animator>().Play("hor");
		}

		//--------------------------------------------------
		protected void animVertLine(int x, VELDETOMatch3Combination comb)
		{
			Image line = Instantiate(m_lineVert, m_lineVert.transform.position, m_lineVert.transform.rotation, m_lineVert.transform.parent);
			line.rectTransform.anchorMin = new Vector2(line.rectTransform.anchorMin.x + m_cellBetweenX * x, line.rectTransform.anchorMin.y);
			line.rectTransform.anchorMax = new Vector2(line.rectTransform.anchorMax.x + m_cellBetweenX * x, line.rectTransform.anchorMax.y);
			line.gameObject.SetActive(true);
			EVRONIAMatch3Line lb = line.GetComponent<EVRONIAMatch3Line>();
			lb.context(comb);
			lb.onDestroy = onLineDestroy;
			line.GetComponent<Animator>().Play("vert");
		}

		//--------------------------------------------------
		protected void onLineDestroy(MonoBehaviour ob)
		{
			// The combination was stored as the effect's context in animHorLine or animVertLine.
			VELDETOMatch3Combination comb = (ob as EVRONIAObject).context() as VELDETOMatch3Combination;
			eventSend("/event/match3/eAnimLineEnd_" + comb.id());
		}

		//--------------------------------------------------
		protected void animCombBomb(object combination)
		{
			//----------------
			VELDETOMatch3Combination comb = combination as VELDETOMatch3Combination;
			// Every cell except bombs and chests disappears. The cell at the first coordinate then
			// disappears regardless, and the explosion is placed there.
			eventSend("/event/match3/eAnimCombStart", comb);
			int x = 0;
			int y = 0;
			EVRONIAMatch3Cell  cell;
			VELDETOMatch3Cell  modelCell;
			VELDETOMatch3CascadeResult  result = comb.cascadeResult();
			//----------------------------------
			for(int i = 0; i < comb.count(); i++)
			{
				//------------
				int   cind = comb.coord(i);
				x = cind % m_model.width();
				y = cind / m_model.width();
				//------------
				cell      = getCell(x, y);
				modelCell = result.boardStart().get(x, y);
				//------------
				if(!modelCell.isFeatureBomb() && !modelCell.isFeatureChest()) // бомбы сами взорвутся
				{
					cell.disappear();
				}
			}
			//------------
			int cind0 = comb.coord(0);
			x = cind0 % m_model.width();
			y = cind0 / m_model.width();
			cell = getCell(x, y);
			cell.disappear();
			animExplosion(x, y, comb);
		}

		//--------------------------------------------------
		protected void animExplosion(int x, int y, VELDETOMatch3Combination comb)
		{
			Image expl = Instantiate(m_explosion, m_explosion.transform.position, m_explosion.transform.rotation, m_explosion.transform.parent);
			// The explosion is positioned in pixels relative to the template, unlike cells, which
			// use anchors. Cell (2,1) with a 131 pitch gives (262, -131).
			expl.rectTransform.anchoredPosition = new Vector2(cellWidth() * x, -cellHeight() * y);
			expl.gameObject.SetActive(true);
			EVRONIAMatch3Explosion eb = expl.GetComponent<EVRONIAMatch3Explosion>();
			eb.context(comb);
			eb.onDestroy = onExplosionDestroy;
			expl.GetComponent<Animator>().Play("explosion");
		}

		//--------------------------------------------------
		protected void onExplosionDestroy(MonoBehaviour ob)
		{
			VELDETOMatch3Combination comb = (ob as EVRONIAObject).context() as VELDETOMatch3Combination;
			eventSend("/event/match3/eAnimExplosionEnd_" + comb.id());
		}


		//--------------------------------------------------
		protected void animCombLightning(object combination)
		{
			//----------------
			VELDETOMatch3Combination comb = combination as VELDETOMatch3Combination;
			// The first coordinate is the source. Other cells at a grid distance above 2 get a
			// bullet immediately, and cells at a distance above 0 and up to 2 are kept as near
			// targets.
			eventSend("/event/match3/eAnimCombStart", comb);
			m_cellsNearLightning = new List<EVRONIAMatch3Cell>(); // чтобы потом можно было обратный молниепуск сделать
			m_cellsFarLightning  = new List<EVRONIAMatch3Cell>();

			int x = 0;
			int y = 0;
			float dis;
			EVRONIAMatch3Cell cell;
			EVRONIAObject     cellObj = null;
			EVRONIAMatch3Cell cell0 = null;
			EVRONIAObject     bullet = null;
			List<EVRONIAObject> bullets = new List<EVRONIAObject>();
			//-------------------
			m_countTweensLightning = comb.count()-1;
			//-------------------
			int cind0 = comb.coord(0);
			// Integer division runs before the conversion to float, so y0 is a whole row index.
			float x0 = cind0 % m_model.width();
			float y0 = cind0 / m_model.width();
			Debug.Log("lightning: " + x0 + "::" + y0);


			for(int i = 0; i < comb.count(); i++)
			{
				//------------
				int   cind = comb.coord(i);
				x = cind % m_model.width();
				y = cind / m_model.width();
				//------------
				cell    = getCell(x, y);
				cellObj = cell.GetComponent<EVRONIAObject>();

				if(i == 0)
				{
					cell0 = cell;
					cell.disappear();
				}
				//------------
				dis = Vector2.Distance(new Vector2(cell.posX(), cell.posY()), new Vector2(cell0.posX(), cell0.posY()));
				if(dis > 2f)
				{
					//------------
					Image line = Instantiate(m_bullet, m_bullet.transform.position, m_bullet.transform.rotation, m_bullet.transform.parent);
					line.rectTransform.anchoredPosition = new Vector2(cellWidth() * x0, -cellHeight() * y0);
					line.gameObject.SetActive(true);

					float xx = cell0.posX() - cell.posX();
					// The angle uses atan2 with dy and the x difference from target to source,
					// converted to degrees for the bullet's rotation. Target (3,6) from source
					// (3,3) gives 90.
					float angle = Mathf.Atan2(cell.posY() - cell0.posY(), xx);
					float angle0 = angle / Mathf.PI * 180;
					line.rectTransform.eulerAngles = new Vector3(0f, 0f, angle0);
					float w = line.rectTransform.rect.width * 0.8f;
					float h = line.rectTransform.rect.height;

					line.GetComponent<Animator>().SetBool("start", true);
					bullet = line.GetComponent<EVRONIAObject>();
					float dur = TIME_LIGHTNING_CELL * dis + 0.1f;
					// The cell disappears after the tween time plus 0.1 s. At distance 3 that is
					// 0.24 + 0.1 = 0.34 s.
					bullet.moveTo(cellObj.x() + w * Mathf.Cos(angle) / 2, cellObj.y() + w * Mathf.Sin(angle) / 2, TIME_LIGHTNING_CELL * dis, 0.1f, EVRONIATweenBase.Method.Linear);
					cell.disappear(dur);
					// Targets farther than 4 go to the front of both lists, keeping bullets[i]
					// paired with m_cellsFarLightning[i].
					if(dis > 4f)
					{
						m_cellsFarLightning.Insert(0, cell); // dis дальше
						bullets.Insert(0, bullet);
					}
					else
					{
						m_cellsFarLightning.Add(cell); // dis дальше
						bullets.Add(bullet);
					}
				}
				else if(dis > 0)
				{
					m_cellsNearLightning.Add(cell); // ближние
				}
			}

			// выпускаем еще пульки в обратку
			while(m_cellsNearLightning.Count > m_cellsFarLightning.Count)
			{
				// While near targets outnumber bullets, the last near cell gets its own bullet and
				// moves to the far list. With 1 far and 4 near cells, two passes leave 3 far and 2
				// near, so every remaining near cell has a bullet to reuse.
				cell = m_cellsNearLightning[m_cellsNearLightning.Count-1];
				cellObj = cell.GetComponent<EVRONIAObject>();
				dis = Vector2.Distance(new Vector2(cell.posX(), cell.posY()), new Vector2(cell0.posX(), cell0.posY()));
				
				Image line = Instantiate(m_bullet, m_bullet.transform.position, m_bullet.transform.rotation, m_bullet.transform.parent);
				line.rectTransform.anchoredPosition = new Vector2(cellWidth() * x0, -cellHeight() * y0);
				line.gameObject.SetActive(true);
				
				float xx = cell0.posX() - cell.posX();
				float angle = Mathf.Atan2(cell.posY() - cell0.posY(), xx);
				float angle0 = angle / Mathf.PI * 180;
				line.rectTransform.eulerAngles = new Vector3(0f, 0f, angle0);
				float w = line.rectTransform.rect.width * 0.8f;
				float h = line.rectTransform.rect.height;
				
				line.GetComponent<Animator>().SetBool("start", true);
				bullet = line.GetComponent<EVRONIAObject>();
				float dur = TIME_LIGHTNING_CELL * dis + 0.1f;
				bullet.moveTo(cellObj.x() + w * Mathf.Cos(angle) / 2, cellObj.y() + w * Mathf.Sin(angle) / 2, TIME_LIGHTNING_CELL * dis, 0.1f, EVRONIATweenBase.Method.Linear);
				cell.disappear(dur);
				m_cellsFarLightning.Add(cell);
				m_cellsNearLightning.Remove(cell);
				bullets.Add(bullet);
			}

			// ставим callback'и
			for(int i = 0; i < m_cellsFarLightning.Count; i++)
			{
				//--------------
				cell = m_cellsFarLightning[i];
				bullet = bullets[i];
				bullet.context(cell);
				if(i < m_cellsNearLightning.Count) // выпалила пулька
				{
					bullet.onMoveEnd = onBulletOutEnd;
				}
				else // улетела пулька
				{
					bullet.onMoveEnd = onBulletEnd;
				}
			}
		}

		//--------------------------------------------------
		protected void onBulletOutEnd(MonoBehaviour ob)
		{
			// Counts the far arrival, then re-aims from the reached cell toward the first near
			// cell. It switches to onBulletEnd, so the second arrival counts the near cell and
			// destroys the bullet.
			m_countTweensLightning--;
			// Returns early when no near cell is left.
			if(m_cellsNearLightning.Count == 0)
			{
				return;
			}
			EVRONIAObject bullet = ob as EVRONIAObject;
			Image     img    = ob.GetComponent<Image>();
			EVRONIAMatch3Cell    cell = m_cellsNearLightning[0];
			EVRONIAMatch3Cell    cell0 = bullet.context() as EVRONIAMatch3Cell;
			EVRONIAObject        cellObj = cell.GetComponent<EVRONIAObject>();
			m_cellsNearLightning.RemoveAt(0);
			float dis = Vector2.Distance(new Vector2(cell.posX(), cell.posY()), new Vector2(cell0.posX(), cell0.posY()));
			float xx = cell0.posX() - cell.posX();
			float angle = Mathf.Atan2(cell.posY() - cell0.posY(), xx);
			float angle0 = angle / Mathf.PI * 180;
			img.rectTransform.eulerAngles = new Vector3(0f, 0f, angle0);
			float w = img.rectTransform.rect.width * 0.8f;
			float h = img.rectTransform.rect.height;
			
			img.GetComponent<Animator>().SetBool("start", true);
			float dur = TIME_LIGHTNING_CELL * dis + 0.1f;
			bullet.moveTo(cellObj.x() + w * Mathf.Cos(angle) / 2, cellObj.y() + w * Mathf.Sin(angle) / 2, TIME_LIGHTNING_CELL * dis, 0.1f, EVRONIATweenBase.Method.Linear);
			cell.disappear(dur);
			bullet.onMoveEnd = onBulletEnd;
			//-----------
			if(m_countTweensLightning <= 0)
			{
				Invoke("animLightningEnd", 0.5f);
			}
		}

		//--------------------------------------------------
		protected void onBulletEnd(MonoBehaviour ob)
		{
			// The bullet is destroyed on its final arrival. The end event is delayed 0.5 s after
			// the counter reaches zero.
			Destroy(ob.gameObject);
			//-----------
			m_countTweensLightning--;
			if(m_countTweensLightning <= 0)
			{
				Invoke("animLightningEnd", 0.5f);
			}
		}

		//--------------------------------------------------
		protected void animLightningEnd()
		{
			// Releases the queued lightning step that waits on this name.
			eventSend("/event/match3/eAnimLightningEnd");
		}


		// ожидающее состояние (пользователь может провести свап)
		//--------------------------------------------------
		private void animTurnEnd()
		{
			// With no steps left, the move state becomes none. Otherwise clicks are accepted
			// again.
			if(m_model.step() == 0)
			{
				MState.noneSet();
			}
			else
			{
				MState.waitSet();
			}

			//------------------
			if(m_model.isChestDown())
			{
				MState.noneSet();
				m_model.calcInsteadSteps();
			}
			else
			{
				eventSend("/event/match3/eAnimTurnEnd", m_model.step());
				eventSend("/event/match3/eAnimProgressMulti", m_model.multi());
			}
		}

		//--------------------------------------------------
		protected void onModelInsteadStepsResult(LGEvent e)
		{
			// Replaces the queue with a fixed timeline: 1 s, the chest step waiting for
			// eAnimChestEnd, 2.3 s, then one bomb every 0.8 s per instead step. Three steps take
			// 2.4 s. That is followed by 1.5 s, the line and bomb combinations, and the turn end.
			// No points are added for these.
			VELDETOMatch3CascadeResult result = e.m_data as VELDETOMatch3CascadeResult;
			VELDETOMatch3Combination comb = null;
			m_animHandler.clear();
			m_animHandler.pause(1000);
			m_animHandler.add(animChestDown, null, "/event/match3/eAnimChestEnd");
			m_animHandler.pause(2300);
			for(int i = 0; i < result.insteadSteps().Count; i++)
			{
				//------------
				int coord = result.insteadSteps()[i];
				m_animHandler.add(animStepBomb, coord);
				m_animHandler.pause(800);
			}
			m_animHandler.pause(1500);
			m_animHandler.add(animStepBombEnd);
			//------------------
			for(int i = 0; i < result.combinations().Count; i++)
			{
				comb = result.combinations()[i];
				//-------------------
				if(comb.isTypeHorLine() || comb.isTypeVertLine())
				{
					m_animHandler.add(animCombLine, comb, "/event/match3/eAnimLineEnd_" + comb.id());
					m_animHandler.pause(200);
				}
				else if(comb.isTypeBomb())
				{
					// Bomb steps here have no end event. A 1 s pause separates them instead.
					m_animHandler.add(animCombBomb, comb);
					m_animHandler.pause(1000);
				}
			}
			m_animHandler.add(animInsteadStepsEnd);
		}

		//--------------------------------------------------
		protected void animStepBomb(int coord)
		{
			//------------
			int x = coord % m_model.width();
			int y = coord / m_model.width();
			//------------
			EVRONIAMatch3Cell cell = m_cells[x, y];
			// The cell vanishes first, and onStepBombCellDestroy builds its replacement.
			cell.onDestroy = onStepBombCellDestroy;
			cell.disappear();
		}

		//--------------------------------------------------
		protected void animStepBombEnd()
		{
			// Restores the mask disabled by onStepBombCellDestroy so the board clips again.
			maskEnable(true);
			eventSend("/event/match3/eAnimInsteadStepsBombEnd");
		}

		//--------------------------------------------------
		protected void onStepBombCellDestroy(MonoBehaviour obj)
		{
			//------------------
			eventSend("/event/match3/eAnimInsteadStepsBomb");
			EVRONIAMatch3Cell cell = obj as EVRONIAMatch3Cell;
			// The new cell keeps the old color, starts tiny at m_startBombInsteadSteps, then grows
			// and flies to its slot. Its target is posX * cellWidth, -posY * cellHeight. The mask
			// is off so the flight shows outside the board.
			EVRONIAMatch3Cell cellFeature = createAndSetCell(cell.color(), 3, cell.posX(), cell.posY());
			cellFeature.move(m_startBombInsteadSteps.x, m_startBombInsteadSteps.y);
			cellFeature.scaleTo(0.01f, 0.01f);
			cellFeature.scaleTo(1f, 1f, 0.1f, 0.2f);
			cellFeature.move(cell.posX() * cellWidth(), -cell.posY() * cellHeight(), 0.7f);
			maskEnable(false);
		}


		//--------------------------------------------------
		protected void animChestDown()
		{
			// Only the bottom row is scanned. Each chest there sends eAnimChestTitle while
			// isChestScore holds, so two chests send it twice.
			int y = m_model.height()-1;
			//--------------------
			for(int x = 0; x < m_model.width(); x++)
			{
				if(m_model.get(x, y).isFeatureChest() && m_model.isChestScore())
				{
					MState.chestSet();
					eventSend("/event/match3/eAnimChestTitle");
				}
			}
		}

		//--------------------------------------------------
		protected void onAnimChestScore(LGEvent e)
		{
			// Bottom-row chest cells are moved under the shadow's parent and brought to the front.
			// They are enlarged and raised by a third of a cell height, then disappear.
			int y = m_model.height()-1;
			//--------------------
			for(int x = 0; x < m_model.width(); x++)
			{
				//------------------
				if(m_model.get(x, y).isFeatureChest())
				{
					EVRONIAMatch3Cell cell = m_cells[x, y];
					//------------------
					if(m_shadow != null && m_shadow.transform.parent != null)
					{
						cell.transform.SetParent(m_shadow.transform.parent);
						cell.bringToFront();
						cell.scaleTo(1.4f, 1.4f, 1f, 0f);
						cell.moveTo(cell.x(), cell.y() + cellHeight() / 3, 0.9f);
					}
					cell.disappear();
				}
			}
		}

		//--------------------------------------------------
		protected void onAnimTurnEnd(LGEvent e)
		{
			// When no steps remain, the whole board drops 1 s later.
			if(m_model.step() == 0)
			{
				Invoke("fallDownAll", 1f);
			}
		}

		//--------------------------------------------------
		private void animInsteadStepsEnd()
		{
			LGES.Log("EVRONIAMatch3FieldCorner::animInsteadStepsEnd");
			eventSend("/event/match3/eAnimTurnEnd", m_model.step());
			eventSend("/event/match3/eAnimProgressMulti", m_model.multi());
		}

		//--------------------------------------------------
		protected void fallDownAll()
		{
			// Each cell drops (height + 1) rows over height * TIME_FALL_CELL seconds. With 8 rows
			// and a 131 pitch, that is 1179 px in 0.6 s, and each cell is destroyed after 0.9 s.
			m_match3.m_sounds.playFallAll();
			for(int y = 0; y < m_model.height(); y++)
			{
				for(int x = 0; x < m_model.width(); x++)
				{
					//------------------
					EVRONIAMatch3Cell cell = m_cells[x, y];
					if(cell == null)
					{
						continue;
					}
					//------------------
					EVRONIAObject cellob = cell.GetComponent<EVRONIAObject>();
					cell.move(cellob.x(), cellob.y() - (m_model.height()+1) * cellHeight(), TIME_FALL_CELL * m_model.height());
					cell.destroyWithDelay(0.9f);
				}
			}
		}


		//--------------------------------------------------
		protected void onAnimChestTitle(LGEvent e)
		{
			// The shadow is shown, set transparent and faded in as the chest title appears.
			if(m_shadow != null)
			{
				m_shadow.show();
				m_shadow.alphaTo(0f, 0f, 0f);
				m_shadow.alphaTo(1f, 0.4f, 0f);
			}
		}

		//--------------------------------------------------
		protected void onAnimChestEnd(LGEvent e)
		{
			// The shadow is hidden again when the chest step ends.
			if(m_shadow != null)
			{
				m_shadow.hide();
			}
		}

	}
}
