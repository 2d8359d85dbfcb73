using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Common.Assets;

public interface ILGVPrefPlace : ILGVGamePlace
{
	void updatePref();
}
