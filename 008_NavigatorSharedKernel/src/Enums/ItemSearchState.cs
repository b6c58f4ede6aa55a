/*
 * Search progress states numbered 0 to 2; a default value reads as Created.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum ItemSearchState
    {
        Created = 0,
        InProgress,
        Completed
    }
}
