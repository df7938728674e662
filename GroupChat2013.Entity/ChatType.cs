namespace GroupChat2013.Entity
{
    /// <summary>
    /// Whether a recent chat is with a user or with a group.
    /// </summary>
    public enum ChatType
    {
        User,
        Group
    }
}
