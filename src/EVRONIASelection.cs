/*
 * Binds one toggle and its label to an index and a value. At Awake it registers with its
 * single-choice group, its multi-choice group, or both.
 */
using UnityEngine;
using UnityEngine.UI;

public class EVRONIASelection : MonoBehaviour {
    public int m_index;
    public string m_value;
    public Text m_text;
    public Toggle m_toggle;
    private string m_textStr;
		public string text { 
      get { return m_textStr; }
      set {
        m_textStr= value;
        // A null string clears the label instead of leaving the old text.
        if(m_text!=null) m_text.text= m_textStr!=null? m_textStr:"";
      }
    }
		public bool interactable { 
      get { return m_toggle.interactable; }
      set { m_toggle.interactable= value; }
    }
    public EVRONIASelectableMultiGroup m_group;
    void Awake() {
      // Applies text that was assigned before Awake.
      if(m_text!=null && m_textStr!=null) m_text.text= m_textStr;
      if(m_toggle.group as EVRONIASelectableGroup!=null) (m_toggle.group as EVRONIASelectableGroup).register(this);
      if(m_group!=null) m_group.register(this);
    }

    public void check() { m_group.check(this); }
}
