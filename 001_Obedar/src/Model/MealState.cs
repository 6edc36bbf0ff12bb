namespace Obedar.Model
{
    /// <summary>
    /// The state of a meal, stored as an int in Meal.State.
    /// </summary>
    public enum MealState
    {
        Active = 0,
        Deleted = 1
    }
}
