/*
 * Shared condition-status and timeout-source enums, plus the lgCallback delegate, which receives
 * an LGEvent.
 */
using SELSALIO.Common.Events;

namespace SELSALIO.Common
{
	public enum LGConditionStatus
	{
		LGConditionStatusNone = 0,
		LGConditionStatusRun = 1,
		LGConditionStatusWork = 2,
		LGConditionStatusDone = 3,
		/// <summary>
		/// Negative values mark the failure outcomes, so a sign test separates Fail and Timeout
		/// from None through Done.
		/// </summary>
		LGConditionStatusFail = -1,
		LGConditionStatusTimeout = -2
	}

	public enum LGConditionTimeoutSource
	{
		LGConditionTimeoutSourceDefault = 0,
		LGConditionTimeoutSourceConstructor = 1,
		LGConditionTimeoutSourcePathString = 2
	}

	public enum LGPathTimeoutSource
	{
		LGPathTimeoutSourceDefault = 0,
		LGPathTimeoutSourceConstructor = 1
	}

	public delegate void lgCallback(LGEvent e);
} // namespace SELSALIO.Common
