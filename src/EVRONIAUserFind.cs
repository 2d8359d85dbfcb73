/*
 * A user-search form that collects a nick, a gender id, two country ids (m_countryId and
 * m_glonasId) and an online flag, then shows up to 50 matching users as cells in ResultsPlace.
 * onFindTouch shows a wait modal, empties the current results, subscribes onUserFind to an event
 * named after the search values, and asks storage to run the search. onUserFind hides the wait,
 * ignores errors, stretches grid cells to the full width and rebuilds the cells through addUsers
 * and reloadData. On awake, firstinit localizes the labels and sets up each selector. When no
 * Dropdown is assigned, the selector is a picker with a label and a flag, and it is set to id 0.
 * When a Dropdown is assigned, it is filled from the country or gender tables.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using SELSALIO.Common;
using SELSALIO.Common.Events;

using SELSALIO.Models;

using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Modal;
using SELSALIO.Modules.Prefab;

public class EVRONIAUserFind : EVRONIAObject
{
	[SerializeField]
	protected InputField Nick;
	[SerializeField]
	protected Text NickPlaceHolder;

	[SerializeField]
	protected Text genderLabel;
	[SerializeField]
	protected Dropdown genderDropdown;
	/// <summary>
	/// Maps option text to its id. It is filled only when genderDropdown is assigned;
	/// Dictionary.Add throws if two options have the same text.
	/// </summary>
	protected Dictionary<string, string> genderDictionary;

	[SerializeField]
	protected Text countryLabel;
	[SerializeField]
	protected Dropdown countryDropdown;
	protected Dictionary<string, string> countryDictionary;

	[SerializeField]
	protected Text locCountryLabel;
	[SerializeField]
	protected Dropdown locCountryDropdown;
	protected Dictionary<string, string> locCountryDictionary;
	[SerializeField]
	protected Text onlineLabel;
	[SerializeField]
	protected EVRONIASwitch online;

	[SerializeField]
	protected Text findButtonLabel;

	[SerializeField]
	protected EVRONIAObject flagPrefab;
	[SerializeField]
	protected RectTransform flagPlace;
	[SerializeField]
	protected RectTransform locFlagPlace;

	[SerializeField]
	protected EVRONIAObject UserCellHolderPrefab;
	[SerializeField]
	protected EVRONIAObject[] UserCellPrefab;
	[SerializeField]
	protected RectTransform ResultsPlace;

	[SerializeField]
	protected Text TitleResults;

	/// <summary>
	/// Created in firstinit only when countryDropdown is null, and onCountryChange calls setFlag on
	/// it, so it must exist before that call.
	/// </summary>
	protected EVRONIAFlag countryFlag;
	protected EVRONIAFlag locCountryFlag;
	/// <summary>
	/// The selected ids are kept as strings to preselect the picker when it reopens, and as ints
	/// (m_genderId, m_countryId, m_glonasId) to pass to the search.
	/// </summary>
	protected string m_countrySelected;
	protected string m_genderSelected;
	protected string m_glonasSelected;
	protected int m_genderId;
	protected int m_countryId;
	protected int m_glonasId;
	protected bool m_online;

	protected List<VELDETOUser> m_users;
	protected List<EVRONIAScrollCellHolder> m_userViews;

	protected override void onRetire()
	{
		base.onRetire();
	}

	public void onGenderTouch()
	{
		EVRONIASinglePicker picker = EVRONIAModalManager.genderWithUnknownPickerShow(onGenderChange) as EVRONIASinglePicker;
		// Preselects the stored id string so the picker opens on the current choice.
		picker.selectedItem = m_genderSelected;
	}

	public void onCountryTouch()
	{
		EVRONIASinglePicker picker = EVRONIAModalManager.countryPickerShow(onCountryChange) as EVRONIASinglePicker;
		picker.selectedItem = m_countrySelected;
	}

	public void onLocCountryTouch()
	{
		EVRONIASinglePicker picker = EVRONIAModalManager.countryPickerShow(onLocCountryChange) as EVRONIASinglePicker;
		picker.selectedItem = m_glonasSelected;
	}

	public void onFindTouch()
	{
		// The event name is built from the same five values passed to findUser, so the
		// subscription matches this exact query; it is registered before findUser runs so a reply
		// raised during that call is not missed.
		LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
		delUsers();
		eventSign("/event/find/user/" + VELDETOFindUser.makeKey(Nick.text, m_genderId, m_online, m_countryId, m_glonasId), onUserFind);
		LGApplication.app().storage().findUser(Nick.text, m_genderId, m_online, m_countryId, m_glonasId);
	}

	public void onOnlineChange(bool isOnline)
	{
		m_online = isOnline;
	}

	public void onCountryChange(string value, string id)
	{
		// The picker supplies display text plus an id string; the id is stored both as an int and
		// as the string used for preselection.
		m_countryId = LGCommon.stringToInt(id);
		countryLabel.text = value;
		m_countrySelected = id;
		countryFlag.setFlag(LGCommon.stringToInt(m_countrySelected));
	}

	public void onCountryChange2(int id)
	{
		// Updates only the ids; the label and flag are left unchanged.
		m_countryId = id;
		m_countrySelected = id.ToString();
	}

	public void onLocCountryChange(string value, string id)
	{
		m_glonasId = LGCommon.stringToInt(id);
		locCountryLabel.text = value;
		m_glonasSelected = id;
		locCountryFlag.setFlag(LGCommon.stringToInt(m_glonasSelected));
	}

	public void onLocCountryChange2(int id)
	{
		m_glonasId = id;
		m_glonasSelected = id.ToString();
	}

	public void onGenderChange(string value, string id)
	{
		m_genderId = LGCommon.stringToInt(id);
		genderLabel.text = value;
		m_genderSelected = id;
	}

	public void onGenderChange2(int id)
	{
		m_genderId = id;
		m_genderSelected = m_genderId.ToString();
	}

	protected EVRONIAUserFind()
	{
	}

	protected EVRONIAScrollCellHolder createUserCell(VELDETOUser user, int i)
	{
		GameObject holder = UserCellHolderPrefab.instantiate();

		holder.transform.SetParent(ResultsPlace, false);
		holder.transform.SetParent(ResultsPlace, false);

		EVRONIAScrollCellHolder hold = holder.GetComponent<EVRONIAScrollCellHolder>();
		// Cell prefabs rotate by index, e.g. with 3 prefabs the user at i = 4 gets prefab 1, so
		// neighbouring rows can differ in look.
		hold.Prefab = UserCellPrefab[i % UserCellPrefab.Length];
		hold.setItem(user);
		return hold;
	}
	/// <summary>
	/// Destroys every existing cell, then builds one cell per entry of m_users; m_users must
	/// already be non-null, which addUsers and delUsers ensure before calling this.
	/// </summary>
	protected void reloadData()
	{
		if (m_userViews == null)
		{
			m_userViews = new List<EVRONIAScrollCellHolder>();
		}
		else
		{
			foreach (EVRONIAScrollCellHolder holder in m_userViews)
			{
				UnityEngine.Object.Destroy(holder.gameObject);
			}
			m_userViews.Clear();
		}


		for (int i = 0; i < m_users.Count; i++)
		{
			m_userViews.Add(createUserCell(m_users[i], i));
		}
	}

	protected void addUsers(VELDETOFindUser found)
	{
		if (m_users == null)
		{
			m_users = new List<VELDETOUser>();
		}
		else
		{
			m_users.Clear();
		}
		// Caps the shown results at 50, e.g. 120 found users give 50 cells, the first 50 in the
		// reply's order.
		for (int i = 0, n = Mathf.Min(found.m_users.Count, 50); i < n; i++)
		{
			m_users.Add(found.m_users[i]);
		}
		reloadData();
	}

	/// <summary>
	/// Empties the results both in data and on screen, so old cells are gone while a new search is
	/// pending.
	/// </summary>
	protected void delUsers()
	{
		if (m_users == null)
		{
			m_users = new List<VELDETOUser>();
		}
		else
		{
			m_users.Clear();
		}
		reloadData();
	}

	public void onUserFind(LGEvent e)
	{
		LGApplication.app().modalmanager().modalWaitHide(false);
        // On error the results stay empty, because onFindTouch already cleared them; the wait
        // modal is hidden first in either case.
        if (e.m_error > 0)
        {
            return;
        }
		GridLayoutGroup grid = ResultsPlace.GetComponent<GridLayoutGroup>();
		if (grid != null)
		{
			// Keeps the cell height but sets the width to that of ResultsPlace, so the grid shows
			// one user per row.
			grid.cellSize = new Vector2(grid.transform.GetComponent<RectTransform>().rect.width, grid.cellSize.y);
		}
		addUsers(e.m_data as VELDETOFindUser);
	}

	private void firstinit()
	{
		if (TitleResults != null)
		{
			// TitleResults is optional, unlike the other labels set below.
			TitleResults.text = localizable("userfind.titleResult", "Nick");
		}

		NickPlaceHolder.text = localizable("userfind.userfind_nick", "Nick");
		onlineLabel.text = localizable("userfind.userfind_online", "Online");
		findButtonLabel.text = localizable("userfind.userfind_find", "Find");

		// With no dropdown, the flag is instantiated before onCountryChange is called, because
		// that call sets the flag image; id 0 with its name from countryById is the default.
		if (countryDropdown == null)
		{
			GameObject flag = flagPrefab.instantiate();
			flag.transform.SetParent(flagPlace, false);
			countryFlag = flag.GetComponent<EVRONIAFlag>();
			onCountryChange(LGCommon.countryById(0), "0");

		}
		else
		{
			countryDropdown.ClearOptions();
			countryDictionary = new Dictionary<string, string>();
			List<Dropdown.OptionData> optionData = new List<Dropdown.OptionData>();
			foreach (string o in LGCommon.countries.Keys)
			{
				string t = LGCommon.countries[o];
				// Key "0" uses the sprite "flag_country" rather than "flag_0"; other keys use
				// "flag_" plus the id.
				Sprite sprite = EVRONIASpriteStorage.getInstance().getSprite("flag", "flag_" + (o == "0" ? "country" : o));
				Dropdown.OptionData data = new Dropdown.OptionData(t, sprite);
				optionData.Add(data);
				countryDictionary.Add(t, o);
			}
			countryDropdown.AddOptions(optionData);
			// Selects the first option; RefreshShownValue updates the caption to match.
			countryDropdown.value = 0;
			countryDropdown.RefreshShownValue();
		}
		if (locCountryDropdown == null)
		{
			GameObject flag = flagPrefab.instantiate();
			flag.transform.SetParent(locFlagPlace, false);
			locCountryFlag = flag.GetComponent<EVRONIAFlag>();
			onLocCountryChange(LGCommon.countryById(0), "0");
		}
		else
		{
			locCountryDropdown.ClearOptions();
			locCountryDictionary = new Dictionary<string, string>();
			List<Dropdown.OptionData> optionData = new List<Dropdown.OptionData>();
			foreach (string o in LGCommon.countries.Keys)
			{
				string t = LGCommon.countries[o];
				// For the second country, key "0" uses "flag_compas" instead of the "flag_country"
				// sprite used by the first.
				Sprite sprite = EVRONIASpriteStorage.getInstance().getSprite("flag", "flag_" + (o == "0" ? "compas" : o));
				Dropdown.OptionData data = new Dropdown.OptionData(t, sprite);
				optionData.Add(data);
				locCountryDictionary.Add(t, o);
			}
			locCountryDropdown.AddOptions(optionData);
			locCountryDropdown.value = 0;
			locCountryDropdown.RefreshShownValue();
		}
		if (genderDropdown == null)
		{
			// Gender has no flag, so picker mode only sets the label and id to the default "0".
			onGenderChange(LGCommon.genderWithUnknownById("0"), "0");
		}
		else
		{
			genderDropdown.ClearOptions();
			genderDictionary = new Dictionary<string, string>();
			{
				List<Dropdown.OptionData> optionData = new List<Dropdown.OptionData>();
				foreach (string o in LGCommon.genders.Keys)
				{
					string t = LGCommon.genders[o];
					// Gender sprites are named "g" plus the gender key.
					Sprite sprite = EVRONIASpriteStorage.getInstance().getSprite("gender", "g" + o);
					Dropdown.OptionData data = new Dropdown.OptionData(t, sprite);
					optionData.Add(data);
					genderDictionary.Add(t, o);
				}
				genderDropdown.AddOptions(optionData);
				genderDropdown.value = 0;
				genderDropdown.RefreshShownValue();
			}
		}
	}

	protected override void onAwake()
	{
		base.onAwake();
		firstinit();
	}
}
