/*
 * Adds a single parameterless updateTysacha method to ILGVGamePlace.
 */
using SELSALIO.Models;
using SELSALIO.Common;

public interface ILGVTysachaPlace : ILGVGamePlace
{
	void updateTysacha();
}
