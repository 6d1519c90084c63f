/*
 * Carries a list of banner records with a total count and a cursor string.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PrideNo.Models
{
    public class BannersResp
    {
        public List<BannerItem> Records;
        public int Total;
        public string Cursor;
    }
}
