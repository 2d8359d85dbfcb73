using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Common.Assets;

public interface ILGVTysachaPlaceMy : ILGVGamePlaceMy
{
	void updateTysacha();
}
