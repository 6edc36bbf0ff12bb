/*
 * Contract with one member: the User for an int id.
 */
using Obedar.Model;

namespace Obedar.Managers.Interfaces
{
    public interface IUserManager
    {
        User Get(int id);
    }
}
