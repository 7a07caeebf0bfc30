/*
 * Two states for a touch selection popup: shown or collapsed.
 */
namespace CodeEditorTouch
{
    public enum TouchSelectionPopupState
    {
        Visible,

        Collapsed
    }
}
