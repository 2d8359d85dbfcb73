/*
 * Drives a support form that files either a general problem report or a complaint about another
 * user, and every send first uploads the client log. send asks the tracker to upload the log.
 * onSentLog then takes the returned guid and passes it, with the email and description, to the
 * complaint call if complaint was given a user, or to the problem call otherwise. The m_before and
 * m_after objects switch between the editing view and the result view. The typed text is kept in
 * the static g_description, so a draft outlives the form.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Common.Events;

public class EVRONIABugReport : EVRONIAObject
{
    public Text m_header;
    public Text m_footer;
    public InputField m_description;
    public InputField m_email;
    public Button m_send;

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
    /// Static, so every instance of this form shares one draft. onStart copies it back into the
    /// input field, and it is reset to empty only after a complaint or problem is sent
    /// successfully.
    /// </summary>
    public static string g_description = "";
    
    protected override void onStart()
    {
        // Returns to the editing view on each call; close reuses this to leave the result view.
        m_before.SetActive(true);
        m_after.SetActive(false);
        if (m_complaintUser != null)
        {
            m_reportIcon.SetActive(false);
            m_complaintIcon.SetActive(true);
            // The localized text is split across two keys so the target user's nick sits between
            // them.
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
        // Send stays disabled until the description has at least 6 characters: a 5-character text
        // gives 5 > 5, which is false.
        m_send.interactable = m_description.text.Length > 5;
    }
        
    /// <summary>
    /// Sets the header and icons directly so the form shows the complaint even if onStart already
    /// ran. The stored user makes later onStart and onSentLog calls treat the form as a complaint.
    /// </summary>
    public void complaint(VELDETOUser user)
    {
        m_complaintUser = user;
        m_header.text = localizable("bugreport.complaint1", "Error") + m_complaintUser.m_nick + localizable("bugreport.complaint2", "Error");

        m_reportIcon.SetActive(false);
        m_complaintIcon.SetActive(true);
    }
    
    /// <summary>
    /// The argument is ignored. The field's own text is read, so the static draft and the send
    /// button follow each edit.
    /// </summary>
    public void onEdit(string s)
    {
        g_description = m_description.text;
        m_send.interactable = m_description.text.Length > 5;
    }
    
    public void send()
    {
        // Only the log upload starts here. The report itself is sent from onSentLog once the log's
        // guid is known.
        LGApplication.app().tracker().sendLogToSupport("all", onSentLog);
    }

    protected void onSentLog(LGEvent e)
    {
        if (e.isOk())
        {
            string email = m_email.text;
            string description = m_description.text;
            // The as cast yields null when the event data is not a string.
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
             // The error scene opens and the form shows its failure text, but m_complaintUser is
             // kept, so a retry still sends a complaint.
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
        
        // Cleared on success and failure alike, so the next onStart shows a plain problem report
        // unless complaint is called again.
        m_complaintUser = null;
        
        if (e.isOk())
        {
            string guid = e.m_data as string;
            // On failure the draft stays so the user can retry.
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
    /// Goes back to editing without clearing the draft or the complaint target.
    /// </summary>
    public void close()
    {
        this.onStart();
    }
}
