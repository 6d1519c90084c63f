/*
 * Event payload holding a carousel status as a plain integer.
 */
namespace Common.UI.Events;

public class CarouselStatusChangedEvent
{
    public int Status;
}
