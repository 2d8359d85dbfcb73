using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;

/// <summary>
/// Показать тип отношений
/// </summary>
public class EVRONIARelation : EVRONIAObject
{
	/// <summary>
	/// Событие нажания
	/// </summary>
    public const string eventRelationPress = "event/user/relation/press";

	/// <summary>
	/// Отношения - никого
	/// </summary>
    [SerializeField]
    protected GameObject m_relationNobody;
	/// <summary>
	/// Отношения - себя
	/// </summary>
    [SerializeField]
    protected GameObject m_relationSelf;
	/// <summary>
	/// Отношения - друг
	/// </summary>
    [SerializeField]
    protected GameObject m_relationFriend;
	/// <summary>
	/// Отношения - нейтральные
	/// </summary>
    [SerializeField]
    protected GameObject m_relationNeutral;
	/// <summary>
	/// Отношения - враг
	/// </summary>
    [SerializeField]
    protected GameObject m_relationEnemy;
	/// <summary>
	/// Отношения - заблокированые
	/// </summary>
    [SerializeField]
    protected GameObject m_relationIgnore;

	/// <summary>
	/// Создать экран
	/// </summary>
    protected EVRONIARelation()
    { }

    protected override void onAwake()
    {
        base.onAwake();
        // The self badge starts hidden until setRelation is called.
        if (m_relationSelf) m_relationSelf.SetActive(false);
    }

	/// <summary>
	/// Обновить отображение иконки
	/// </summary>
	/// <param name="relation">Тип отношений</param>
	/// <param name="ignore">Блокировка</param>
	public void setRelation(int relation, bool ignore)
    {
        // The codes are 0 for nobody, 1 for self, 2 for neutral, 3 for friend and 4 for enemy.
        // Ignore overrides all of them, and any other code shows nothing except, possibly, the
        // ignore badge.
        if (m_relationNobody) m_relationNobody.SetActive(!ignore && relation == 0);
        if (m_relationSelf) m_relationSelf.SetActive(!ignore && relation == 1);
        if (m_relationEnemy) m_relationEnemy.SetActive(!ignore && relation == 4);
        if (m_relationFriend) m_relationFriend.SetActive(!ignore && relation == 3);
        if (m_relationNeutral) m_relationNeutral.SetActive(!ignore && relation == 2);
        if (m_relationIgnore) m_relationIgnore.SetActive(ignore);
    }

    public void onPress()
    {
        // Sends the press event with this view as the sender.
        eventSend(eventRelationPress, this, 0L);
    }
}
