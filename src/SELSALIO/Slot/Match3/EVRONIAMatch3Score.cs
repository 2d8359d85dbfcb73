/*
 * Shows the floating score text for each match3 combination and for the total chest win, cloning a
 * hidden child Text for every popup. onCreate caches the window and its model and subscribes to
 * the window-init and result events. onInitWindowEnd adds the animation handlers only for its own
 * window and onResult drops them, so popups appear only between those two events. A combination
 * popup runs its tweens through onIncreaseEnd to onEnd, which destroys it and sends
 * eAnimCombScoreEnd. The chest popup runs through onIncreaseChestScoreEnd to onChestScoreEnd,
 * which sends eAnimChestEnd, and stays on screen until onAnimTurnEnd removes it a second later.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;





namespace SELSALIO.Slot.Match3
{
	/**
	 * Объект для вывода очков комбинаций
	 */
	public class EVRONIAMatch3Score : EVRONIAObject
	{
		private Text m_txt;
		private EVRONIAObject m_obj;
		private Text m_chestScore;
		private LGWMatch3 m_match3;
		private VELDETOMatch3Model m_model;


		protected override void onCreate()
		{
			base.onCreate();
			m_match3 = m_context as LGWMatch3;
			m_model = m_match3.model();
			// The child Text is the template for every popup; passing true finds it even while it
			// is inactive, and each clone is activated on its own.
			m_txt = GetComponentInChildren<Text>(true );	
			m_txt.text = "";
			eventSign( "/event/match3/window/init/end", onInitWindowEnd );
			eventSign( "/event/match3/result", onResult );
			
		}


		//инициализация окна завершена
		protected void onInitWindowEnd(LGEvent e)
		{
			LGWMatch3 match3 = e.m_data as LGWMatch3;
			// Window events are broadcast, so comparing unique ids keeps another match3 window
			// from enabling this object's handlers.
			if( m_match3.uniqueId() == match3.uniqueId() ) {
				m_txt.text = "";
				eventSign("/event/match3/eAnimCombStart", onAnimCombStart);
				eventSign("/event/match3/eAnimChestScore", onAnimChestScore);
				eventSign("/event/match3/eAnimTurnEnd", onAnimTurnEnd);
			}
		}
		//получен результат от модели
		protected void onResult( LGEvent e ) 
		{
			m_txt.text = "";
			eventUnsign("/event/match3/eAnimCombStart", onAnimCombStart);
			eventUnsign("/event/match3/eAnimChestScore", onAnimChestScore);
			eventUnsign("/event/match3/eAnimTurnEnd", onAnimTurnEnd);
		}

		private void OnDestroy()
		{
			eventUnsign( "/event/match3/window/init/end", onInitWindowEnd );
			eventUnsign( "/event/match3/result", onResult);
			eventUnsign("/event/match3/eAnimCombStart", onAnimCombStart);
			eventUnsign("/event/match3/eAnimChestScore", onAnimChestScore);
			eventUnsign("/event/match3/eAnimTurnEnd", onAnimTurnEnd);
		}


		//установка цвета текста
		protected Color colorConvert( string col ) {
			float r = int.Parse(col.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
			float g = int.Parse(col.Substring(4, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
			float b = int.Parse(col.Substring(6, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
			return new Color( r,g,b );
		}

		//начало проигрывания комбинации
		protected void onAnimCombStart( LGEvent e )
		{
			VELDETOMatch3Combination comb = e.m_data as VELDETOMatch3Combination;
	
			// A combination with zero score gets no popup, so onEnd never runs for it and no
			// eAnimCombScoreEnd is sent.
			if( comb.score() == 0 )return;
			    
			if (comb.isType1() ||comb.isTypeLine() ) {
				// These combination types get their coordinates sorted before the first and last
				// are read for placement.
				comb.coordSort();
			}
				
			// Coordinates are flat indices laid out row by row: with width 8, coord 19 gives
			// column 3, row 2.
			int coord = comb.coord(0);
			int fx = coord % m_model.width();
			int fy = coord / m_model.width();
			Debug.LogWarning("coord=" + coord + " fx:fy "+fx+":"+fy+" comb="+comb.toString() );

			EVRONIAMatch3Cell cellFirst = m_match3.field().getCell(fx,fy);
			EVRONIAMatch3Cell cellSecond = null;
			
			//начисление очков без множителя
			string score = VELDETOSlotUtil.moneyShort( comb.score() * m_model.price() );
			
			
			
			// The clone is placed at the template's transform under the same parent, so it shares
			// the template's canvas and styling.
			Text txtComb = Instantiate( m_txt, m_txt.transform.position, m_txt.transform.rotation, m_txt.transform.parent );
			
			txtComb.rectTransform.anchoredPosition = new Vector2( 0 + comb.id() * m_match3.field().cellWidth(), 0 * m_match3.field().cellHeight());
			txtComb.gameObject.SetActive(true);
			txtComb.text = score;

			

			if (comb.isTypeBomb()) 
			{
				// A bomb centres the text horizontally on its first cell and a quarter cell below
				// that cell; rows grow downwards, hence the negative y.
				txtComb.rectTransform.anchoredPosition = new Vector2((fx+0.5f) * m_match3.field().cellWidth(), -(fy + 1.25f) * m_match3.field().cellHeight());
			}
			else
			if (comb.isTypeLightning()) {
				// Lightning centres the text between its first two cells and later takes its
				// colour from the second one.
				coord = comb.coord(1);
				int fsx = coord % m_model.width();
				int fsy = coord / m_model.width();
				cellSecond = m_match3.field().getCell( fsx, fsy );

				float x = (fx + fsx + 1) / 2.0f * m_match3.field().cellWidth();
				float y = -(fy + fsy + 1.75f) / 2.0f * m_match3.field().cellHeight();
				txtComb.rectTransform.anchoredPosition = new Vector2(x, y);
			}
			else
			{
					coord = comb.coord(comb.count()-1);
					int fsx = coord % m_model.width();
					int fsy = coord / m_model.width();
					// The text goes at the midpoint of the first and last cells, in cell units
					// plus half a cell: first (1,2) and last (3,2) give x = 2.5 cell widths, the
					// centre of column 2, and y = -2.875 cell heights.
					float x = (fx + fsx + 1) / 2.0f * m_match3.field().cellWidth();
					float y = -(fy + fsy + 1.75f) / 2.0f * m_match3.field().cellHeight();
					txtComb.rectTransform.anchoredPosition = new Vector2(x, y);
			}

			Debug.Log(comb.isTypeLightning()+" cellFirst="+cellFirst+" cellFirst color="+cellFirst.color());
			if (comb.isTypeLightning()) {
				Debug.Log(comb.isTypeLightning()+" cellSecond ="+cellSecond+" cellSecond color="+cellSecond.color());
			}
			
			int color = comb.isTypeLightning() ? cellSecond.color() : cellFirst.color();
			// Cell colours past the end of COLORS_BIN fall back to entry 1.
			if( color >=  VELDETOMatch3Cell.COLORS_BIN.Length ) color = 1;
			string col = VELDETOMatch3Cell.COLORS_BIN[color];
			
			txtComb.color = colorConvert( col );
			
			EVRONIAObject item = txtComb.GetComponent<EVRONIAObject>();
			// The text starts at 0.2 scale and grows to full size over 0.3 s while rising three
			// quarters of a cell; the end of the grow tween continues in onIncreaseEnd.
			item.scaleTo( 0.2f, 0.2f );
			item.scaleTo( 1.0f, 1.0f, 0.3f, 0, EVRONIATweenBase.Method.EaseInOut );
			item.move(0, m_match3.field().cellHeight()*0.75f, 0.25f,0 );
			item.onScaleEnd = onIncreaseEnd;
			
		}
		
		//после появления текст выдерживается и затем исчезает
		protected void onIncreaseEnd( EVRONIAObject obj ) {
			// Scaling from 1 to 1 changes nothing visible and only acts as a 0.2 s wait; onEnd is
			// hooked to this tween's begin callback, not its end.
			obj.scaleTo( 1.0f, 1.0f, 0.1f, 0.2f, EVRONIATweenBase.Method.EaseInOut );
			obj.onScaleBegin = onEnd;
		}

		//текст уничтожается
		protected void onEnd( EVRONIAObject obj ) {
			Destroy( obj.gameObject );
			//проигрывание очков комбинации закончилась
			eventSend( "/event/match3/eAnimCombScoreEnd", null, 0 );
		}


		//отображение сумминого выигрыша в сундуке
		protected void onAnimChestScore(LGEvent e)
		{
			// Only the bottom row is searched for the chest, left to right; the first chest cell
			// wins, and x keeps its column after the break.
			int y = m_model.height()-1;
			VELDETOMatch3Cell cell = null;
			
			int x=0;
			
			//выбор смартика в сундуке
			for (x=0; x < m_model.width(); x++)
			{
				VELDETOMatch3Cell c = m_model.get(x, y);
				if (c.isFeatureChest()) {
					cell = c;
					break;
				}
			}
			
			// With no chest on the bottom row, nothing is shown and eAnimChestEnd is not sent.
			if (cell == null) return;

			string score = VELDETOSlotUtil.points(m_model.chestScoreResult() * m_model.price(), false);
			
			Text txtComb = Instantiate( m_txt, m_txt.transform.position, m_txt.transform.rotation, m_txt.transform.parent );
			txtComb.rectTransform.anchoredPosition = new Vector2( 0 + x * m_match3.field().cellWidth(), y * m_match3.field().cellHeight());
			txtComb.gameObject.SetActive(true);
			txtComb.text = score;
			// The total is centred on the chest column, three quarters of a cell below the row's
			// top.
			txtComb.rectTransform.anchoredPosition = new Vector2((x + 0.5f) * m_match3.field().cellWidth(), -(y + 0.75f) * m_match3.field().cellHeight());
			// The popup is kept here so chestScoreDel can remove it after the turn ends.
			m_chestScore = txtComb;

			string col = VELDETOMatch3Cell.COLORS_BIN[1];
			txtComb.color = colorConvert( col );
			
			EVRONIAObject item = txtComb.GetComponent<EVRONIAObject>();
			item.scaleTo( 0.01f, 0.01f );
			// It waits 0.5 s, then grows to 1.3 times full size over 0.3 s while drifting right
			// and up.
			item.scaleTo( 1.3f, 1.3f, 0.3f, 0.5f, EVRONIATweenBase.Method.EaseInOut );
			item.move( m_match3.field().cellWidth()*0.2f, m_match3.field().cellHeight()*0.75f, 0.3f, 0.5f );
			item.onScaleEnd = onIncreaseChestScoreEnd;
		}
		

		//конец анимации отображения сумминого выигрыша в сундуке
		protected void onIncreaseChestScoreEnd( EVRONIAObject obj ) {
			// The enlarged total holds for 2 s, then shrinks to 0.6 and rises a little over 0.3 s;
			// it stays visible afterwards.
			obj.scaleTo( 0.6f, 0.6f, 0.3f, 2.0f, EVRONIATweenBase.Method.EaseInOut );
			obj.move( 0, m_match3.field().cellHeight()*0.2f, 0.3f, 2.0f );
			obj.onScaleBegin = onChestScoreMiddle;
			obj.onScaleEnd = onChestScoreEnd;
		}
		//середина анимации отображения сумминого выигрыша в сундуке
		protected void onChestScoreMiddle( EVRONIAObject obj )
		{
		}
		//конец анимации одображения сумминого выигрыша в сундуке
		protected void onChestScoreEnd(EVRONIAObject obj )
		{
			// insteadStepsSet runs before eAnimChestEnd is sent, so listeners of that event run
			// after it.
			MState.insteadStepsSet();
			eventSend( "/event/match3/eAnimChestEnd", null, 0 );
		}


		//конец хода
		protected  void onAnimTurnEnd(LGEvent e)
		{
			// Invoke looks up the method by its name string, so renaming chestScoreDel silently
			// stops the removal.
			Invoke("chestScoreDel", 1.0f);
		}

		//удаление суммарного выигрыша в сундуке
		protected void chestScoreDel()
		{
			// Unity's overloaded null check treats a destroyed object as null, so calls after the
			// first removal do nothing.
			if(m_chestScore!=null)
			Destroy( m_chestScore.gameObject );
		}
	}
}
