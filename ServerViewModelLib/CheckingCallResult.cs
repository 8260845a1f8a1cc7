namespace ServerViewModelLib
{
    /// <summary>
    /// How a lift's last checking call went.
    /// </summary>
    public enum CheckingCallResult
    {
        notChecked,
        Safe,
        Caution,
        Unsafe,
        aborted
    }
}
