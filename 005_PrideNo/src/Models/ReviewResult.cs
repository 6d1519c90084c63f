namespace PrideNo.Models
{
    /// <summary>Outcome of a review run (ReviewService), written as JSON to the review folder.</summary>
    public class ReviewResult
    {
        public ReviewResult(string id)
        {
            Id = id;
        }

        public string Id { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public string Status { get; set; }
        /// <summary>Seconds the wallpaper played.</summary>
        public int PlayDuration { get; set; }
        public string NewFileMd5 { get; set; }
        public string NewFileUrl { get; set; }
    }
}
