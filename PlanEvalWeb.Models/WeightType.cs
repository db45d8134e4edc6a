namespace PlanEvalWeb.Models
{
    /// <summary>
    /// Type of weight to use, for example AHP comparison, direct point allocation, or value functions.
    /// </summary>
    public enum WeightType
    {
        /// <summary>
        /// Saved as its integer, so reordering members changes what stored projects mean.
        /// </summary>
        AHP,
        DirectPoint,
        ValueFunction
    }
}
