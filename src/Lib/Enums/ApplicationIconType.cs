/*
 * Lists the states an application icon can show, with None first.
 */
namespace PresentationAid.Lib.Enums
{
    public enum ApplicationIconType
    {
        None,
        Ready,
        Warning,
        Error
    }
}
