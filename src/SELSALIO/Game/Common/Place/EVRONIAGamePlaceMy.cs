using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Place
{
	/// <summary>
	/// The local player's seat: a game seat plus the coloured action buttons, each reported to
	/// the game view with this seat (onButtonRedTouch and so on). The game's subclass decides
	/// which buttons show and titles them; m_buttonBack is the plate shown behind them.
	/// </summary>
	public class EVRONIAGamePlaceMy : EVRONIAGamePlace, ILGVGamePlaceMy
	{
		[SerializeField] protected Button m_buttonEmpty;
		[SerializeField] protected Button m_buttonWhite;
		[SerializeField] protected Button m_buttonRed;
		[SerializeField] protected Button m_buttonGreen;
		[SerializeField] protected Button m_buttonYellow;
		[SerializeField] protected GameObject m_buttonBack;

		[SerializeField] protected Text m_buttonEmptyLabel;
		[SerializeField] protected Text m_buttonRedLabel;
		[SerializeField] protected Text m_buttonGreenLabel;
		[SerializeField] protected Text m_buttonYellowLabel;

		protected override void onAwake()
		{
			base.onAwake();

			if (m_buttonEmpty != null)
				m_buttonEmpty.onClick.AddListener(() => { if (m_game != null) m_game.onButtonEmptyTouch(this); });
			if (m_buttonWhite != null)
				m_buttonWhite.onClick.AddListener(() => { if (m_game != null) m_game.onButtonWhiteTouch(this); });
			if (m_buttonRed != null)
				m_buttonRed.onClick.AddListener(() => { if (m_game != null) m_game.onButtonRedTouch(this); });
			if (m_buttonGreen != null)
				m_buttonGreen.onClick.AddListener(() => { if (m_game != null) m_game.onButtonGreenTouch(this); });
			if (m_buttonYellow != null)
				m_buttonYellow.onClick.AddListener(() => { if (m_game != null) m_game.onButtonYellowTouch(this); });
		}

		public void buttonTitleEmpty(string title)
		{
			buttonTitle(m_buttonEmptyLabel, title);
		}

		public void buttonTitleRed(string title)
		{
			buttonTitle(m_buttonRedLabel, title);
		}

		public void buttonTitleGreen(string title)
		{
			buttonTitle(m_buttonGreenLabel, title);
		}

		public void buttonTitleYellow(string title)
		{
			buttonTitle(m_buttonYellowLabel, title);
		}

		protected static void buttonTitle(Text label, string title)
		{
			if (label != null)
				label.text = title;
		}
	}
}
