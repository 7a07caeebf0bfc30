/*
 * Lists solution lifecycle states; None is the default value of an unset field of this type.
 */
namespace Telerik.BlackDragon.Client.Project
{
    public enum SolutionState
    {
        None,

        Opened,

        Ready
    }
}
