/*
 * Event data for a display change, pairing a DisplayChangedReason with a text label for it.
 */
namespace Common.Models
{
    public class DisplayChangedArgs
    {
        public DisplayChangedReason Reason;
        public string ReasonText;

        /// <summary>
        /// With no reason given, both fields default to Other.
        /// </summary>
        public DisplayChangedArgs()
        {
            Reason = DisplayChangedReason.Other;
            ReasonText = "Other";
        }

        public DisplayChangedArgs(DisplayChangedReason reason)
        {
            Reason = reason;
            // ReasonText repeats the enum member's name for the four listed reasons, so
            // BoundsChanged yields "BoundsChanged"; any other value, Other included, gets "Other".
            switch (reason)
            {
                case DisplayChangedReason.AddOrRemove:
                    ReasonText = "AddOrRemove";
                    break;
                case DisplayChangedReason.BoundsRatioChanged:
                    ReasonText = "BoundsRatioChanged";
                    break;
                case DisplayChangedReason.BoundsChanged:
                    ReasonText = "BoundsChanged";
                    break;
                case DisplayChangedReason.OnlyDpiChanged:
                    ReasonText = "OnlyDpiChanged";
                    break;
                default:
                    ReasonText = "Other";
                    break;
            }
        }
    }
}
