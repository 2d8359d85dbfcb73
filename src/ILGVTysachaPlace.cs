using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Common.Assets;

public interface ILGVTysachaPlace : ILGVGamePlace
{
	void updateTysacha();
}
