/*
 * Tracks toggles that can be selected at the same time, keyed both by list position and by string
 * value. Each selection reports its toggle state through check. check keeps m_activeToggles in
 * sync and adjusts the toggles' Unity ToggleGroup so the last active toggle cannot be switched
 * off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIASelectableMultiGroup : EVRONIAObject {
    public List<EVRONIASelection> m_toggles;
    protected List<EVRONIASelection> m_activeToggles;
    protected Dictionary<string,EVRONIASelection> m_toggleDictionary;
    public void register(EVRONIASelection s) {
        if (m_activeToggles==null) m_activeToggles= new List<EVRONIASelection>();
        // Checking first records a toggle that is already on when it registers.
        check(s);
        if (m_toggleDictionary==null) m_toggleDictionary= new Dictionary<string, EVRONIASelection>();
        if (s.m_value.Length<1) s.m_value= s.m_index.ToString();
        if(m_toggleDictionary.ContainsKey(s.m_value)) return;
        m_toggleDictionary.Add(s.m_value,s);
    }
    public void setText(string text,int i) { m_toggles[i].text= text; }
    public void setText(string text,string value) { m_toggleDictionary[value].text= text; }
    public void setInteractable(bool interactable) { foreach(var t in m_toggles) t.m_toggle.interactable= interactable; }
    public int getSelectableCount() { return m_toggles.Count;}
    public EVRONIASelection getSelectable(int i) { return m_toggles[i];}
    public EVRONIASelection getSelectable(string value) { return m_toggleDictionary[value];}
    /// <summary>
    /// Returns the live tracking list itself, while selectedValues builds a fresh list.
    /// </summary>
    public List<EVRONIASelection> selected() { return m_activeToggles;}
    public List<string> selectedValues() {  
      var r= new List<string>();
      for(int i=0;i<m_activeToggles.Count;i++) r.Add(m_activeToggles[i].m_value);
      return r;
    }
    public void setSelected(int i) { m_toggles[i].m_toggle.isOn=true; }
    public void setSelected(string value) { 
      // Takes comma-separated values such as "a,b" and only turns those on, so other toggles keep
      // their state.
      string[]values= value.Split(',');
      foreach(string v in values ) { m_toggleDictionary[v].m_toggle.isOn=true; } 
    }
    public void setSelected(List<string> value) { 
      foreach(string v in value ) { m_toggleDictionary[v].m_toggle.isOn=true; } 
      // Unlike the string overload, this turns off every registered value that is missing from the
      // list.
      foreach(string v in m_toggleDictionary.Keys ) { 
        if(!value.Contains(v)) m_toggleDictionary[v].m_toggle.isOn=false; 
      } 
    }
    public void check(EVRONIASelection s) {
        if(s.m_toggle.isOn) {
          if(!m_activeToggles.Contains(s)) m_activeToggles.Add(s);
        } else {
          if(m_activeToggles.Contains(s)) m_activeToggles.Remove(s);
        }
        // With one active toggle, its group disallows switching off, so it stays on. With two or
        // more, switching off is allowed again. At zero the setting is left unchanged.
        if(m_activeToggles.Count==1) m_activeToggles[0].m_toggle.group.allowSwitchOff= false;
        else if(m_activeToggles.Count>1) m_activeToggles[0].m_toggle.group.allowSwitchOff= true;
    }
}
