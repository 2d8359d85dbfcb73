using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Common.Assets;

public interface ILGVTop
{
	void topOpen(string s);
}
