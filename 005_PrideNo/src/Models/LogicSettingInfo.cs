using System;
using SQLite;

namespace PrideNo.Models
{
    /// <summary>One remote business setting (group, key, value) kept by LogicSettingService (table LOGIC_CONFIG).</summary>
    [Table("LOGIC_CONFIG")]
    public class LogicSettingInfo
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Indexed]
        public string Group { get; set; }

        public string Key { get; set; }

        public string Value { get; set; }

        public DateTime UpdateTime { get; set; }
    }
}
