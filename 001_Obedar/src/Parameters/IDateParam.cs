using System;

namespace Obedar.Parameters
{
    /// <summary>
    /// A page that tells its controls which day they show.
    /// </summary>
    public interface IDateParam
    {
        DateTime Date { get; }
    }
}
