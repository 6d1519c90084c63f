using System.Collections.Generic;

namespace PrideNo.Models
{
    /// <summary>The main window's navigation state: the current page and the back and forward pages, oldest first.</summary>
    public class PageStack
    {
        public string CurrentPage { get; set; }
        public List<string> BackPages { get; set; } = new();
        public List<string> ForwardPages { get; set; } = new();
    }
}
