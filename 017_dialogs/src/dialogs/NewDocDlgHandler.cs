namespace dialogs
{
    class NewDocDlgHandler
    {
        /// <summary>
        /// Raw pointer to the owning dialog; never assigned in this class.
        /// </summary>
        unsafe NewDocDlgWPF* owner_;
    }
}
