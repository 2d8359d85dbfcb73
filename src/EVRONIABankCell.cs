using SELSALIO.Models;
using UnityEngine;

/// <summary>
/// Base of the bank store cells: holds the offer shown and hands a press on to the bank modal.
/// </summary>
public class EVRONIABankCell : EVRONIAObject
{
    public enum EVRONIABankCellType
    {
        EVRONIABankActionCell,
        EVRONIABankBonusCell,
        EVRONIABankBuyCell,
        EVRONIABankExchangeCell,
        EVRONIABankExternalCell,
        EVRONIABankExternalStatusCell,
        EVRONIABankFreeBonusCell,
        EVRONIABankFreeCell,
        EVRONIABankFreeDailyCell,
        EVRONIABankFreeVideoCell,
        EVRONIABankProgressCell,
        EVRONIABankRateCell,
        EVRONIABankStatusCell,
        EVRONIABankWallCell
    }

    public delegate void onCellPress(VELDETOBuy model);
    public onCellPress onCellPressDelegate;
    public EVRONIABankCellType m_type;

    // Amounts print without the points word when the prefab shows a points icon instead.
    [SerializeField] protected bool m_usesIconForPts;

    protected VELDETOBuy m_model;

    public VELDETOBuy model()
    {
        return m_model;
    }

    public virtual void setModel(SELSALIO.Common.VELDETOObject model)
    {
        m_model = model as VELDETOBuy;
    }

    /// <summary>
    /// Button handler: the bank modal gets the offer of this cell.
    /// </summary>
    public void onButtonPress()
    {
        if (onCellPressDelegate != null && m_model != null)
            onCellPressDelegate(m_model);
    }

    /// <summary>
    /// Ends the one-second countdown that timed cells schedule under their offer id.
    /// </summary>
    public void stop()
    {
        if (m_model != null)
            eventUnschedule("EVRONIABankBuyCellUpdate" + m_model.m_id.ToString());
    }
}
