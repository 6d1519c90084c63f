/*
 * Holds a VersionInformation in a public field assigned by the constructor.
 */
using Common.Helpers;

namespace PrideNo.Events;

public class SilenceUpgradeEvent
{
    public VersionInformation Info;

    public SilenceUpgradeEvent(VersionInformation info)
    {
        Info = info;
    }
}
