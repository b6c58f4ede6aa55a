/*
 * Cascading update outcomes: two kinds of required update (0 and 1) and two rejections (2 and 3).
 */
namespace Navigator.SharedKernel.Enums
{
    public enum CascadingUpdateType
    {
        UnderlyingTemplateUpdateRequired = 0,
        TypeUpdateRequired,
        PriceEditOnDiscontinuedRejected,
        LifecycleTransitionRejected
    }
}
