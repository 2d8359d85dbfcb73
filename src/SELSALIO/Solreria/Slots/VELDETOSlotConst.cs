namespace SELSALIO.Solreria.Slots
{
    public class VELDETOSlotConst
    {
        /// <summary>
        /// Animation size passed with "/event/balance/server/show" when a bonus raises the balance;
        /// EVRONIASlotBalance plays its "big" state for it.
        /// </summary>
        public const string INFO_BALANCE_IS_RISE = "big";
    }
}
