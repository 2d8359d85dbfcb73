/*
 * Base for picker modals. On awake it runs create() and arms a flag so onFirstUpdate runs once, in
 * the first Update after that. Closing by button or by the hardware back button hides the modal
 * registered under EVRONIAPickerBase in the application's modal manager.
 */
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Modal;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EVRONIAPickerBase : EVRONIAModal
{
    protected EVRONIAPickerBase() : base()
    {

    }

    protected virtual void onFirstUpdate()
    {

    }

    protected override void onAwake()
    {
        base.onAwake();
        m_firstUpdate = true;
        create();
    }

    protected override void onCreate()
    {
        base.onCreate();
    }

    protected override void onStart()
    {
        base.onStart();
    }

    void Update()
	{
		onFrame();
	}

	protected void onFrame()
	{
        if (m_firstUpdate)
        {
            onFirstUpdate();
            m_firstUpdate = false;
        }
    }

    public override void onHardBackButtonPress()
    {
        close();
    }

    public virtual void close()
    {
        // Subclasses hide through this same type key unless they override close.
        LGApplication.app().modalmanager().modalHide(typeof(EVRONIAPickerBase), true);
    }

    public void onClosePress()
    {
        close();
    }

    public void destroy()
    {

    }

    public RectTransform m_body;

    protected bool m_firstUpdate;
}
