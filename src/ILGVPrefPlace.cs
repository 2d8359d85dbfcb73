/*
 * Adds a single parameterless updatePref method to ILGVGamePlace.
 */
using SELSALIO.Models;
using SELSALIO.Common;

public interface ILGVPrefPlace : ILGVGamePlace
{
	void updatePref();
}
