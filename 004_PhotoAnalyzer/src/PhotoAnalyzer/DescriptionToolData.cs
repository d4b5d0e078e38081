/*
 * Declares a data class that holds no state and does nothing beyond construction.
 */
namespace PhotoAnalyzer
{
    class DescriptionToolData
    {
        public DescriptionToolData()
        {
        }
    }
}
