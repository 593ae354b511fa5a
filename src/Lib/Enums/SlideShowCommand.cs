/*
 * Lists slideshow actions; None is 0, so an unset value means no action.
 */
namespace PresentationAid.Lib.Enums
{
    public enum SlideShowCommand
    {
        None = 0,
        StartStopSlideshow,
        NextSlide,
        PreviousSlide
    }
}
