using System.Collections.Generic;

namespace PrideNo.Models
{
    /// <summary>A preferred resolution and the wallpaper ids that use it (stored as JSON in the registry).</summary>
    public class ResolutionInfo
    {
        public string resolution;
        public List<string> ids = new();

        public ResolutionInfo()
        {
        }

        public ResolutionInfo(string resolution)
        {
            this.resolution = resolution;
        }
    }
}
