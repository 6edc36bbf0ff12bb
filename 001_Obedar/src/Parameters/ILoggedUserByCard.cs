using Obedar.Model;

namespace Obedar.Parameters
{
    /// <summary>
    /// A page whose user signs in with a card swipe.
    /// </summary>
    public interface ILoggedUserByCard
    {
        User UserFromRFID { get; set; }
    }
}
