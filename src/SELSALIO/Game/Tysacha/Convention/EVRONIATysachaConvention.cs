/*
 * A settings view with nine yes/no option groups, each paired with a title Text. onAwake fills
 * every title and both option labels from localization keys, with index 0 as the yes option and
 * index 1 as the no option. onCreate builds a VELDETOTysachaConvention from the game handle and
 * keeps it as m_model only if loadDefault succeeds. onStart copies the model's values into the
 * groups, and each on*Change handler writes one group's selection back to the model. Every option
 * is a bool except m_minus, which is stored as an int.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Models;
using SELSALIO.Views;
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game.Tysacha.Convention
{
public class EVRONIATysachaConvention : EVRONIAGameConvention
{
	/// <summary>
	/// Each title Text is paired with the selectable group below it, and each group needs at least
	/// two selectables for onAwake's getSelectable(0) and getSelectable(1).
	/// </summary>
	[SerializeField]
	protected Text				m_tuzovyTitle;
	[SerializeField]
	protected EVRONIASelectableGroup m_tysovy;
	[SerializeField]
	protected Text				m_raspisatTitle;
	[SerializeField]
	protected EVRONIASelectableGroup m_raspisat;
	[SerializeField]
	protected Text				m_shtrafTitle;
	[SerializeField]
	protected EVRONIASelectableGroup m_shtraf;
	[SerializeField]
	protected Text				m_peresdachaTitle;
	[SerializeField]
	protected EVRONIASelectableGroup m_peresdacha;
	[SerializeField]
	protected Text				m_prikupTitle;
	[SerializeField]
	protected EVRONIASelectableGroup m_prikup;
	[SerializeField]
	protected Text				m_zolotoyTitle;
	[SerializeField]
	protected EVRONIASelectableGroup m_zolotoy;
	[SerializeField]
	protected Text				m_bochkaTitle;
	[SerializeField]
	protected EVRONIASelectableGroup m_bochka;
	[SerializeField]
	protected Text				m_minusTitle;
	[SerializeField]
	protected EVRONIASelectableGroup m_minus;
	[SerializeField]
	protected Text				m_samosvalTitle;
	[SerializeField]
	protected EVRONIASelectableGroup m_samosval;

	protected EVRONIATysachaConvention()
	{
	}

	override protected void	onAwake()
	{
		base.onAwake();
		m_tuzovyTitle.text = localizable("tysacha.convention.tusovy_title");
		m_tysovy.getSelectable(0).text = localizable("tysacha.convention.tusovy_yes");
		m_tysovy.getSelectable(1).text = localizable("tysacha.convention.tusovy_no");

		m_raspisatTitle.text = localizable("tysacha.convention.raspisat_title");
		m_raspisat.getSelectable(0).text = localizable("tysacha.convention.raspisat_yes");
		m_raspisat.getSelectable(1).text = localizable("tysacha.convention.raspisat_no");

		m_shtrafTitle.text = localizable("tysacha.convention.shtraf_title");
		m_shtraf.getSelectable(0).text = localizable("tysacha.convention.shtraf_yes");
		m_shtraf.getSelectable(1).text = localizable("tysacha.convention.shtraf_no");

		m_peresdachaTitle.text = localizable("tysacha.convention.peresdacha_title");
		m_peresdacha.getSelectable(0).text = localizable("tysacha.convention.peresdacha_yes");
		m_peresdacha.getSelectable(1).text = localizable("tysacha.convention.peresdacha_no");

		m_prikupTitle.text = localizable("tysacha.convention.prikup_title");
		m_prikup.getSelectable(0).text = localizable("tysacha.convention.prikup_yes");
		m_prikup.getSelectable(1).text = localizable("tysacha.convention.prikup_no");

		m_zolotoyTitle.text = localizable("tysacha.convention.zolotoy_title");
		m_zolotoy.getSelectable(0).text = localizable("tysacha.convention.zolotoy_yes");
		m_zolotoy.getSelectable(1).text = localizable("tysacha.convention.zolotoy_no");

		m_bochkaTitle.text = localizable("tysacha.convention.bochka_title");
		m_bochka.getSelectable(0).text = localizable("tysacha.convention.bochka_yes");
		m_bochka.getSelectable(1).text = localizable("tysacha.convention.bochka_no");

		m_minusTitle.text = localizable("tysacha.convention.minus_title");
		m_minus.getSelectable(0).text = localizable("tysacha.convention.minus_yes");
		m_minus.getSelectable(1).text = localizable("tysacha.convention.minus_no");

		m_samosvalTitle.text = localizable("tysacha.convention.samosval_title");
		m_samosval.getSelectable(0).text = localizable("tysacha.convention.samosval_yes");
		m_samosval.getSelectable(1).text = localizable("tysacha.convention.samosval_no");
	}

	override protected void	onCreate()
	{
		base.onCreate();

		// If loadDefault fails, m_model is left unassigned and onStart's cast gives null, so the
		// view then keeps its choices as they are.
		VELDETOTysachaConvention model = new VELDETOTysachaConvention(m_adapter.gameHandle());

		if(!model.loadDefault())
			return;

		m_model = model;
	}

	override protected void	onStart()
	{
		base.onStart();
		// The cast yields null if m_model is not an VELDETOTysachaConvention, and nothing is shown.
		VELDETOTysachaConvention model = m_model as VELDETOTysachaConvention;
		if(model == null)
			return;
		// A true flag selects index 0, the yes label set in onAwake.
		m_tysovy.setSelected(model.m_tysovy ? 0 : 1);
		m_raspisat.setSelected(model.m_raspisat ? 0 : 1);
		m_shtraf.setSelected(model.m_shtraf ? 0 : 1);
		m_peresdacha.setSelected(model.m_peresdacha ? 0 : 1);
		m_prikup.setSelected(model.m_prikup ? 0 : 1);
		m_zolotoy.setSelected(model.m_zolotoy ? 0 : 1);
		m_bochka.setSelected(model.m_bochka ? 0 : 1);
		// Any negative m_minus shows as yes and anything else as no. A model value of -500 selects
		// 0, while 0 or a positive value selects 1.
		m_minus.setSelected(model.m_minus < 0 ? 0 : 1);
		m_samosval.setSelected(model.m_samosval ? 0 : 1);
	}

	/// <summary>
	/// The bool argument is ignored; the value comes from the group's selected index. Each handler
	/// needs m_model to be a VELDETOTysachaConvention, since the as-cast otherwise gives null and
	/// the assignment throws.
	/// </summary>
	public void onTuzovyChange(bool b)
	{
		(m_model as VELDETOTysachaConvention).m_tysovy = m_tysovy.selectedIndex() == 0;
	}
	public void onRaspisatChange(bool b)
	{
		(m_model as VELDETOTysachaConvention).m_raspisat = m_raspisat.selectedIndex() == 0;
	}
	public void onShtrafChange(bool b)
	{
		(m_model as VELDETOTysachaConvention).m_shtraf = m_shtraf.selectedIndex() == 0;
	}
	public void onPeresdachaChange(bool b)
	{
		(m_model as VELDETOTysachaConvention).m_peresdacha = m_peresdacha.selectedIndex() == 0;
	}
	public void onPrikupChange(bool b)
	{
		(m_model as VELDETOTysachaConvention).m_prikup = m_prikup.selectedIndex() == 0;
	}
	public void onZolotoyChange(bool b)
	{
		(m_model as VELDETOTysachaConvention).m_zolotoy = m_zolotoy.selectedIndex() == 0;
	}
	public void onBochkaChange(bool b)
	{
		(m_model as VELDETOTysachaConvention).m_bochka = m_bochka.selectedIndex() == 0;
	}
	/// <summary>
	/// Yes stores exactly -500 and no stores 0, so a different negative value loaded from defaults
	/// is replaced by -500 once this handler runs.
	/// </summary>
	public void onMinusChange(bool b)
	{
		(m_model as VELDETOTysachaConvention).m_minus = m_minus.selectedIndex() == 0 ? -500 : 0;
	}
	public void onSamosvalChange(bool b)
	{
		(m_model as VELDETOTysachaConvention).m_samosval = m_samosval.selectedIndex() == 0;
	}
}
} // namespace SELSALIO.Game.Tysacha.Convention
