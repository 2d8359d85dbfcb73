using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Common.Assets;

public interface ILGVPrefPlaceMy : ILGVGamePlaceMy
{
	void updatePref();
}
