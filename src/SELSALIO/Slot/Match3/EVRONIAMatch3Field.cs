/*
 * Renders a match-3 board as UI images and turns model events into queued animations. initField
 * builds a grid of cell views from the model and subscribes the handlers. Player clicks go through
 * click, which either applies a toggled booster or records two selections and asks the model to
 * swap. Model events push animation steps onto the animation handler in a fixed order: cascade
 * start, lightning, type-1, lines, bombs, then falls; many steps wait on a named event that this
 * class sends when its tweens or effects finish. Shared state is the cell array, which is
 * rewritten as cells fall, plus counters of pending fall and lightning tweens.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;


namespace SELSALIO.Slot.Match3
{
	//
	// Match3 Board
	//
	public class EVRONIAMatch3Field : EVRONIAObject, ILGVMatch3Field
	{
		// cell
		public	Image				m_cell;
		// hor line
		public	Image				m_lineHor;
		// vert line
		public	Image				m_lineVert;
		// bomb explosion
		public	Image				m_explosion;
		// bullet for lightning
		public	Image				m_bullet;
		//
		public	EVRONIAMatch3Boosters	m_boosters	= null;
		//
		[SerializeField]
		protected	EVRONIAObject			m_shadow	= null;
		//
		public	LGWMatch3			m_match3	= null;
		//
		[SerializeField]
		protected	int					m_cellWidth		= 131;	// cell width 
		/// <summary>
		/// Cell sizes are the grid pitch in anchored units: column x sits at width*x and row y at
		/// -height*y, so rows grow downward. With 131, cell (2,3) lands at (262, -393).
		/// </summary>
		[SerializeField]
		protected	int					m_cellHeight	= 131;	// cell height
		//
		[SerializeField]
		protected Vector2 			m_startBombInsteadSteps	= new Vector2 (-280f, 150f);
		//
		public static float			TIME_SWAP		= 0.14f;			// swap 2 cells time
		/// <summary>
		/// Per-row fall time: a drop of n rows takes TIME_FALL_CELL*n seconds, divided by 1.5 when
		/// n is above 5.
		/// </summary>
		public static float			TIME_FALL_CELL	= 0.075f;			// fall 1 cell time
		/// <summary>
		/// Set in initField to (height+1)*TIME_FALL_CELL. animFalls uses it as the timeout for
		/// forcing the fall-end event. For a height of 8 that is 9*0.075 = 0.675 s.
		/// </summary>
		public		float			m_timeFallMax;				    	// max. fall time
		/// <summary>
		/// Bullet flight time per unit of grid distance. A bullet to a cell at distance 3 flies for
		/// 0.24 s, and that cell disappears 0.1 s later.
		/// </summary>
		public static float			TIME_LIGHTNING_CELL	= 0.08f;		// flight for lightning for 1 cell
	
		// GameObjects By field
		private	EVRONIAMatch3Cell[,]	m_cells;				// 2D array with cells
	
		// Data
		private	VELDETOMatch3Model		m_model;				// data model
		//
		private	EVRONIAAnimHandler		m_animHandler;			// animation turn queue
		//
		private	Mask				m_mask			= null;				// mask
		
		//
		//	Positions after swap
		//
		private	int					m_firstX;				// X first cell
		private	int					m_firstY;				// Y first cell
		private	int					m_secondX;				// X second cell
		private	int					m_secondY;				// Y second cell
		/// <summary>
		/// Selection state for click: both false means nothing is picked, and first alone means one
		/// cell is highlighted and waiting for a partner. doSwapCells resets both.
		/// </summary>
		private	bool				m_isFirst;				// first click is done
		private	bool				m_isSecond;				// second click is done
		// number of swap animations
		private	int					m_nbSwaps;
		//
		//	animattion fall
		//
		private	int					m_countTweensFall;				// fall animations number
		//
		//	animation lightning
		//
		private	int						m_countTweensLightning;		// lightning animations number
		/// <summary>
		/// Cells within distance 2 of the lightning origin. None gets a direct bullet unless the
		/// balancing loop moves it to the far list; the rest are reached by chaining a bullet from
		/// a far cell in onBulletOutEnd.
		/// </summary>
		private	List<EVRONIAMatch3Cell>		m_cellsNearLightning;		// near cells for lightning stream
		/// <summary>
		/// Cells hit by a bullet fired straight from the origin. Index i here matches index i of
		/// the local bulletList in animCombLightning.
		/// </summary>
		private	List<EVRONIAMatch3Cell>		m_cellsFarLightning;		// far cells for lightning stream
		//
		private	List<EVRONIAMatch3Cell>		m_cellsFall;			// cells with move animation
		/// <summary>
		/// Kept so animFallsTerminate can name the level-specific fall-end event once the timeout
		/// fires.
		/// </summary>
		private	VELDETOMatch3CascadeResult	m_lastResult;			// cascade combination after ended fall animation
		//
		//	points
		//
		protected	long		m_points;				// points in turn
		/// <summary>
		/// Threshold read from the model at init. pointsAdd pauses the queue when m_points first
		/// reaches it in gamble mode.
		/// </summary>
		protected	long		m_doublewin;			// amount for gamble
	
		//
		//	Awake
		//
		private void Awake()
		{
		}
	
		//
		//	init field
		//
		public void	initField()
		{
			//
			clear();
			//
			m_model = m_match3.model();
			//
			m_animHandler	= GetComponent<EVRONIAAnimHandler>();
			//
			if (m_shadow)
			{
				// The shadow stays hidden until onAnimChestTitle shows it.
				m_shadow.hide();
			}
			//
			m_mask = GetComponentInParent<Mask>();
			//
			m_cell.gameObject.SetActive(true);
			//
			// 2D array for cells
			m_cells = new EVRONIAMatch3Cell[m_model.width(), m_model.height()];
			// loop : line
			for (int line = 0; line < m_model.height(); line++)
			{
				// loop : cells in line
				for (int pos = 0; pos < m_model.width(); pos++)
				{
					//
					Image	cell = Instantiate(m_cell, m_cell.transform.position, m_cell.transform.rotation, m_cell.transform.parent);
					cell.rectTransform.anchoredPosition = new Vector2(m_cellWidth * pos, -m_cellHeight * line);
					//
					EVRONIAMatch3Cell	match3Cell = cell.GetComponent<EVRONIAMatch3Cell>();
					//
					VELDETOMatch3Cell	cellData = m_model.get(pos, line);
					// The view starts from the model's colors and features, so the view and the
					// model agree before any turn.
					match3Cell.setContent(cellData.color(), cellData.feature());
					match3Cell.setPosition(pos, line);
					//
					//	put to array
					m_cells[pos, line] = match3Cell;
				}
			}
			
			// 
			m_cell.gameObject.SetActive(false);
			//
			m_lineHor.gameObject.SetActive(false);
			//
			m_lineVert.gameObject.SetActive(false);
			//
			m_explosion.gameObject.SetActive(false);
			//
			m_bullet.gameObject.SetActive(false);
			//
			m_isFirst	= false;
			// No cell is selected and no swap is counted at the start.
			m_isSecond	= false;
			m_nbSwaps	= 0;
			//
			// fall
			m_countTweensFall = 0;
			m_cellsFall = new List<EVRONIAMatch3Cell>();
			// The counter and the list are emptied again at the start of every animFalls.
			m_timeFallMax = (m_model.height() + 1) * TIME_FALL_CELL;
			//
			m_doublewin	= m_model.doublewin();
			//
			eventSign(                                           "/event/match3/eModelSwap",                  onModelSwap);
			eventSign(                         "/event/match3/eModelCascadeResultFirst",  onModelCascadeResultFirst);
			eventSign(                                 "/event/match3/eModelCascadeResult",           onModelCascadeResult);
			eventSign(                                          "/event/match3/eModelTurnEnd",                   onModelTurnEnd);
			eventSign(                              "/event/match3/eModelInsteadStepsResult",       onModelInsteadStepsResult);
			eventSign(                                                   "/event/match3/eAnimTurnEnd",                    onAnimTurnEnd);
			eventSign(                                                 "/event/match3/eAnimChestTitle",                  onAnimChestTitle);
			eventSign(                                                 "/event/match3/eAnimChestScore",                  onAnimChestScore);
			eventSign(                                                   "/event/match3/eAnimChestEnd",                    onAnimChestEnd);
		}
		
		//
		// data clear
		//
		public void		clear ()
		{
			//
			if (m_cells != null) 
			{
				// all all cells
				EVRONIAMatch3Cell[,]	array = m_cells;
				// The loops read bounds straight from the array, so they cover whatever size the
				// previous initField allocated.
				int y1 = array.GetUpperBound(0);
				int y2 = array.GetUpperBound(1);
				// loop by y
				for( int y = array.GetLowerBound(0); y <= y1; ++y )
				{
					// loop by range
					for( int x = array.GetLowerBound(1); x <= y2; ++x )
					{
						//
						EVRONIAMatch3Cell	cell = m_cells[y,x];
						// retire animate
						if (cell != null) {
							// Every existing view cell is retired before the array is dropped. The
							// grid is rebuilt from scratch afterwards.
							cell.retire(true);
						}
					}
				}
			}
			// 
			m_cells		= null;
			//
			m_points	= 0;

			//
			eventUnsign(                                         "/event/match3/eModelSwap",                  onModelSwap);
			eventUnsign(                       "/event/match3/eModelCascadeResultFirst",  onModelCascadeResultFirst);
			eventUnsign(                               "/event/match3/eModelCascadeResult",           onModelCascadeResult);
			eventUnsign(                                        "/event/match3/eModelTurnEnd",                   onModelTurnEnd);
			eventUnsign(                            "/event/match3/eModelInsteadStepsResult",       onModelInsteadStepsResult);
			eventUnsign(                                                 "/event/match3/eAnimTurnEnd",                    onAnimTurnEnd);
			eventUnsign(                                               "/event/match3/eAnimChestTitle",                  onAnimChestTitle);
			eventUnsign(                                               "/event/match3/eAnimChestScore",                  onAnimChestScore);
			eventUnsign(                                                 "/event/match3/eAnimChestEnd",                    onAnimChestEnd);
		}
		
		//
		// data retire
		//
		override protected	void		onRetire	()
		{
			//
			eventUnsign(                       "/event/match3/eModelCascadeResultFirst",  onModelCascadeResultFirst);
			// Drops the cascade, turn, chest and instead-steps handlers before base.onRetire runs.
			eventUnsign(                               "/event/match3/eModelCascadeResult",           onModelCascadeResult);
			eventUnsign(                                        "/event/match3/eModelTurnEnd",                   onModelTurnEnd);
			eventUnsign(                            "/event/match3/eModelInsteadStepsResult",       onModelInsteadStepsResult);
			eventUnsign(                                                 "/event/match3/eAnimTurnEnd",                    onAnimTurnEnd);
			eventUnsign(                                               "/event/match3/eAnimChestTitle",                  onAnimChestTitle);
			eventUnsign(                                               "/event/match3/eAnimChestScore",                  onAnimChestScore);
			eventUnsign(                                                 "/event/match3/eAnimChestEnd",                    onAnimChestEnd);
			//
			base.onRetire();
		}
		
		//
		//	Mask enable
		//
		public	void	maskEnable	(bool en)
		{
			// If no Mask is found among the parents, masking can't be toggled and the call does
			// nothing.
			if (m_mask == null) {
				return;
			}
			//
			m_mask.enabled = en;
			//
			Image	image = m_mask.GetComponent<Image>();
			// The Mask and the Image on the same object are switched together. Turning both off
			// stops the clipping and hides the mask graphic.
			image.enabled	= en;
		}
		
		//
		//	get window
		//
		public	LGWMatch3	match3Window	()
		{
			return	m_match3;
		}
		
		//
		//	get cell width
		//
		public	float		cellWidth	()
		{
			return	m_cellWidth;
		}
	
		//
		//	get cell height
		//
		public	float		cellHeight	()
		{
			return	m_cellHeight;
		}
		
		//
		//	get cell by coordinates
		//
		public	EVRONIAMatch3Cell		getCell	(int x, int y)
		{
			// The array is indexed column first, then row, to match initField's [width, height]
			// allocation.
			return m_cells[x,y];
		}
		
		//
		//	set cell by coordinates
		//
		public	void				setCell	(EVRONIAMatch3Cell cell, int x, int y)
		{
			// The cell's stored coordinates are updated before it is placed in the array, so
			// posX/posY stay in step with its slot.
			cell.setPosition(x, y);
			m_cells[x, y] = cell;
		}
		
		//
		// create cell
		//
		public	EVRONIAMatch3Cell		createCell	(int color, int feature, int posX, int posY)
		{
			//
			Image				cell		= Instantiate(m_cell, m_cell.transform.position, m_cell.transform.rotation, m_cell.transform.parent);
			// Unlike createAndSetCell, this neither stores the cell in m_cells nor sets its
			// position. addAndDown does both and animFalls stores it later.
			cell.rectTransform.anchoredPosition = new Vector2(m_cellWidth * posX, -m_cellHeight * posY);
			//
			EVRONIAMatch3Cell		matchCell	= cell.GetComponent<EVRONIAMatch3Cell>();
			matchCell.setContent				(color, feature);
			matchCell.gameObject.SetActive	(true);
			//
			return matchCell;
		}
	
		//
		// create and put cell by x, y
		//
		public	EVRONIAMatch3Cell	createAndSetCell	(int color, int feature, int x, int y)
		{
			//
			Image				cell		= Instantiate(m_cell, m_cell.transform.position, m_cell.transform.rotation, m_cell.transform.parent);
			// Whatever view was already in slot [x,y] is overwritten in the array without being
			// retired.
			cell.rectTransform.anchoredPosition = new Vector2(m_cellWidth * x, -m_cellHeight * y);
			//
			EVRONIAMatch3Cell		matchCell	= cell.GetComponent<EVRONIAMatch3Cell>();
			matchCell.setContent		(color, feature);
			matchCell.gameObject.SetActive	(true);
			matchCell.setPosition			(x, y);
			//
			m_cells[x,y] = matchCell;
			//
			return matchCell;
		}
		//
		// create and set next cell
		//
		public	EVRONIAMatch3Cell	createNextCell		(EVRONIAMatch3Cell cell)
		{
			//
			return createAndSetCell				(cell.colorNext(), cell.featureNext(), cell.posX(), cell.posY());
		}
		
		//
		//	Player click and swap, start animations
		//
		public	void	click	(int x, int y)
		{
			// only if "WAIT"
			if (MState.isWait() == false) {
				// Clicks are ignored unless MState reports the waiting state, for example while
				// animations run.
				return;
			}
			
			// This is the model's data for the clicked cell. Freezing and chest checks are read
			// from the model, not the view.
			VELDETOMatch3Cell		cell = m_model.get(x, y);
			// booster enable
			int					boosterOn	= 0;
			//
			if (m_boosters != null) 
			{
				// nado mne znat', kakoy bustros vklychen
				boosterOn = m_boosters.toggleOn();
				// booster selected
				if (boosterOn > 0)
				{
					// No booster can target a chest or a freezing cell. The click is simply
					// dropped.
					if (cell.isFeatureChest() || cell.isFeatureFreezing())	{
						return;
					}
					//
					EVRONIAMatch3Cell		theCell = m_cells[x, y];
					//
					normal ();
					// 
					if (boosterOn == VELDETOMatch3Model.BOOSTER_CELL_DEL) {
						//
						MState.swapSet();
						//
						m_model.cellDel(x, y);
						//
						m_boosters.boosterUse(boosterOn);
						// The cell-delete booster moves to the swap state and lets the model
						// remove the cell. onModelSwap skips the swap animation while
						// m_model.isCellDel() is true.
						return;
					}
					else if (boosterOn == VELDETOMatch3Model.BOOSTER_LINE) {
						//
						m_model.setCell(x, y, theCell.color(), VELDETOMatch3ModelBase.F_HOR_LINE);
						// The line, bomb and lightning boosters rewrite the clicked cell's feature
						// in both the model and the view, keeping its color. No swap happens and
						// the state does not change.
						theCell.setContent(theCell.color(), VELDETOMatch3ModelBase.F_HOR_LINE);
						//
						m_boosters.boosterUse(boosterOn);
						return;
					}
					else if (boosterOn == VELDETOMatch3Model.BOOSTER_BOMB) {
						//
						m_model.setCell(x, y, theCell.color(), VELDETOMatch3ModelBase.F_BOMB);
						theCell.setContent(theCell.color(), VELDETOMatch3ModelBase.F_BOMB);
						//
						m_boosters.boosterUse(boosterOn);
						return;
					}
					else if (boosterOn == VELDETOMatch3Model.BOOSTER_LIGHTNING) {
						//
						m_model.setCell(x, y, theCell.color(), VELDETOMatch3ModelBase.F_LIGHTNING);
						theCell.setContent(theCell.color(), VELDETOMatch3ModelBase.F_LIGHTNING);
						//
						m_boosters.boosterUse(boosterOn);
						return;
					}
				}
			}
			//
			//
			if (m_isFirst == false) 
			{
				// cannot select if freezing
				if (cell.isFeatureFreezing()) {
					return;
				}
				// 
				m_isFirst	= true;
				m_isSecond	= false;
				//
				normal ();
				//
				m_firstX	= x;
				m_firstY	= y;
				//
				m_cells[x, y].select (true);
			}
			else if (m_isFirst == true && m_isSecond == false) 
			{
				// cannot select if freezing
				if (cell.isFeatureFreezing()) {
					return;
				}
				//
				m_isSecond	= true;
				//
				m_secondX	= x;
				m_secondY	= y;
				//
				if (m_secondX == m_firstX && m_secondY == m_firstY) 
				{
					m_cells[x, y].normal();
					m_isFirst = false;
					m_isSecond = false;
				}
				else 
				{
					
					// A toggled booster that the branches above don't handle falls through to
					// here. With SWAP_FAR, the two picked cells need not be neighbours.
					if (boosterOn == VELDETOMatch3Model.BOOSTER_SWAP_FAR) {
						//
						m_model.setBoosterSwapFar(true);
						//
						doSwapCells ();
						//
						if (m_boosters != null) {
							m_boosters.boosterUse(boosterOn);
						}
						return;
					}
					else if (m_model.isNeighbours(m_firstX, m_firstY, m_secondX, m_secondY)) 
					{
						// Adjacent cells, as judged by the model, are swapped.
						doSwapCells ();
					}
					else
					{
						//
						m_isFirst	= true;
						// A second click on a non-adjacent cell becomes the new first selection
						// instead of a swap.
						m_isSecond	= false;
						//
						normal ();
						//
						m_firstX	= x;
						m_firstY	= y;
						//
						m_cells[x, y].select (true);
					}
				}
			}
		}
		
		//
		//	call normal for all cells
		//
		public	void	normal()
		{
			// Resets every cell's highlight. Every slot must hold a cell here, or the call fails
			// on a null entry.
			for (int line = 0; line < m_model.height(); line++) 
			{
				for (int pos = 0; pos < m_model.width(); pos++) {
					m_cells[pos, line].normal ();
				}
			}
		}
		
		//
		//	put cells
		//
		public	void	swapCells (int fx, int fy, int sx, int sy)
		{
			//
			if (fx < 0 || fy < 0 || sx < 0 || sy < 0)
			{
				// The out-of-range checks make swapCells a no-op for coordinates off the board.
				// Unlike click, it skips the selection and freezing rules.
				return;
			}
			//
			if (fx >= m_model.width() || sx >= m_model.width() || fy >= m_model.height() || sy >= m_model.height())
			{
				return;
			}
			
			//
			m_firstX	= fx;
			m_firstY	= fy;
			m_secondX	= sx;
			m_secondY	= sy;
			
			//
			doSwapCells();
		}
		
		
		//
		//	Swap cells by m_firstX, m_firstY, m_secondX, m_secondY
		//
		protected	void	doSwapCells ()
		{
			//
			MState.swapSet();
			//
			m_isFirst	= false;
			// The selection and the swap counter are reset, and the queue is emptied, before the
			// model swap, so this swap's animations start fresh.
			m_isSecond	= false;
			//
			m_animHandler.clear ();
			//
			m_nbSwaps = 0;
			
			//
			normal();
			
			//
			//
			if (m_model.swapBalls (m_firstX, m_firstY, m_secondX, m_secondY) == false) 
			{
				// A swap the model rejects plays the unswap animation at once, outside the
				// animation queue.
				animUnswap ();
			}
		}
	
		//
		//	anim for unswap
		//
		protected	void	animUnswap ()
		{
			// m_cells is left untouched, matching a swap the model did not accept. Each cell
			// animates using the other's coordinates.
			m_match3.m_sounds.playUnswap();
			//
			EVRONIAMatch3Cell	cell1 = m_cells[m_firstX, m_firstY];
			EVRONIAMatch3Cell	cell2 = m_cells[m_secondX, m_secondY];

			cell1.unswapTo(cell2.posX(), cell2.posY());
			cell2.unswapTo(cell1.posX(), cell1.posY());
		}
	
		//
		//	anim for swap
		//
		protected	void	animSwap ()
		{
			// Only the views move here. The array and the model are not changed by this method.
			m_match3.m_sounds.playSwap();
			//
			EVRONIAMatch3Cell	cell1 = m_cells[m_firstX, m_firstY];
			EVRONIAMatch3Cell	cell2 = m_cells[m_secondX, m_secondY];

			// 1st cell
			cell1.swapTo(cell2.posX(), cell2.posY());
			// 2nd cell
			cell2.swapTo(cell1.posX(), cell1.posY());
		}
	
		//
		//	Increment number of swaps
		//
		public	void	nbSwapIncrement ()
		{
			//
			m_nbSwaps ++;
			//
			if (m_nbSwaps >= 2) 
			{
				//
				eventSend("/event/match3/eSwapEnd", null, 0);
			}
		}
	
		//
		//	Get number swaps
		//
		public	int	nbSwaps ()
		{
			// nbSwapIncrement sends eSwapEnd once the count reaches 2 after doSwapCells reset it.
			// onModelSwap queues animSwap to wait for that event.
			return 	m_nbSwaps;
		}
	
		//
		//	Model event : Swap
		//
		protected	void	onModelSwap (LGEvent e)
		{
			VELDETOMatch3CascadeResult	result = e.m_data as VELDETOMatch3CascadeResult;
			
			//
			if (!m_model.isCellDel()) 
			{
				// The swap animation step waits on eSwapEnd. In cell-delete mode no cells move, so
				// only the combinations are queued.
				m_animHandler.add(animSwap, null, "/event/match3/eSwapEnd");
			}
			
			//
			animCombsAdd (result);
		}
	
		//
		//	Model event : first Cascade
		//
		protected	void	onModelCascadeResultFirst (LGEvent e)
		{
			// Only falls are queued, because the first cascade carries no combinations but may
			// carry fill boards.
			VELDETOMatch3CascadeResult	result = e.m_data as VELDETOMatch3CascadeResult;
			//
			Debug.Log("onModelCascadeResultFirst level=" + result.level());
			
			// --------------------------------
			// animFalls requires prepared boards: start, fall and fill.
			// cascade doesn't have combinations, but in some cases it has non-empty boards.
			// these boards return from forse-fall and from insteaded steps to caller function.
			animFallsAdd (result);
		}
	
		//
		//	Model event : Cascade
		//
		protected	void	onModelCascadeResult (LGEvent e)
		{
			VELDETOMatch3CascadeResult	result = e.m_data as VELDETOMatch3CascadeResult;

			//
			animCombsAdd (result);
			// Combinations are queued before falls, so the fall for a cascade level begins only
			// after that level's destruction animations.
			animFallsAdd (result);
		}
	
		//
		//	Model event : Turn End
		//
		protected	void	onModelTurnEnd (LGEvent e)
		{
			//
			LGES.Log("onModelTurnEnd", false);
			//
			m_animHandler.add(animTurnEnd);
		}
		
		//
		//	Increase points
		//
		protected	void	pointsAdd (VELDETOMatch3Combination comb)
		{
			// The gain is the combination score times the model price. For example, score 5 at
			// price 10 adds 50.
			long	add	= comb.score() * m_model.price();
			long	old	= m_points;
			
			//
			m_points	+= add;
			//
			if (m_model.isGamble() && m_points >= m_doublewin && old < m_doublewin) {
				// Pauses only on the crossing. With a threshold of 100, going from 80 to 130
				// pauses 1.8 s, and a later add starting from 130 does not.
				m_animHandler.pause(1800);
			}
		}
	
		//
		//	Next Animations for combinations
		//
		protected	void	animCombsAdd (VELDETOMatch3CascadeResult result)
		{
			//
			m_animHandler.add(animCascadeStart, result);
			//
			if (result.level() > 1) 
			{
				// Cascades after the first get an extra 200 ms gap before their combinations.
				m_animHandler.pause(200);
			}
			
			
			//
			// 1st Lightning
			//
			VELDETOMatch3Combination	combination = null;
			// Four passes over the same list fix the playback order: lightning, type-1, lines,
			// then bombs.
			for (int i = 0; i < result.combinations().Count; i++) 
			{
				combination = result.combinations()[i];
				// Each lightning step waits for eAnimLightningEnd, which animLightningEnd sends
				// once every bullet has landed.
				if (combination.isTypeLightning()) {
					//
					m_animHandler.add(animCombLightning, combination, "/event/match3/eAnimLightningEnd");
					//
					pointsAdd		(combination);
				}
			}
			
			//
			// 2nd, line
			//
			for (int i = 0; i < result.combinations().Count; i++) 
			{
				combination = result.combinations()[i];
				
				// Type-1 steps have no completion event, so a fixed 400 ms pause stands in for
				// one.
				if (combination.isType1()) 
				{
					//
					m_animHandler.add(animCombType1, combination);
					//
					m_animHandler.pause(400);
					//
					pointsAdd		(combination);
				}
			}
			
			//
			// Hor and Vert
			//
			for (int i = 0; i < result.combinations().Count; i++) 
			{
				combination = result.combinations()[i];
				// The combination id in the event name keeps the completions of two line effects
				// from being confused.
				if (combination.isTypeHorLine() || combination.isTypeVertLine()) {
					//
					m_animHandler.add(animCombLine, combination, "/event/match3/eAnimLineEnd_" + combination.id());
					//
					pointsAdd		(combination);
				}
			}
			
			//
			// Bomb
			//
			for (int i = 0; i < result.combinations().Count; i++) 
			{
				combination = result.combinations()[i];
				if (combination.isTypeBomb()) {
					//
					m_animHandler.add(animCombBomb, combination, "/event/match3/eAnimExplosionEnd_" + combination.id());
					//
					pointsAdd		(combination);
				}
			}
		}
		
		//
		//	Next animations for falls
		//
		protected	void	animFallsAdd (VELDETOMatch3CascadeResult result)
		{
			// Falls are queued only when the result has a fill board. The level in the event name
			// ties completion to this cascade.
			if (result.boardFill() != null) 
			{
				//
				m_animHandler.add(animFalls, result, "/event/match3/eAnimCascadeFallEnd_" + result.level());
			}
		}
	
		//
		// Cascade start
		// Send event before falls, explosion and lightning
		//
		protected	void	animCascadeStart (object res)
		{
			// This runs as the first queued step of each cascade, so the event comes before that
			// cascade's effects and falls.
			VELDETOMatch3CascadeResult	result	= res as VELDETOMatch3CascadeResult;
			//
			eventSend("/event/match3/eAnimCascadeStart", result);
		}
		
		//
		//	Falls
		//
		protected	void	animFalls (object res)
		{
			// The order matters. Existing cells shift first, new cells are created, and only then
			// is m_cells rewritten, so shiftEmptiness reads every cell from its pre-fall slot.
			VELDETOMatch3CascadeResult	result	= res as VELDETOMatch3CascadeResult;
			//
			m_countTweensFall	= 0;
			//
			m_cellsFall.Clear();
			
			//
			shiftEmptiness (result);
			
			//
			if (fillEmptiness (result) <= 3) {
				// fillEmptiness returns the largest number of new cells in any column. Up to 3
				// plays the short fall sound; more plays the long one.
				m_match3.m_sounds.playFall ();
			}
			else {
				m_match3.m_sounds.playFallLong ();
			}
			//
			// set in cells
			for (int i = 0; i < m_cellsFall.Count; i++) 
			{
				EVRONIAMatch3Cell	cellV = m_cellsFall[i]; 
				setCell (cellV, cellV.posX(), cellV.posY());
			}
			
			//
			m_lastResult		= result;
			// This is a fallback in case tween callbacks never bring the counter to zero. Both
			// completion handlers cancel it.
			Invoke ("animFallsTerminate", m_timeFallMax);
		}
	
		//
		//	forced event on timeout ("add" event was not arrived)
		//
		protected	void	animFallsTerminate ()
		{
			// The counter is reset so a late tween callback can't take it to zero and send the
			// event again.
			m_countTweensFall = 0;
			// 
			eventSend("/event/match3/eAnimCascadeFallEnd_" + m_lastResult.level(), null);
		}
		
		//
		//	Shift board from down to up
		//
		protected	void	shiftEmptiness (VELDETOMatch3CascadeResult result)
		{
			// For each non-empty cell, the empty slots below it in its column give its drop. If
			// rows 2 and 4 of five are empty, rows 0, 1 and 3 drop by 2, 2 and 1 into rows 2, 3
			// and 4.
			VELDETOMatch3Board	boardEmptiness = result.boardEmptiness();
			
			// loop column index
			for (int x = 0; x < boardEmptiness.width(); x++){
				// loop row index
				for (int y = 0; y < boardEmptiness.height(); y++){		
					
					// if not empty
					if (!boardEmptiness.empty(x, y)) {
						// calc. empty space under it
						int shift = 0;
						// The scan runs downward from the row below the cell to the bottom.
						for (int yy = y + 1 ; yy < boardEmptiness.height(); yy++) {
							// empty ?
							if (boardEmptiness.empty(x, yy)) {
								shift++;
							}
						}
						// if non-zero, then shift down
						if (shift > 0) {
							// Cells with nothing empty below them stay put and start no tween.
							downShiftOneCell(result, x, y, shift);
						}
					}
				}
			}
		}
	
		//
		// down shift one cell
		//
		protected	void	downShiftOneCell (VELDETOMatch3CascadeResult result, int x, int y, int shift)
		{
			// The view reads the cell from its pre-fall slot, because m_cells is not updated until
			// animFalls finishes both passes.
			EVRONIAMatch3Cell	cell = getCell (x, y);
			//
			cell.bringToFront();
			//
			EVRONIAObject		obj = cell.obj();
			//
			float		speed = (shift > 5) ? 1.5f : 1.0f;
			// Long drops run faster. Shift 5 takes 0.075*5 = 0.375 s, while shift 6 takes
			// 0.075*6/1.5 = 0.3 s.
			float		time = TIME_FALL_CELL * shift / speed;
	
			//
			m_countTweensFall	++;
			//
			obj.onMoveEnd	= onShift;
			// The context lets onShift recover the cascade result and name the level-specific
			// event.
			obj.context		(result);
			//
			obj.moveTo(obj.x(), obj.y() - shift * m_cellHeight, time, 0, EVRONIATweenBase.Method.EaseInOut);
			//
			cell.setPosition(x, y + shift);
			//
			m_cellsFall.Add(cell);
		}
	
		//
		// Move cell to
		//
		protected	void	onShift (MonoBehaviour ob)
		{
			//
			m_countTweensFall	--;
			//
			if (m_countTweensFall == 0) 
			{
				// Only the callback that brings the shared counter to zero reports completion. It
				// then cancels the timeout so the event is sent once.
				VELDETOMatch3CascadeResult	result = (ob as EVRONIAObject).context() as VELDETOMatch3CascadeResult;
				//
				CancelInvoke("animFallsTerminate");
				// send event that falls animation is terminated
				eventSend("/event/match3/eAnimCascadeFallEnd_" + result.level(), null);
			}
		}
	
		//
		//	Fill cell in empty cell
		//
		protected	int		fillEmptiness (VELDETOMatch3CascadeResult result)
		{
			// empty board
			VELDETOMatch3Board	boardEmptiness = result.boardEmptiness();
			// The largest per-column count of unoccupied slots is tracked and returned to choose
			// the fall sound.
			int 			count = 0;
			
			// loop column index
			for (int x = 0; x < boardEmptiness.width(); x++)
			{
				// calc number of count in column
				int	emptyCount = 0;
				for (int y = 0; y < boardEmptiness.height(); y++){		
					
					// if empty
					if (!boardEmptiness.occupied(x, y)) {
						//
						emptyCount++;
					}
				}
				//
				if (emptyCount > 0) 
				{
					//
					if (emptyCount > count) {
						// count keeps the running maximum over all columns.
						count = emptyCount;
					}
					//
					addAndDown (result, x, emptyCount);
				}
			}
			//
			return count;
		}
	
		//
		//	animation add and down
		//
		protected	void	addAndDown (VELDETOMatch3CascadeResult result, int x, int count)
		{
			// filled board with cells
			VELDETOMatch3Board	boardFill = result.boardFill();	
			//
			for (int y = 0; y < count; y++) 
			{
				//
				VELDETOMatch3Cell		cell	= boardFill.get(x, y);
				//
				EVRONIAMatch3Cell		ccell	= createCell(cell.color(), cell.feature(), x, y - count);
				//
				EVRONIAObject		obj = ccell.obj();
				//
				float		speed = (count > 5) ? 1.5f : 1.0f;
				// New cells start count rows above their target and fall count rows. For count 2,
				// row 0 starts at row -2 and row 1 at row -1, each taking 0.15 s.
				float		time = TIME_FALL_CELL * count  / speed;
				
				//
				m_countTweensFall	++;
				
				//
				obj.context			(result);
				// These tweens share m_countTweensFall with the shifted cells. Whichever handler
				// sees zero sends the level's fall-end event.
				obj.onMoveEnd = onAddAndDown;
				//
				obj.moveTo(obj.x(), -y * m_cellHeight, time, 0, EVRONIATweenBase.Method.EaseInOut);
	
				//
				ccell.setPosition(x, y);
				//
				m_cellsFall.Add(ccell);
			}
		}
	
		//
		//	shift end
		//
		protected	void	onAddAndDown (MonoBehaviour ob)
		{
			//
			m_countTweensFall	--;
			//
			if (m_countTweensFall == 0) 
			{
				//
				m_match3.m_sounds.playFallEnd ();
				
				//
				VELDETOMatch3CascadeResult	result = (ob as EVRONIAObject).context() as VELDETOMatch3CascadeResult;
				//
				CancelInvoke("animFallsTerminate");
				// send event that falls animation is terminated
				eventSend("/event/match3/eAnimCascadeFallEnd_" + result.level(), null);
			}
		}
	
	
		//
		//	T1 combination destroy animation
		//
		protected	void	animCombType1 (object combination)
		{
			VELDETOMatch3Combination		comb = (combination as VELDETOMatch3Combination);
			//
			eventSend("/event/match3/eAnimCombStart", comb);
			//
			VELDETOMatch3CascadeResult		result	= comb.cascadeResult();
			// The start board is the layout before this cascade; the emptiness board is the layout
			// after the combinations were removed.
			VELDETOMatch3Board				boardStart	= result.boardStart();
			VELDETOMatch3Board				boardEmpt	= result.boardEmptiness();
			
			// loop body cell coordinates
			for (int i = 0; i < comb.count(); i++) 
			{
				//
				int		coord	= comb.coord(i);
				// Body coordinates are linear indices, row times width plus column. With width 8,
				// index 19 gives x 3 and y 2.
				int		posX	= coord % m_model.width();
				int		posY	= coord / m_model.width();
				//
				EVRONIAMatch3Cell	cell	= getCell(posX, posY);
				//
				VELDETOMatch3Cell	cellDataStart	= boardStart.get(posX, posY);
				// The emptiness board shows what should remain at this slot after the combination.
				VELDETOMatch3Cell	cellDataEmpt	= boardEmpt.get(posX, posY);
				//
				if (cellDataEmpt.isFeature()) 
				{
					//
					int		featColor	= cellDataEmpt.color();
					int		featFeature	= cellDataEmpt.feature();
					int		px			= posX;
					int		py			= posY;
					// When a feature remains at the slot, the cell disappears, and its onDestroy
					// creates a replacement with that color and feature through createNextCell.
					cell.setNext(featColor, featFeature, px, py);
					//
					cell.onDestroy = onDisappearCellWithFeature;
					//
					cell.disappear();
				}
				else if (cellDataStart.isFeatureFreezing()) 
				{
					//
					cell.disappear();
				}
				else if (!cellDataStart.isFeature()) {
					//
					cell.disappear();
				}
			}
			//
		}
		
		//
		// Cell destroy: Feature on cell
		//
		protected	void	onDisappearCellWithFeature (MonoBehaviour ob)
		{
			// createNextCell builds the new view from the values stored by setNext and places it
			// in the cell's own slot.
			EVRONIAMatch3Cell		cell	= ob as EVRONIAMatch3Cell;
			//
			createNextCell(cell);
		} 
			
		//
		//	animate combination: hor and vert lines
		//
		protected	void	animCombLine (object combination)
		{
			VELDETOMatch3Combination		comb = (combination as VELDETOMatch3Combination);
			//
			eventSend("/event/match3/eAnimCombStart", comb);
			//
			VELDETOMatch3Board				board	= comb.cascadeResult().boardEmptiness();
			// After the loop, x and y hold the last body cell's coordinates. The line effect is
			// placed by them.
			int							x		= 0;
			int							y		= 0;
	
			//
			Debug.Log ("m_model.isInsteadSteps ()=" + m_model.isInsteadSteps ());
			//
			for (int i = 0; i < comb.count(); i++) 
			{
				//
				int		coord	= comb.coord(i);
				// Same linear decoding as in animCombType1.
				x	= coord % m_model.width();
				y	= coord / m_model.width();
				//
				EVRONIAMatch3Cell	cell	= getCell(x, y);
				//
				VELDETOMatch3Cell	cellData	= board.get(x, y);
				//
				if (cellData.isFeature() && !m_model.isInsteadSteps()) {
					//
					cell.setContent	(cellData.color(), cellData.feature());
				}
				else if (cell.isFeatureBomb() == false) {
					//
					cell.disappear();
				}
			}
	
			//
			//
			//
			if (comb.isTypeHorLine()) {
				//
				animHorLine (y, comb);
			}
			else if (comb.isTypeVertLine()) {
				//
				animVertLine (x, comb);
			}
		}
	
		//
		//	animate hor line
		//
		protected	void	animHorLine	(int y, VELDETOMatch3Combination comb)
		{
			Image				line		= Instantiate(m_lineHor, m_lineHor.transform.position, m_lineHor.transform.rotation, m_lineHor.transform.parent);
			// The horizontal effect keeps the template's x and moves to row y.
			line.rectTransform.anchoredPosition = new Vector2(line.rectTransform.anchoredPosition.x, -m_cellHeight * y);
			//
			line.gameObject.SetActive(true);
			//
			EVRONIAMatch3Line		match3Line	= line.GetComponent<EVRONIAMatch3Line>();
			match3Line.context				(comb);
			// When the effect object is destroyed, onLineDestroy sends the id-specific end event
			// that the queued step waits on.
			match3Line.onDestroy			= onLineDestroy;
			//
			line.GetComponent<Animator>().Play ("hor");
		}
	
		//
		//	animate vert line
		//
		protected	void	animVertLine	(int x, VELDETOMatch3Combination comb)
		{
			Image				line		= Instantiate(m_lineVert, m_lineVert.transform.position, m_lineVert.transform.rotation, m_lineVert.transform.parent);
			// The vertical effect keeps the template's y and moves to column x.
			line.rectTransform.anchoredPosition = new Vector2(m_cellWidth * x, line.rectTransform.anchoredPosition.y);
			//
			line.gameObject.SetActive(true);
			//
			EVRONIAMatch3Line		match3Line	= line.GetComponent<EVRONIAMatch3Line>();
			match3Line.context				(comb);
			match3Line.onDestroy			= onLineDestroy;
			//
			line.GetComponent<Animator>().Play ("vert");
		}
	
		//
		//	on animation destroy hor and vert
		//
		protected	void	onLineDestroy (MonoBehaviour ob)
		{
			// The combination comes back from the effect's context, so the event name matches the
			// one queued in animCombsAdd.
			VELDETOMatch3Combination		comb = (ob as EVRONIAObject).context() as VELDETOMatch3Combination;
			//
			eventSend("/event/match3/eAnimLineEnd_" + comb.id(), null);
		}
	
	
		//
		// bomb animation
		//
		protected	void	animCombBomb (object combination)
		{
			VELDETOMatch3Combination		comb = (combination as VELDETOMatch3Combination);
			//
			eventSend("/event/match3/eAnimCombStart", comb);
			//
			int							posX = 0;
			int							posY = 0;
			EVRONIAMatch3Cell				cell = null;
			VELDETOMatch3Cell				cellData = null;
			// The start board decides which cells vanish: cells that were bombs or chests before
			// the cascade are left.
			VELDETOMatch3CascadeResult		result	= comb.cascadeResult();
	
			//
			for (int i = 0; i < comb.count(); i++) {
				//
				int		coord = comb.coord(i);
				posX	= coord % m_model.width();
				posY	= coord / m_model.width();
				//
				cell	= getCell(posX, posY);
				cellData = result.boardStart().get(posX, posY);
				//
				if (cellData.isFeatureBomb() == false && cellData.isFeatureChest() == false) {
					cell.disappear();
				}
			}
			// this first is bomb with center
			int		coord0 = comb.coord(0);
			// The first body cell is the explosion centre. It disappears regardless of the check
			// above, then the explosion is placed on it.
			posX	= coord0 % m_model.width();
			posY	= coord0 / m_model.width();
			cell	= getCell(posX, posY);
			cell.disappear();
			//
			animExplosion(posX, posY, comb);
		}
	
		//
		//	animate bomb explosion
		//
		protected	void	animExplosion (int x, int y, VELDETOMatch3Combination comb)
		{
			Image				explosion	= Instantiate(m_explosion, m_explosion.transform.position, m_explosion.transform.rotation, m_explosion.transform.parent);
			// The explosion is placed on the centre cell's slot, using the same pitch as the
			// cells.
			explosion.rectTransform.anchoredPosition	= new Vector2(m_cellWidth * x, -m_cellHeight * y);
			//
			explosion.gameObject.SetActive(true);
			//
			EVRONIAMatch3Explosion		match3Explosion	= explosion.GetComponent<EVRONIAMatch3Explosion>();
			match3Explosion.context			(comb);
			// onExplosionDestroy sends the id-specific explosion end event.
			match3Explosion.onDestroy		= onExplosionDestroy;
			//
			explosion.GetComponent<Animator>().Play ("explosion");
		}
	
		//
		// on animation explosion destroy
		//
		protected	void	onExplosionDestroy (MonoBehaviour ob)
		{
			VELDETOMatch3Combination		comb = (ob as EVRONIAObject).context() as VELDETOMatch3Combination;
			//
			eventSend("/event/match3/eAnimExplosionEnd_" + comb.id(), null);
		}
	
		//
		//
		// lightning animate
		//
		protected 	void	animCombLightning (object combination)
		{
			VELDETOMatch3Combination		comb = (combination as VELDETOMatch3Combination);
			//
			eventSend("/event/match3/eAnimCombStart", comb);
			//
			int							posX, posY;
			float						dist, dx, dy, angle, angleDeg, lenght, destroyTimeout;
			EVRONIAMatch3Cell				cell, lightedCell = null;
			EVRONIAObject					cellObj = null, bulletObj;
			List<EVRONIAObject>				bulletList;
			
			// Fresh lists are made per lightning. The tween counter, set just below to count-1,
			// covers every body cell except the origin.
			m_cellsNearLightning	= new List<EVRONIAMatch3Cell>();
			m_cellsFarLightning		= new List<EVRONIAMatch3Cell>();
			//
			bulletList = new List<EVRONIAObject>();
			// all cells without lightning
			m_countTweensLightning = comb.count()-1;
			
			// x, y from 1st combination body
			int	coord0	= comb.coord(0);
			// The origin is the first body cell. Every bullet starts from its slot, in floats for
			// the positioning maths.
			float x		= coord0 % m_model.width();
			float y		= coord0 / m_model.width();
			//
			Debug.Log ("lightning: " + x + "::" + y);
				
			//
			for (int i = 0; i < comb.count(); i++) 
			{
				//
				int		coord	= comb.coord(i);
				posX	= coord % m_model.width();
				posY	= coord / m_model.width();
				//
				cell	= getCell(posX, posY);
				cellObj	= cell.GetComponent<EVRONIAObject>();
				//
				if (i == 0) 
				{
					//
					lightedCell = cell;
					//
					cell.disappear ();
				}
				
				//
				// distance between cells = 1,41 : for disappear after bullet passed
				//
				dist = Vector2.Distance(new Vector2(cell.posX(), cell.posY()), new Vector2(lightedCell.posX(), lightedCell.posY()));
				// Distance is measured from the origin (i=0 sets lightedCell first). From origin
				// (3,3), cell (3,6) at distance 3 gets a direct bullet, and (4,4) at 1.41 goes to
				// the near list.
				if (dist > 2) 	// take only far cells
				{
					//
					Image				bullet	= Instantiate(m_bullet, m_bullet.transform.position, m_bullet.transform.rotation, m_bullet.transform.parent);
					// Each bullet starts on the origin's anchored slot.
					bullet.rectTransform.anchoredPosition	= new Vector2(m_cellWidth * x, -m_cellHeight * y);
					//
					bullet.gameObject.SetActive(true);
					
					//	angle
					dx			= lightedCell.posX() - cell.posX();
					// dy is flipped because rows grow downward on screen. For target (5,3) from
					// origin (3,3), dx=-2 and dy=0, so atan2 gives π and the bullet turns 180°.
					dy			= cell.posY() - lightedCell.posY();
					angle		= Mathf.Atan2(dy, dx);
					angleDeg	= (angle / Mathf.PI) * 180;
					//
					bullet.rectTransform.eulerAngles = new Vector3(0, 0, angleDeg);
					//
					lenght		= bullet.rectTransform.rect.width * 0.8f;
					//
					bullet.GetComponent<Animator>().SetBool("start", true);
					//
					bulletObj	= bullet.GetComponent<EVRONIAObject>();
					//
					destroyTimeout	= TIME_LIGHTNING_CELL * dist + 0.1f;
	
					// The bullet stops short of the target's centre by half of 80% of its width
					// along the flight angle. It flies TIME_LIGHTNING_CELL*dist seconds after a
					// 0.1 s delay.
					bulletObj.moveTo(cellObj.x() + lenght * Mathf.Cos(angle) / 2, cellObj.y() + lenght * Mathf.Sin(angle) / 2, TIME_LIGHTNING_CELL * dist, 0.1f, EVRONIATweenBase.Method.Linear);
					//
					cell.disappear(destroyTimeout);
					//
					if (dist > 4) {
						// Cells further than 4 go to the front and the rest to the back.
						// bulletList gets the same insert, so the two lists stay paired.
						m_cellsFarLightning.Insert(0, cell);
						bulletList.Insert(0, bulletObj);
					}
					else {
						m_cellsFarLightning.Add (cell);
						bulletList.Add (bulletObj);
					}
				}	
				else if (dist > 0) 	// take other cells besides lighted
				{
					//
					m_cellsNearLightning.Add (cell);
				}
			}
			
			//
			while (m_cellsNearLightning.Count > m_cellsFarLightning.Count) 
			{
				// animation to the last cell
				//
				cell = m_cellsNearLightning[m_cellsNearLightning.Count - 1];
				// While near cells outnumber far ones, the last near cell gets a direct bullet.
				// With 1 far and 4 near, this runs twice and leaves 3 far and 2 near.
				cellObj	= cell.GetComponent<EVRONIAObject>();
				//
				dist = Vector2.Distance(new Vector2(cell.posX(), cell.posY()), new Vector2(lightedCell.posX(), lightedCell.posY()));
				
				//
				Image				bullet	= Instantiate(m_bullet, m_bullet.transform.position, m_bullet.transform.rotation, m_bullet.transform.parent);
				bullet.rectTransform.anchoredPosition	= new Vector2(m_cellWidth * x, -m_cellHeight * y);
				//
				bullet.gameObject.SetActive(true);
				
				//	angle
				dx			= lightedCell.posX() - cell.posX();
				dy			= cell.posY() - lightedCell.posY();
				angle		= Mathf.Atan2(dy, dx);
				angleDeg	= (angle / Mathf.PI) * 180;
				//
				bullet.rectTransform.eulerAngles = new Vector3(0, 0, angleDeg);
				//
				lenght		= bullet.rectTransform.rect.width * 0.8f;
				//
				bullet.GetComponent<Animator>().SetBool("start", true);
				//
				bulletObj	= bullet.GetComponent<EVRONIAObject>();
				//
				destroyTimeout	= TIME_LIGHTNING_CELL * dist + 0.1f;

				bulletObj.moveTo(cellObj.x() + (lenght * Mathf.Cos(angle) / 2), cellObj.y() + (lenght * Mathf.Sin(angle) / 2), TIME_LIGHTNING_CELL * dist, 0.1f, EVRONIATweenBase.Method.Linear);
				//
				cell.disappear(destroyTimeout);
				//
				m_cellsFarLightning.Add (cell);
				// The cell moves lists and its bullet is appended, keeping the far and bullet
				// lists paired.
				m_cellsNearLightning.Remove (cell);
				bulletList.Add (bulletObj);
			}
			
			//
			for (int i = 0; i < m_cellsFarLightning.Count; i++) 
			{
				//
				cell			= m_cellsFarLightning[i];
				// After balancing, the first m_cellsNearLightning.Count bullets chain on to a near
				// cell. In the 3/2 example, bullets 0 and 1 use onBulletOutEnd and bullet 2 uses
				// onBulletEnd.
				bulletObj		= bulletList[i];
				// The context records the cell this bullet reached, so a chained flight knows its
				// start point.
				bulletObj.context (cell);
				
				//
				//
				if (i < m_cellsNearLightning.Count) {
					//
					bulletObj.onMoveEnd = onBulletOutEnd;
				}
				else {
					//
					bulletObj.onMoveEnd = onBulletEnd;
				}
			}
		}
		
		//
		//	On bullet OUT end
		//
		protected	void	onBulletOutEnd (MonoBehaviour ob)
		{
			// Every first flight counts down here, whether or not it goes on to chain.
			m_countTweensLightning --;
			//
			if (m_cellsNearLightning.Count == 0) {
				return;
			}
			//
			EVRONIAObject			bullet		= ob as EVRONIAObject;
			Image				bulletImage	= ob.GetComponent<Image>();
			//
			EVRONIAMatch3Cell		next	= m_cellsNearLightning[0];
			EVRONIAObject			nextObj	= next.GetComponent<EVRONIAObject>();
			//
			EVRONIAMatch3Cell		cellMat	= bullet.context() as EVRONIAMatch3Cell;
			//
			m_cellsNearLightning.RemoveAt(0);
			
			//
			float		dist = Vector2.Distance(new Vector2(cellMat.posX(), cellMat.posY()), new Vector2(next.posX(), next.posY()));
			
			//	angle
			float		dx		= cellMat.posX() - next.posX();
			// Same angle convention as in animCombLightning, now measured from the reached cell to
			// the next near cell.
			float		dy		= next.posY() - cellMat.posY();
			float		angle		= Mathf.Atan2(dy, dx);
			float		angle_deg	= (angle / Mathf.PI) * 180;
			//
			bulletImage.rectTransform.eulerAngles = new Vector3(0, 0, angle_deg);
			
			float		length	= bulletImage.rectTransform.rect.width * 0.8f;
			//
			bulletImage.GetComponent<Animator>().SetBool("start", true);
			//
			float		destroyTimeout	= TIME_LIGHTNING_CELL * dist + 0.1f;
			
			// The same bullet object is reused for the second flight. Its onMoveEnd switches to
			// onBulletEnd so the next arrival destroys it.
			bullet.moveTo(nextObj.x() + (length * Mathf.Cos(angle) / 2), nextObj.y() + (length * Mathf.Sin(angle) / 2), TIME_LIGHTNING_CELL * dist, 0.1f, EVRONIATweenBase.Method.Linear);
			next.disappear(destroyTimeout);
			
			//
			bullet.onMoveEnd = onBulletEnd;
			
			//
			if (m_countTweensLightning <= 0) 
			{
				//
				Invoke ("animLightningEnd", 0.5f);
			}
		}
	
		//
		//
		//
		protected	void	onBulletEnd (MonoBehaviour ob)
		{
			// A bullet is destroyed at the end of its last flight. The last countdown schedules
			// eAnimLightningEnd 0.5 s later.
			Destroy(ob.gameObject);
			//
			m_countTweensLightning --;
			if (m_countTweensLightning <= 0) 
			{
				//
				Invoke ("animLightningEnd", 0.5f);
			}
		}
	
		//
		//
		//
		protected	void	animLightningEnd ()
		{
			// This is the completion event that the queued lightning step waits on.
			eventSend("/event/match3/eAnimLightningEnd", null);
		}
	
		//
		//	Model event : Animation Turn Complete
		//
		private		void	animTurnEnd()
		{
			//
			if (m_model.step() == 0) 
			{
				// With no steps left the board goes to the none state; otherwise it returns to
				// waiting for clicks. A chest down then overrides this with none and asks the
				// model for instead steps.
				MState.noneSet();
			}
			else
			{
				MState.waitSet();
			}
			
			// if chest down, calc instead stepes
			if (m_model.isChestDown()) 
			{
				//
				MState.noneSet();
				//
				m_model.calcInsteadSteps();
			}
			else 
			{
				// animation turn end
				eventSend("/event/match3/eAnimTurnEnd", m_model.step());
				// animation for progress multi
				eventSend("/event/match3/eAnimProgressMulti", m_model.multi());
			}
		}
		
		//
		// if resulr for instead steps
		//
		protected	void	onModelInsteadStepsResult (LGEvent e)
		{
			// This replaces the queue with a fixed timeline: a 1 s pause, the chest-down step
			// waiting on eAnimChestEnd, 2.3 s, then one step bomb per index 0.8 s apart, 1.5 s,
			// the step-bomb end, the combinations, and the end step.
			VELDETOMatch3CascadeResult	result	= e.m_data as VELDETOMatch3CascadeResult;
			
			//
			VELDETOMatch3Combination	combination = null;
			//
			m_animHandler.clear();
			
			//
			//
			//
			m_animHandler.pause(1000);
			//
			m_animHandler.add(animChestDown, null, "/event/match3/eAnimChestEnd");
			//
			m_animHandler.pause(2300);
			
			//
			// steps indexes from board
			//
			for (int i = 0; i < result.insteadSteps().Count; i++) 
			{
				//
				int		step = result.insteadSteps()[i];
				// Each instead step is a linear board index, decoded in animStepBomb.
				m_animHandler.add(animStepBomb, step);
				//
				m_animHandler.pause(800);
			}
			
			//
			//
			//
			m_animHandler.pause(1500);
			//
			m_animHandler.add(animStepBombEnd);
			
			//
			// combinations
			//
			for (int i = 0; i < result.combinations().Count; i++) 
			{
				//
				combination = result.combinations() [i];
				// Line combinations wait on their id-specific event plus 200 ms. Bomb combinations
				// are queued without an event, so a 1 s pause stands in.
				if (combination.isTypeHorLine() || combination.isTypeVertLine()) {
					//
					m_animHandler.add(animCombLine, combination, "/event/match3/eAnimLineEnd_" + combination.id());
					//
					m_animHandler.pause(200);
				}
				else if (combination.isTypeBomb()) {
					//
					m_animHandler.add(animCombBomb, combination);
					//
					m_animHandler.pause(1000);
				}
			}
			
			//
			m_animHandler.add(animInsteadStepsEnd);
		}
		//
		//
		//
		protected		void		animStepBomb	(int coord)
		{
			// coordinates
			int		x		= coord % m_model.width();
			// Same linear decoding as the combination coordinates: row times width plus column.
			int		y		= coord / m_model.width();
			
			//
			EVRONIAMatch3Cell		cell = m_cells[x, y];
			// When the cell is destroyed, onStepBombCellDestroy puts a new cell in its slot.
			cell.onDestroy		= onStepBombCellDestroy;
			//
			cell.disappear ();
		}
		
		//
		//
		//
		protected		void		animStepBombEnd()
		{
			//
			maskEnable (true);
			//
			eventSend ("/event/match3/eAnimInsteadStepsBombEnd", null);
		}
	
		//
		//
		//
		protected		void		onStepBombCellDestroy	(MonoBehaviour obj)
		{
			//
			eventSend							("/event/match3/eAnimInsteadStepsBomb", null);
			//
			EVRONIAMatch3Cell	cell	= obj as EVRONIAMatch3Cell;
			//
			EVRONIAMatch3Cell	bomb	= createAndSetCell(cell.color(), 3, cell.posX(), cell.posY());
			// The new cell, given feature 3, jumps at once to m_startBombInsteadSteps, left of and
			// above the first cell and outside the grid.
			bomb.move					(m_startBombInsteadSteps.x, m_startBombInsteadSteps.y, 0f, 0f, EVRONIATweenBase.Method.EaseInOut);
			// The cell shrinks to 0.01 at once, then grows back to full size over 0.1 s after a
			// 0.2 s delay while it flies.
			bomb.scaleTo				(0.01f, 0.01f);
			// Over 0.7 s the cell flies back to its own slot. Masking is switched off so the
			// flight outside the grid isn't clipped; animStepBombEnd switches it back on.
			bomb.scaleTo				(1f, 1f, 0.1f, 0.2f, EVRONIATweenBase.Method.EaseInOut);
			//
			bomb.move					(cell.posX() * cellWidth(), -cell.posY() * cellHeight(), 0.7f, 0, EVRONIATweenBase.Method.EaseInOut);
			//
			maskEnable					(false);
		}
		
		
		//
		//	chest down
		//
		protected	void	animChestDown()
		{
			// Only the bottom row is scanned for chests. A title event is sent for each chest
			// there while the model reports chest score.
			int		y = m_model.height() - 1;
			for (int x = 0; x < m_model.width(); x++) 
			{
				// Both conditions must hold; a chest on the bottom row alone does not start the
				// title.
				if (m_model.get(x, y).isFeatureChest() && m_model.isChestScore()) 
				{
					//
					MState.chestSet();
					//
					eventSend("/event/match3/eAnimChestTitle", null);
				}
			}
		}
		
		//
		//	Chest animation score
		//
		protected	void	onAnimChestScore (LGEvent e)
		{
			// Chests on the bottom row are lifted above the shadow by moving them under its parent
			// and bringing them to the front.
			int		y	= m_model.height() - 1;
			for (int x = 0; x < m_model.width(); x++) 
			{
				if (m_model.get(x, y).isFeatureChest()) 
				{
					//
					EVRONIAMatch3Cell		cell = m_cells[x, y];
					//
					if (m_shadow && m_shadow.transform.parent) 
					{
						// The move happens only if a shadow with a parent exists; otherwise the
						// chest just disappears in place.
						cell.transform.SetParent(m_shadow.transform.parent);
						//
						cell.bringToFront	();
						//
						cell.scaleTo		(1.4f, 1.4f, 1f, 0f, EVRONIATweenBase.Method.EaseInOut);
						// The chest grows to 1.4 and rises a third of a cell height over about 1
						// s, with disappear called right after.
						cell.moveTo			(cell.x(), cell.y() + m_cellHeight/3, 0.9f, 0f, EVRONIATweenBase.Method.EaseInOut);
					}
					//
					cell.disappear	();
				}
			}
		}
		
		//
		//	Event anim turn end
		//
		protected	void	onAnimTurnEnd(LGEvent e)
		{
			// if steps = 0 : fall down all
			if (m_model.step() == 0) {
				// Once no steps are left, the board is cleared 1 s after the turn-end animation
				// event.
				Invoke ("fallDownAll", 1.0f);
			}
		}
		
		//
		//
		//
		private		void	animInsteadStepsEnd()
		{
			//
			LGES.Log("EVRONIAMatch3Field::animInsteadStepsEnd", false);
			//
			eventSend("/event/match3/eAnimTurnEnd", m_model.step());
			//
			// animation for progress multi
			eventSend("/event/match3/eAnimProgressMulti", m_model.multi());
		}
	
		//
		//
		//
		protected	void	fallDownAll	()
		{
			//
			m_match3.m_sounds.playFallAll ();
			
			
			//
			for (int line = 0; line < m_model.height(); line++) 
			{
				// This is the last step of the board. Every cell still present drops off the
				// bottom and is destroyed.
				for (int pos = 0; pos < m_model.width(); pos++) 
				{
					EVRONIAMatch3Cell	cell = m_cells[pos, line];
					//
					if (cell == null) {
						// Empty slots are skipped so a partly cleared array does not stop the
						// loop.
						continue;
					}
					//
					EVRONIAObject		obj = cell.GetComponent<EVRONIAObject>();
					//
					cell.move(obj.x(), obj.y() - (m_model.height() + 1) * m_cellHeight, TIME_FALL_CELL * m_model.height(), 0, EVRONIATweenBase.Method.EaseInOut);
					// Each cell drops height+1 rows in TIME_FALL_CELL*height seconds and is
					// destroyed after 0.9 s. For height 8 that is 9*131 = 1179 units in 0.6 s.
					cell.destroyWithDelay (0.9f);
				}
			}
		}
		
		//
		//	Chest title animation
		//
		protected	void	onAnimChestTitle (LGEvent e)
		{
			// The shadow is shown fully transparent, then faded in to opaque over 0.4 s behind the
			// lifted chests.
			if (m_shadow != null) 
			{
				m_shadow.show();
				m_shadow.alphaTo(0f, 0f, 0);
				m_shadow.alphaTo(1f, 0.4f, 0);
			}
		}
		
		//
		//	Event Chest End
		//
		protected	void	onAnimChestEnd(LGEvent e)
		{
			if (m_shadow != null) 
			{
				// The shadow is hidden again when the chest sequence reports its end.
				m_shadow.hide();
			}
		}
	}
}
