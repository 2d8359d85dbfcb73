/*
 * Adds a single parameterless updateTysacha method to ILGVGamePlaceMy.
 */
using SELSALIO.Models;
using SELSALIO.Common;

public interface ILGVTysachaPlaceMy : ILGVGamePlaceMy
{
	void updateTysacha();
}
