namespace Obedar.Membership
{
    /// <summary>
    /// The role of a user, stored as an int in User.Role.
    /// </summary>
    public enum UserRoles
    {
        Administrator,
        Employee,
        Customer
    }
}
