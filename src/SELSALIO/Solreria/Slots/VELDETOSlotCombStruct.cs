using System.Collections.Generic;

//----------------------------------------------------------------------------------------
//Структура для хранения инфо в LCSlotLinesResult о выигрышной комбинации на линии
namespace SELSALIO.Solreria.Slots
{

	/// <summary>
	/// Holds one winning hit: the combination, the position it lies on, and the window indices of
	/// its symbols.
	/// </summary>
	public class VELDETOSlotCombStruct
	{
		public VELDETOSlotCombination comb; //Сама комбинация
		public VELDETOSlotPosition line; //На какой линии лежит
		public List<int> cells; //Окна в которых лежат символы комбинации

		public VELDETOSlotCombStruct(VELDETOSlotCombination cmb, VELDETOSlotPosition l, List<int> cl)
		{
			comb = cmb;
			line = l;
			// The cell list is stored by reference, not copied.
			cells = cl;
		}
	}
}
