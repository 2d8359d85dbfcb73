using UnityEngine;

/// <summary>
/// A list row created lazily by EVRONIAScrollCellHolder; the holder passes in the data, the list and
/// itself.
/// </summary>
public class EVRONIAScrollCell : EVRONIAObject {

    protected MonoBehaviour m_list;
    protected EVRONIAScrollCellHolder m_holder;
	/// <summary>
	/// Drops the list reference when the cell is retired. The holder and data stay set.
	/// </summary>
	protected override void onRetire() {
        m_list = null;
        base.onRetire();
    }

	/// <summary>
	/// Установить слот
	/// </summary>
	/// <param name="holder">Слот</param>
    public virtual void setHolder(EVRONIAScrollCellHolder holder)
    {
        m_holder = holder;
    }

	/// <summary>
	/// Установить список
	/// </summary>
	/// <param name="list">Список</param>
	public virtual void setList(MonoBehaviour list)
    {
        m_list = list;
    }

	/// <summary>
	/// Установить данные списка
	/// </summary>
	/// <param name="Context">Данные списка</param>
	public virtual void setItem(object Context)
    {
        m_context = Context;
    }

	///<summary>
	///Получить данные списка
	///</summary>
	///<return>Данные списка</return>
	public virtual object getItem()
    {
        return m_context;
    }
}
