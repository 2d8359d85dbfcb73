/*
 * Scene-based support form: send uploads the client log. onSentLog then sends, with the log's
 * guid, either a complaint against m_complaintUser or a general problem. The static g_description
 * keeps the typed draft across scene instances until a successful send empties it. m_before and
 * m_after swap the editing view for a result view after each attempt.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Common.Events;

using SELSALIO.Modules.Navigator;

public class LGSBugReport : SELSALIO.Modules.Navigator.EVRONIASceneBase
{
    public Text m_header;
    public Text m_footer;
    public InputField m_description;
    public InputField m_email;
    
    public Text m_descriptionText;
    public Text m_emailText;
    public Text m_sendText;
    public Text m_exitText;

    protected VELDETOUser m_complaintUser;

    public GameObject m_before;
    public GameObject m_after;

    public GameObject m_reportIcon;
    public GameObject m_complaintIcon;

    /// <summary>
    /// Shared by all instances, so reopening the scene restores the last unsent text.
    /// </summary>
    public static string g_description = "";
    
    protected override void onStart()
    {
        // Always starts in the editing view; close calls this again to leave the result view.
        m_before.SetActive(true);
        m_after.SetActive(false);
        if (m_complaintUser != null)
        {
            m_reportIcon.SetActive(false);
            m_complaintIcon.SetActive(true);
            // The nick is placed between two localized pieces of the complaint header.
            m_header.text = localizable("bugreport.complaint1", "Error") + m_complaintUser.m_nick + localizable("bugreport.complaint2", "Error");
        }
        else
        {
            m_reportIcon.SetActive(true);
            m_complaintIcon.SetActive(false);
            m_header.text = localizable("bugreport.header", "Error");
        }
        m_footer.text = localizable("bugreport.footer", "Error");
        m_descriptionText.text = localizable("bugreport.description", "Error");
        m_emailText.text = localizable("bugreport.email", "Error");
        m_sendText.text = localizable("bugreport.send", "Error");
        m_exitText.text = localizable("bugreport.exit", "Error");
        m_description.text = g_description;
    }
        
    /// <summary>
    /// Marks the form as a complaint. onSentLog then routes the report to the complaint call with
    /// this user's id.
    /// </summary>
    public void complaint(VELDETOUser user)
    {
        m_complaintUser = user;
        m_header.text = localizable("bugreport.complaint1", "Error") + m_complaintUser.m_nick + localizable("bugreport.complaint2", "Error");

        m_reportIcon.SetActive(false);
        m_complaintIcon.SetActive(true);
    }
    
    /// <summary>
    /// Reads the field rather than the argument, keeping the static draft equal to the input text.
    /// </summary>
    public void onEdit(string s)
    {
        g_description = m_description.text;
    }
    
    public void send()
    {
        // The report is sent only after this log upload succeeds, because it needs the log's guid.
        LGApplication.app().tracker().sendLogToSupport("all", onSentLog);
    }

    protected void onSentLog(LGEvent e)
    {
        if (e.isOk())
        {
            string email = m_email.text;
            string description = m_description.text;
            // null when the event data is not a string.
            string guid = e.m_data as string;
            this.logMsg("log sent ok, guid is " + guid);
            if (m_complaintUser != null)
            {
                LGApplication.app().tracker().sendComplaintToSupport(email, guid, description, m_complaintUser.m_id, onSentComplaint);
            }
            else
            {
                LGApplication.app().tracker().sendProblemToSupport(email, guid, description, onSentProblem);
            }
        }
        else
        {
             // The failure text is shown while the complaint target is kept, so pressing send
             // again retries the same kind of report.
             LGApplication.app().navigator().gotoScene("LGSError", e.m_error);

             m_before.SetActive(false);
             m_after.SetActive(true);
             m_footer.text = localizable("bugreport.fail", "Error");
             m_exitText.text = localizable("bugreport.repeat", "Error");

            this.logMsg("log sent error, error is " + e.m_error.ToString());
        }
    }

    protected void onSentComplaint(LGEvent e)
    {
        m_before.SetActive(false);
        m_after.SetActive(true);
        
        // Reset whether or not the send worked, so the next opening defaults to a problem report.
        m_complaintUser = null;
        
        if (e.isOk())
        {
            string guid = e.m_data as string;
            // Emptied only on success, so a failed report keeps its text.
            g_description = "";
            this.logMsg("complaint sent ok, guid is " + guid);
        }
        else
        {
             LGApplication.app().navigator().gotoScene("LGSError", e.m_error);

             m_footer.text = localizable("bugreport.fail", "Error");
             m_exitText.text = localizable("bugreport.repeat", "Error");

            this.logMsg("complaint sent error, error is " + e.m_error.ToString());
        }
    }

    protected void onSentProblem(LGEvent e)
    {
        m_before.SetActive(false);
        m_after.SetActive(true);
        
        m_complaintUser = null;
        
        if (e.isOk())
        {
            string guid = e.m_data as string;
            g_description = "";
            this.logMsg("problem sent ok, guid is " + guid);
        }
        else
        {
             LGApplication.app().navigator().gotoScene("LGSError", e.m_error);

             m_footer.text = localizable("bugreport.fail", "Error");
             m_exitText.text = localizable("bugreport.repeat", "Error");

            this.logMsg("problem sent error, error is " + e.m_error.ToString());
        }
    }
    
    /// <summary>
    /// Shows the editing view again, keeping the draft and any complaint target.
    /// </summary>
    public void close()
    {
        this.onStart();
    }
}
