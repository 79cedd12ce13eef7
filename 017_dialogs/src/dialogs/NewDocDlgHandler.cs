namespace dialogs
{
    class NewDocDlgHandler
    {
        /// <summary>
        /// Raw pointer to the owning dialog; Connect sets it.
        /// </summary>
        unsafe NewDocDlgWPF* owner_;

        public unsafe void Connect(NewDocDlgWPF* owner)
        {
            if (owner != null)
                owner_ = owner;
        }
    }
}
