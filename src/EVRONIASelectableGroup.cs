/*
 * Extends Unity's ToggleGroup so member selections can be reached by list position or by string
 * value, and can swap page masks to match the chosen toggle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIASelectableGroup : ToggleGroup {
    public List<EVRONIASelection> m_toggles;
    protected Dictionary<string,EVRONIASelection> m_toggleDictionary;
    public List<Mask> m_pages;
    public void register(EVRONIASelection s) {
        if (m_toggleDictionary== null) m_toggleDictionary= new Dictionary<string, EVRONIASelection>();
        // An empty value falls back to the index, so a selection with index 3 and no value is
        // keyed "3".
        if (s.m_value.Length<1) s.m_value= s.m_index.ToString();
        // When values repeat, the first registered selection keeps the key.
        if(m_toggleDictionary.ContainsKey(s.m_value)) return;
        m_toggleDictionary.Add(s.m_value,s);
    }
    public void setText(string text,int i) { m_toggles[i].text= text; }
    public void setText(string text,string value) { m_toggleDictionary[value].text= text; }
    public void setInteractable(bool interactable) { foreach(var t in m_toggles) t.m_toggle.interactable= interactable; }
    public int getSelectableCount() { return m_toggles.Count;}
    public EVRONIASelection getSelectable(int i) { return m_toggles[i];}
    public EVRONIASelection getSelectable(string value) { return m_toggleDictionary[value];}
    public EVRONIASelection selected() { return ActiveToggles().FirstOrDefault().GetComponent<EVRONIASelection>(); }
    public int selectedIndex() {  return selected().m_index; }
    public string selectedValue() {  return selected().m_value; }
    public void setSelected(int i) { m_toggles[i].m_toggle.isOn=true; }
    public void setSelected(string value) { m_toggleDictionary[value].m_toggle.isOn=true; }
    public void onPageSelect(bool b) {
      // Needs exactly one page per toggle.
      if(m_pages==null || m_pages.Count!=m_toggles.Count) return;
      for(int i=0;i<m_pages.Count;i++) {
        // Page i is unmasked only when the selected value equals its index as text. With "2"
        // selected, page 2 shows, and the others are masked and moved to the front of the sibling
        // order, so they draw behind it.
        m_pages[i].enabled= (i.ToString()!=selectedValue());
        if(i.ToString()!=selectedValue()) m_pages[i].transform.SetAsFirstSibling();
      }
    }
}
