namespace Resources
{
    /// <summary>
    /// Option names of the vSphere connection arguments: name/value pairs, then a last option
    /// without a value.
    /// </summary>
    internal static class UserAndPasswords
    {
        internal const string endPointServer = "--url";
        internal const string endPointUserName = "--username";
        internal const string endPointPassword = "--password";
        internal const string endPointExit = "--ignorecert";
    }
}
