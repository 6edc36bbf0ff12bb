using System;

namespace Obedar.Parameters
{
    /// <summary>
    /// A page that tells its controls the first and the last day they show.
    /// </summary>
    public interface IDateRangeParam
    {
        DateTime From { get; }

        DateTime To { get; }
    }
}
