/*
 * Adds a single parameterless updatePref method to ILGVGamePlaceMy.
 */
using SELSALIO.Models;
using SELSALIO.Common;

public interface ILGVPrefPlaceMy : ILGVGamePlaceMy
{
	void updatePref();
}
