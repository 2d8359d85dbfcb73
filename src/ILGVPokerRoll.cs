/*
 * A position property plus adjust(begin, end, step) and an active-state toggle.
 */
using SELSALIO.Common;

public interface ILGVPokerRoll
{
	void adjust(int begin, int end, int step);
	int position { set; get; }
	void setActive(bool value);
}
