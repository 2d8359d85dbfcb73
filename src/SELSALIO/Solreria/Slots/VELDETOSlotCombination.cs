/*
 * Builds one paying combination from a data node: its payout, free games and optional bonus
 * percent, the expanded symbol sequence, the position ids it applies to, and style flags read from
 * attribute text. The constructor also writes into the shared model, marking the combination's
 * symbols as scatter when its single position spans every window. Bonus or chance data comes only
 * through bonusSet after construction, so bonusId, bonusParam and chance hold defaults until it is
 * called.
 */
using SELSALIO.Common;
using System.Collections.Generic;
using SELSALIO.Game.Slots;

//---------------------------------------------------------------------------
//Комбинация
namespace SELSALIO.Solreria.Slots
{
	public class VELDETOSlotCombination
	{
		private int m_id;
		private VELDETOSlotModel m_model;

		private int m_pay;
		private int m_freegames;

		/// <summary>
		/// Third optional field of the pay string; stays 0 when the string has only two fields.
		/// </summary>
		public int m_bonusProcent;

		private List<int> m_symbols;
		private bool m_isScatter;
		private bool m_isTotalBet;

		private List<int> m_lines;

		private bool m_isReplace;

		private bool m_isLeft;
		private bool m_isRight;

		private bool m_isBonus;

		private bool m_isMultiSymbols;

		private int m_bonusId;
		private VELDETOSlotBonusParam m_bonus;
		
		private int m_chanceId;

		private int m_booster;

		private bool m_isShowInturn;

		private string m_accum;

		public VELDETOSlotCombination(LGData data, VELDETOSlotModel model)
		{
			m_id = data.attrInt("id");
			m_model = model;

			//### Копируем значение выигрыша
			string str = data.attrStr("pay");
			// The pay attribute is "pay:freegames[:bonusPercent]", so "50:3" gives pay 50 and 3
			// free games; the first two fields must both be present or parsing throws.
			m_pay = int.Parse(str.Split(':')[0]);
			m_freegames = int.Parse(str.Split(':')[1]);

			if(str.Split(':').Length >= 3)
			{
				m_bonusProcent = int.Parse(str.Split(':')[2]);
			}
			//

			//Научим комбинацию как выглядит
			m_symbols = new List<int>();
			string symbols = data.attrStr("symbols");
			// Each "symbol:count" entry is expanded into count copies, so "7:3;1:2" yields
			// [7,7,7,1,1], and symbolCount is the length of this expanded list.
			for(int i = 0; i < symbols.Split(';').Length; i++)
			{
				int sym = int.Parse(symbols.Split(';')[i].Split(':')[0]);
				int count = int.Parse(symbols.Split(';')[i].Split(':')[1]);

				for(int j = 0; j < count; j++)
				{
					m_symbols.Add(sym);
				}
			}

			m_isScatter = false; //Пока скаттер не будет определен
			m_isTotalBet = false;

			//Определяем линии-ка
			string positions = data.attrStr("positions");

			m_lines = new List<int>();

			// With "except:a,b" the combination covers every position id from 1 up to the model's
			// position count minus one, minus those listed; with 6 positions, "except:2,5" gives
			// [1,3,4].
			if(positions.IndexOf("except") >= 0)
			{ //Перечисление исключений
				string s = positions.Split(':')[1];
				string[] l = s.Split(',');

				if(l.Length > 0)
				{
					List<int> ll = new List<int>();
					for(int i = 0; i < l.Length; i++)
					{
						ll.Add(int.Parse(l.GetValue(i) as string));
					}

					for(int i = 1; i < model.positions().Count; i++)
					{ //Пропускаем 0
						if(ll.IndexOf(i) < 0)
						{
							m_lines.Add(i);
						}
					}
				}
			}
			else
			{ //Конкретное перечисление
				string[] str2 = positions.Split(',');
				for(int i = 0; i < str2.Length; i++)
				{
					m_lines.Add(int.Parse(str2[i]));
				}
			}

			// Total bet and scatter are decided only when exactly one position is listed.
			if(m_lines.Count == 1)
			{
				VELDETOSlotPosition p = model.position(m_lines[0]);
				if(p.isTotalBet())
				{
					m_isTotalBet = true;
				}

				if(p.coords().Count == model.windowCount())
				{ //Длина равна кол-ву элементов по горизонтали
					m_isScatter = true;
					for(int i = 0; i < m_symbols.Count; i++)
					{ //Семв не может быть одновременно бонусным и скаттерным
						m_model.symbolObject(m_symbols[i]).scatterSet(true);
					}
				}
			}

			string style = data.attrStr("type");
			// Flags come from substring tests on the type text, so one value can set several, and
			// left and right may both be true.
			m_isReplace = (style.IndexOf("replace") >= 0);

			m_isLeft = (style.IndexOf("left") >= 0);
			m_isRight = (style.IndexOf("right") >= 0);
			if(data.isAttr("show"))
			{
				m_isShowInturn = (data.attrStr("show") == "in_turn");
			}
			else
			{
				m_isShowInturn = false;
			}

			m_isBonus = false;

			m_booster = data.attrInt("booster");

			m_isMultiSymbols = false;
			if(data.isAttr("multi") || data.isAttr("double") || data.isAttr("triple"))
			{
				m_isMultiSymbols = true;
			}

			m_accum = "";
			if(data.isAttr("accum"))
			{
				m_accum = data.attrStr("accum");
			}
		}

		public bool isMultiSymbols()
		{
			return m_isMultiSymbols;
		}

		public bool isShowInturn()
		{
			return m_isShowInturn;
		}

		public int id()
		{
			return m_id;
		}
		public int symbolCount()
		{
			return m_symbols.Count;
		}
		public int symbol(int i)
		{
			return m_symbols[i];
		}

		/// <summary>
		/// Returns the internal list itself, so a caller's changes alter this combination.
		/// </summary>
		public List<int> symbols()
		{
			return m_symbols;
		}

		public int pay()
		{
			return m_pay;
		}
		public int freegames()
		{
			return m_freegames;
		}
		public bool isScatter()
		{
			return m_isScatter;
		}
		public bool isTotalBet()
		{
			return m_isTotalBet;
		}
		public bool isReplace()
		{
			return m_isReplace;
		}
		public bool isBonus()
		{
			return m_isBonus;
		}
		public bool isLine(int id)
		{
			return (m_lines.IndexOf(id) >= 0);
		}
		public int bonusId()
		{
			return m_bonusId;
		}
		public VELDETOSlotBonusParam bonusParam()
		{
			return m_bonus;
		}
		public int chance()
		{
			return m_chanceId;
		}
		public bool isLeft()
		{
			return m_isLeft;
		}
		public bool isRight()
		{
			return m_isRight;
		}
		public string accum()
		{
			return m_accum;
		}

		/// <summary>
		/// A bonus param sets the bonus flag and id and marks every symbol of the combination as
		/// bonus on the model; any other param only records its id as the chance id.
		/// </summary>
		public void bonusSet(VELDETOSlotBonusParam param)
		{
			m_bonus = param;
			if(param.isBonus())
			{
				m_isBonus = true;
				m_bonusId = param.id();

				for(int i = 0; i < m_symbols.Count; i++)
				{ //Всем участвующим символам добавляем инфо что бонуснй
					m_model.symbolObject(m_symbols[i]).bonusSet(true);
				}
			}
			else
			{
				m_chanceId = param.id();
			}
		}

		public bool isBooster()
		{
			return m_booster > 0;
		}

		public int booster()
		{
			return m_booster;
		}
	
		public string toString()
		{
			// steps() is read only when m_isBonus is true, which bonusSet sets only after storing
			// a param.
			return "combination id:" + m_id + " isBonus:" + m_isBonus + (m_isBonus?" steps:" + bonusParam().steps():"");
		}
	}
}
